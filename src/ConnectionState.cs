/// <summary>
/// State of the room server connection.
/// </summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	ConnectionLost,
}
