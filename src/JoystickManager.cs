/*
 * Turns a single touch into a virtual joystick. The first touching frame anchors the stick, later
 * frames update the static Direction and Amplitude that other code reads, and the cursor sprite
 * eases toward the touch offset. Input is ignored in the lobby, with more than one touch, or while
 * TouchableUI.Touched is set. The object deactivates itself in Start, so LateUpdate runs only
 * after it is activated again.
 */
using UnityEngine;

public class JoystickManager : Singleton <JoystickManager>
{
		public static float Amplitude = 0;
		public static Vector3 Direction = Vector3.zero;

    public static Vector3 PlayerCenterPoint = Vector3.zero;
		private bool _isFirstTaped;
		private Vector2 _currentTouchStart = Vector2.zero;
		private Vector2 _currentTouch = Vector2.zero;
		private Vector2 _cursorPositionReal = Vector2.zero;
		private Vector2 _cursorPositionDescrete = Vector2.zero;
		public UISprite _imageCursor;
		public UISprite _imageMain;


		public float _cursorSmoothFactor = 1500;
		public float _cursorMovingFactor = 100;

		void Start ()
		{
				gameObject.SetActive (false);
		}

		void LateUpdate ()
		{
				// While the life cycle is in the lobby, input is ignored and the first-tap flag is
				// cleared.
				if (LifeCycleManager.Instance.State == LifeCycleManager.GameState.gameLobby) {
						_isFirstTaped = false;
						SetupVisibility (false);
						return;
				}

		if (GetIsTapped () && !_isFirstTaped) {
			_isFirstTaped = true;
			_currentTouchStart = GetTappCoords ();
			_currentTouch = _currentTouchStart;
            transform.position = (Vector3)GetRealCoord((Vector3)GetTappCoords());
            SetupVisibility(true);
        } else if (GetIsTapped ()) {
			_isFirstTaped = true;
			_currentTouch = GetTappCoords ();
		} else {
			_isFirstTaped = false;
			SetupVisibility (false);
			return;
		}
		if (_currentTouchStart != _currentTouch) {
			float distance = Vector2.Distance (_currentTouch, _currentTouchStart);
			// Amplitude is the drag distance divided by _cursorMovingFactor, clamped to 0..1; for
			// example, 50 px with factor 100 gives 0.5.
			Amplitude = Mathf.Clamp (distance / _cursorMovingFactor, 0 , 1);
			// At or below 0.2, the previous Direction and cursor target are kept, which forms a
			// dead zone.
			if (Amplitude > 0.2f) {
				Direction = ((_currentTouch - _currentTouchStart).normalized);
				_cursorPositionReal = Direction * _cursorMovingFactor * Amplitude;
			}
		} else {
			_cursorPositionReal = Vector2.zero;
		}

		if (_cursorPositionReal != _cursorPositionDescrete) {
			float distance = Vector2.Distance (_cursorPositionReal, _cursorPositionDescrete);
			// The lerp step is the smooth factor divided by the remaining distance, times
			// deltaTime, so it grows as the cursor nears its target; for example, 1500/300*0.016 =
			// 0.08.
			distance = _cursorSmoothFactor / distance * Time.deltaTime;
			distance = Mathf.Clamp (distance, 0, 1);

			_cursorPositionDescrete = Vector2.Lerp (_cursorPositionDescrete, _cursorPositionReal, distance);

			_imageCursor.transform.localPosition = _cursorPositionDescrete;
		}
		}

  Vector2 GetRealCoord(Vector3 r)
  {
    return (Vector2)MainUICamera.Instance.Camera.ScreenToWorldPoint(r);
  }

		Vector2 GetTappCoords ()
		{
				return Input.GetTouch (0).position;
		}

		bool GetIsTapped ()
		{
				return Input.touchCount == 1 && !TouchableUI.Touched;
		}

		void SetupVisibility (bool v)
		{
				_imageCursor.gameObject.SetActive (v);
		        _imageMain.gameObject.SetActive(v);
        }

		public void OnGameStarted ()
		{
				Direction = Vector3.zero;
				Amplitude = 0;
		}

		public void OnFinishGame ()
		{
				Direction = Vector3.zero;
				Amplitude = 0;
		}
}
