using UnityEngine;

/// <summary>
/// What ServerSyncManager asks the player input for when it sends input to the room server.
/// </summary>
public interface INetworkPlayerInput
{
	Vector2 GetMoveVector();
	bool NeedSendTurboState();
	bool NeedDivide();
	bool NeedEject();
	bool NeedSendData();
	void OnDataSent();
}
