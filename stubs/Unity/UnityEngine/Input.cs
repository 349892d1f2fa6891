// Stand-in for the engine's Input: state the Player or a test sets; "Down"/"Up" states last one frame, and so
// does a touch's Began or Moved (then Stationary) and Ended (then gone).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static bool multiTouchEnabled { get; set; } = true;
		/// <summary>
		/// Always true in this stub; Unity reports whether the device supports touch.
		/// </summary>
		public static bool touchSupported => true;
		public static bool anyKey => keysHeld.Count > 0 || mouseHeld.Count > 0;
		public static bool anyKeyDown => keysDown.Count > 0 || mouseDown.Count > 0;

		// set by the Player or a test; the Down/Up sets are emptied at the end of each frame
		public static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		public static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Touch GetTouch(int index) => touches[index];
		public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
		public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
		public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);
		public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
		/// <summary>
		/// A name not in these sets reads as false, and the axis getters below give 0 for an
		/// unknown name; Unity throws an ArgumentException for a button or axis not set up in its
		/// input settings.
		/// </summary>
		public static bool GetButton(string name) => buttonsHeld.Contains(name);
		public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
		public static bool GetButtonUp(string name) => buttonsUp.Contains(name);
		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
		/// <summary>
		/// Returns exactly the GetAxis value; in Unity, GetAxis smooths keyboard input and
		/// GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw(string name) => GetAxis(name);

		internal static void EndFrame()
		{
			mouseDown.Clear(); mouseUp.Clear();
			keysDown.Clear(); keysUp.Clear();
			buttonsDown.Clear(); buttonsUp.Clear();
			if (touches.Length > 0)
				touches = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
					.Select(t => { t.phase = TouchPhase.Stationary; return t; }).ToArray();
		}

		internal static void Reset()
		{
			EndFrame();
			mouseHeld.Clear(); keysHeld.Clear(); buttonsHeld.Clear(); axes.Clear();
			mousePosition = Vector3.zero;
			touches = new Touch[0];
		}
	}
}
