/*
 * Decides whether the rate-the-app window may appear and plays its show and hide animations,
 * handing control to the start window when it closes. CanShow compares session and install ages
 * from PlayerProfile and LifeCycleManager against two public minute limits. ShowRateAppWindow sets
 * the shown flag in the profile, which CanShow checks before the time limits. A fixed-step
 * countdown lets DisableDelayed deactivate the object 0.3 seconds after it is called.
 */
using UnityEngine;


public class RateAppController : Singleton<RateAppController> 
{
	private const float _iWinActiveTimeout = 0.3f;
	 
	public string _iosRateLink;
	public string _androidRateLink;
	public Animator _animator;

	public int _showAfterFirstStartMinutes = 15; // minutes
	public int _showIfGameTimeLenghtBigger = 2; // minutes

	private int _windowShow = Animator.StringToHash("WindowShow");   
	private int _windowHide = Animator.StringToHash("WindowHide");   

	public static bool ManualDisabled = false;

	public bool CanShow() {

		if (ManualDisabled) {
			return false;
		}

		// Both spans are in seconds while the public limits are in minutes, hence the * 60 below;
		// with the default limit of 2, the last session must have lasted at least 120 seconds.
		var lastGameSessionLengthSec = PlayerProfile.GetCurrentTime() - LifeCycleManager.Instance.LastGameStartedTime; // seconds
		var allTimeLengthSec = PlayerProfile.GetCurrentTime() - PlayerProfile.GetFirstLaunchTime(); // seconds
		
		var isWindowNeverShown = !PlayerProfile.GetRateAppWindowShown();
		var isGameLengthValid = lastGameSessionLengthSec >= _showIfGameTimeLenghtBigger * 60;
		var isFirstStartTimeout = allTimeLengthSec >= _showAfterFirstStartMinutes * 60;

		if (!isWindowNeverShown) {
			return false;
		}

		if (!isGameLengthValid) {
			return false;
		}

		if (!isFirstStartTimeout) {
			return false;
		}
		
		return true;
	}
	
	public void ToInitState() {
		_animator.Play(_windowHide, 0, 1);
	}

	public void ShowNextWindow() {
		UIManager.Instance.ShowWindow<StartGameWindow>();
	}

	public void HideRateAppWindow() {
		// Starting at normalized time 0.00001 plays the hide clip from its start, while
		// ToInitState uses 1 to jump straight to the hidden end state.
		_animator.Play(_windowHide, 0, 0.00001f);
		ShowNextWindow();
	}

	public void OnCloseButton() {
		HideRateAppWindow();
	}

	public void OnRatedButton() {
		NativeManager.ShowMarketPage();
		HideRateAppWindow();
	}

	public void ShowRateAppWindow() {
		PlayerProfile.SetRateAppWindowShown();
		_animator.Play(_windowShow, 0, 0.00001f);
	}
	
	//////////////////// LIFE CYCLE STUFF
	private float _iWinActiveTimeRemaining = _iWinActiveTimeout;
	private bool _iWinActiveActive = true;
	
	public bool IsWinActive() {
		return gameObject.activeInHierarchy;
	}
	
	void FixedUpdate() {
		LifeCycleFixedUpdate();
	}
	
	public void DisableDelayed() {
		if (gameObject.GetActive()) {
			// Only an active object starts the countdown; Enable sets the flag back and so cancels
			// a pending countdown.
			_iWinActiveTimeRemaining = _iWinActiveTimeout;
			_iWinActiveActive = false;
		}
	}
	
	public void Enable() {
		_iWinActiveActive = true;
		gameObject.SetActive(true);
	}
	
	private void LifeCycleFixedUpdate() {
		if (!_iWinActiveActive) {
			_iWinActiveTimeRemaining = _iWinActiveTimeRemaining - Time.fixedDeltaTime;
			
			// With a 0.02 s fixed step, 0.3 s runs out after about 15 steps; the flag is reset so
			// the object is deactivated once and the countdown stops.
			if (_iWinActiveTimeRemaining <= 0) {
				gameObject.SetActive(false);
				_iWinActiveActive = true;
			}
		}
	}

	public void debugT1() {
		UIManager.Instance.ShowWindow<RateWindow>();
	}

}
