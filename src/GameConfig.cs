/*
 * Scene component exposing the room rectangle and camera threshold through a static Instance set
 * in Awake; RoomRect keeps only its first value, which also repositions the walls.
 */
using UnityEngine;

public sealed class GameConfig : MonoBehaviour
{
	private static GameConfig _instance = null;
	public static GameConfig Instance
	{
		get { return _instance; }
	}

	private static bool _isValid;
	public static void CheckIfValid() { if (!_isValid) Debug.LogWarning("GameConfig is NOT VALID"); }

	private Rect? _roomRect = null;
	public Rect RoomRect 
	{
		// Until a room rect is set, reads return an empty Rect and NeedRoomSize stays true.
		get { return _roomRect != null ? (Rect)_roomRect : new Rect(); }
		set { 
			 if (_roomRect == null)
			 {
				_roomRect = value;
				Singleton<WallManager>.Instance.UpdateWallPositions(_roomRect.Value);
			 }
		}
	}

	public bool NeedRoomSize()
	{
		return _roomRect == null;
	}

    public byte CameraMoveThreashold { get; set; }

	public void Awake()
    {
        CameraMoveThreashold = 20;
		
	    _instance = this;
    }

	public void OnLeftRoom()
	{
		_isValid = false;
	}

	private void InitBonusConfigs()
	{
	}
}
