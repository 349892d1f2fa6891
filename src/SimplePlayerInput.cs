/*
 * Turns touch, mouse-free keyboard and on-screen button input into a world-space move target plus
 * split, eject and turbo requests for the network layer. Update runs only during a game round and
 * calls InputMovement, which either scales the joystick direction around the player's centre or
 * aims at the touched point via TapInput. Requests latch in flags until the sender reads them
 * through NeedSendData and the getters, then calls OnDataSent to clear them. GetMoveVector returns
 * the latest target, or the first microbe's position until a first tap has been seen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimplePlayerInput : Singleton<SimplePlayerInput>, INetworkPlayerInput {
    private Vector2 _inputMove;
	private Vector2 _prevInputMove;
    private const float doubleTapMaxTime = 0.27f;

    private bool _needEject;
    private bool _needDivide;

    /// <summary>
    /// Starts true so the first send after startup carries the initial move target.
    /// </summary>
    private bool _moveVectorWasChanged = true;
	private Vector2 _startTouchPosition;

	private bool _hasFirstTap;

    private Vector2 _deltaForAim;

    public float TapTime = 0;
    private Vector2 tapPos = Vector2.zero;
    public Vector2 prevTouchPos = Vector2.zero;

    private float sqrDoubleTapTreashold = 0;
    
    private bool wasDoubleTap = false;

    private bool _needSendTurboState = false;
    private bool _turboState = false;

    public void OnStartGame(object data) {
        _hasFirstTap = false;
    }

    private void Start() {
        // Each new game clears _hasFirstTap, so in tap mode the cell holds still until the player
        // touches again.
        ServerSyncManager.Instance.OnStartGameEvent += OnStartGame;
        // The tap radius in pixels is the larger of dpi times 0.393701 (pixels per centimetre) and
        // 5% of screen width, then squared so it can be compared with sqrMagnitude. With dpi 0 and
        // a width of 1000 it is 50 pixels, stored as 2500.
        sqrDoubleTapTreashold = Mathf.Max (Screen.dpi * 0.393701f * 1f, Screen.width * 0.05f);
        sqrDoubleTapTreashold *= sqrDoubleTapTreashold;
	}

	#region Input Methods

    /// <summary>
    /// Buttons only raise the request when the round allows it, and play the sound at once; the
    /// flag stays set until OnDataSent.
    /// </summary>
    public void OnDivideButtonClicked() {
        if (RoundControls.CanDevide) {
            SoundMng.OnPlayerSplit();
            _needDivide = true;
        }
    }

    public void OnEjectButtonClicked() {
        if (RoundControls.CanEject) {
            SoundMng.OnPlayerShoot();
            _needEject = true;
        }
    }

    private void Update() {
	    if (LifeCycleManager.Instance.State != LifeCycleManager.GameState.gameRound) {
	        return;
	    }

        InputMovement();

	    if (Input.GetKeyDown(KeyCode.Space)) {
            _needDivide = true;
	    }

	    if (Input.GetKeyDown(KeyCode.LeftShift)) {
	        _needEject = true;
	    }
    }

    private static readonly float centerThreashold = 0.05f;

    /// <summary>
    /// A move below the change threshold keeps the old target, which avoids sending tiny changes.
    /// </summary>
    private void InputMovement() {
        if (LifeCycleManager.Instance.State != LifeCycleManager.GameState.gameRound) {
            return;
        }
	    // Set on every round frame with the joystick; in tap mode only a touch sets it, so until
	    // then the fallback in GetMoveVector keeps the cell still.
	    _hasFirstTap |= PlayerProfile.UseJoystick;
	    if (PlayerProfile.UseJoystick) {
	        _prevInputMove = _inputMove;
	        // Keeps the size of the microbe whose edge lies farthest from the joystick centre
	        // (distance plus size), so the reach scales with the outermost cell.
	        float longestRadiosAndSizeFromMicrobToCenter = 0;
	        float microbSize = 0;
	        var microbs = Singleton<GameObjectFactory>.Instance.PlayerMicrobes;
            float totalMass = 0;
            for (int i = 0; i < microbs.Count; i++) {
	            totalMass += microbs[i].Model.Mass;
                float radiosAndSizeFromMicrobToCenter = Vector3.Distance(microbs[i].gameObject.transform.position, JoystickManager.PlayerCenterPoint) + microbs[i].Model.Size;
	            if (radiosAndSizeFromMicrobToCenter > longestRadiosAndSizeFromMicrobToCenter) {
	                longestRadiosAndSizeFromMicrobToCenter = radiosAndSizeFromMicrobToCenter;
	                microbSize = microbs[i].Model.Size;
	            }
	        }


            // The multiplier is 7 for up to four microbes, 10 for five to seven and 14 for eight
            // or more.
            float coeff = 7;
	        int micrCount = microbs.Count;
	        if (micrCount > 4 && micrCount < 8) {
	            coeff = 10;
	        } else if (microbs.Count >= 8) {
	            coeff = 14;
	        }

            // For example, with mass 800 (factor 0.8), an outermost size of 10 and three microbes,
            // the target sits 0.8 × 10 × 7 = 56 units along the joystick direction.
            _inputMove = JoystickManager.PlayerCenterPoint + JoystickManager.Direction * GetMassCoeff(totalMass) * microbSize * coeff;
            bool wasDoubleTap = false;
            if (Input.touchCount > 0) {
                GameObject currentButton = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
                // A touch is only read when no UI object is selected, or the selected one's name
                // has at most one character.
                if (currentButton == null || currentButton.name.Length <= 1) {
                    _hasFirstTap = true;

                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Began) {
                        // A double tap is a new touch within 0.27 s of the last one and inside the
                        // squared radius set in Start; it also moves the target straight to the
                        // tapped point.
                        wasDoubleTap = Time.time - TapTime < doubleTapMaxTime && (tapPos - touch.position).sqrMagnitude < sqrDoubleTapTreashold;
                        tapPos = touch.position;
                        TapTime = Time.time;
                        if (wasDoubleTap) {
                            _inputMove = Camera.main.ScreenToWorldPoint(touch.position);
                        }
                    }
                }
            }

            if (wasDoubleTap && PlayerProfile.UseEjectOnDoubleClick) {
                _needEject = true;
            }
        } else {
            TapInput();
        }
	    // update with thershold
	    if (!_moveVectorWasChanged) {
	        // The flag latches true until OnDataSent. The comparison uses squared distance, so the
	        // target must move more than 0.1 world units to count.
	        _moveVectorWasChanged = (_prevInputMove - _inputMove).sqrMagnitude > 0.01f;
	        _prevInputMove = _inputMove;
	    }
    }

    /// <summary>
    /// Steps up 0.7, 0.8, 0.9 at 500, 1000 and 1500 mass, then stays at 1.0.
    /// </summary>
    private float GetMassCoeff(float mass) {
        if (mass < 500) {
            return 0.7f;
        } else if (mass < 1000) {
            return 0.8f;
        } else if (mass < 1500) {
            return 0.9f;
        }
        return 1.0f;
    }

    private void TapInput() {
        if (LifeCycleManager.Instance.State != LifeCycleManager.GameState.gameRound) {
            return;
        }
        bool updateMovementVector = true;
        bool wasDoubleTap = false;

        // The last off-centre touch is projected again each frame through the current camera, so
        // the target keeps its place on screen while the camera moves.
        if (!IsTouchInCenterOfScreen(prevTouchPos)) {
            _inputMove = Camera.main.ScreenToWorldPoint(prevTouchPos);
        }

        if (Input.touchCount > 0) {
            _hasFirstTap = true;
            // Only the first touch is read. Because the flag starts true and there is one pass, a
            // touch in the centre zone also sets the target and is stored as prevTouchPos.
            for (int i = 0; i < 1; i++) {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began) {
                    wasDoubleTap = Time.time - TapTime < doubleTapMaxTime && (tapPos - touch.position).sqrMagnitude < sqrDoubleTapTreashold;
                    tapPos = touch.position;
                    TapTime = Time.time;
                }
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
                    if (!IsTouchInCenterOfScreen(touch.position)) {
                        prevTouchPos = touch.position;
                        _inputMove = Camera.main.ScreenToWorldPoint(touch.position);
                        updateMovementVector = true;
                    } else if (updateMovementVector) {
                        updateMovementVector = false;
                        prevTouchPos = touch.position;
                        _inputMove = Camera.main.ScreenToWorldPoint(touch.position);
                    }
                }
            }
        } else {
            if (!IsTouchInCenterOfScreen(prevTouchPos)) {
                _inputMove = Camera.main.ScreenToWorldPoint(prevTouchPos);
            }
        }

        if (wasDoubleTap && PlayerProfile.UseEjectOnDoubleClick) {
            _needEject = true;
        }
    }

    /// <summary>
    /// Each axis must be within 5% of the middle. On a 1000-wide screen, x has to lie strictly
    /// between 450 and 550.
    /// </summary>
    public bool IsTouchInCenterOfScreen(Vector2 pos) {
        return Mathf.Abs(0.5f - pos.x / Screen.width) < centerThreashold &&
                Mathf.Abs(0.5f - pos.y / Screen.height) < centerThreashold;
    }

    /// <summary>
    /// Unity screen y grows upward, so this is true for the top half.
    /// </summary>
    public bool IsTouchOverCenterOfScreen(float y) {
        return y > 0.5f * Screen.height;
    }

    /// <summary>
    /// Before the first tap, the first player microbe's own position is returned, so it is told to
    /// stay where it is. With no microbes the result is zero.
    /// </summary>
    public Vector2 GetMoveVector() {
        if (_hasFirstTap) {
            return _inputMove;
        }
        var mcrbs = Singleton<GameObjectFactory>.Instance.PlayerMicrobes;
        if (mcrbs.Count > 0) {
            return mcrbs[0].Model.Position;
        }
	    return Vector2.zero;
	}

	public bool NeedEject() {
        return _needEject;
	}

	public bool NeedDivide() {
		return _needDivide;
	}

	/// <summary>
	/// Clears every pending request, so NeedSendData reflects only input that arrives after this
	/// point.
	/// </summary>
	public void OnDataSent() {
        _needDivide = false;
        _needEject = false;
        _moveVectorWasChanged = false;
        _needSendTurboState = false;
	}

	public bool NeedSendData() {
		return _moveVectorWasChanged || _needDivide || _needEject || _needSendTurboState;
	}
    #endregion

    private bool GetIsTapped() {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
            return Input.GetMouseButtonDown(0) || Input.GetMouseButton(0);
        } else {
            return Input.touchCount > 0;
        }
    }

    public bool NeedSendTurboState()
    {
        return _needSendTurboState;
    }

    public bool GetTurboState()
    {
        return _turboState;
    }

    /// <summary>
    /// Stores the new turbo state and marks it for the next send.
    /// </summary>
    public void OnTubroHandleSwitch(bool switchToState)
    {
        _turboState = switchToState;
        _needSendTurboState = true;
    }
}
