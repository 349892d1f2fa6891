/*
 * Controls an animated prompt that asks the player to allow push notifications. CanShow gates it
 * on a per-run static flag, a stored profile value and time since startup. Show records the
 * display and plays the open animation. Both buttons hide the prompt and open StartGameWindow, and
 * the allow button registers for notifications first. Deactivation is deferred: DisableDelayed
 * arms a countdown that FixedUpdate runs down to SetActive(false), and Enable cancels it.
 */
using UnityEngine;

public class AllowPushWindowController : Singleton<AllowPushWindowController>
{
	#region Properies

	const float _iWinActiveTimeout = 0.3f;

	[SerializeField]
	public Animator _animator;

	int _windowShow = Animator.StringToHash("ShowWindow");
	int _windowHide = Animator.StringToHash("HideWindow");

	public int _canShowAfterMinutes = 1;

	#endregion

	#region InGame properties

	float _iWinActiveTimeRemaining = _iWinActiveTimeout;
	bool _iWinActiveActive = true;

	#endregion

	#region Public interface

	public void ToInitState()
	{
		_animator.Play(_windowHide, 0, 1f);
	}

	public static bool _shown = false;
	/// <summary>
	/// Returns true only if the prompt has not been shown since startup,
	/// PlayerProfile.GetAllowPushShownTime() is at most 2, and real time exceeds
	/// _canShowAfterMinutes minutes. With 1 minute, a call at 59 s returns false and one at 61 s
	/// returns true.
	/// </summary>
	public static bool CanShow()
	{
		if (_shown) return false;
		if (PlayerProfile.GetAllowPushShownTime() > 2) return false;
		if (Time.realtimeSinceStartup > Singleton<AllowPushWindowController>.Instance._canShowAfterMinutes * 60f) return true;
		return false;
	}

	public void Show()
	{
		_shown = true;
		PlayerProfile.SetAllowPushShownTime();
		_animator.Play(_windowShow, 0, 0.00001f);
	}

	public void Hide()
	{
		_animator.Play(_windowHide, 0, 0.00001f);
	}

	public void OnCloseButton()
	{
		Hide();
		UIManager.Instance.ShowWindow<StartGameWindow>();
	}
	public void OnAllowButton()
	{
		NativeManager.NotificationRegister();
		OnCloseButton();
	}

	public bool IsWinActive()
	{
		return gameObject.activeInHierarchy;
	}

	#endregion

	#region Unity lifecycle

	void FixedUpdate()
	{
		LifeCycleFixedUpdate();
	}

	#endregion

	#region LifeCycleMethods

	public void DisableDelayed()
	{
		if (gameObject.GetActive())
		{
			_iWinActiveTimeRemaining = _iWinActiveTimeout;
			_iWinActiveActive = false;
		}
	}

	public void Enable()
	{
		_iWinActiveActive = true;
		gameObject.SetActive(true);
	}

	void LifeCycleFixedUpdate()
	{
		if (!_iWinActiveActive)
		{
			_iWinActiveTimeRemaining -= Time.fixedDeltaTime;
			if (_iWinActiveTimeRemaining <= 0f)
			{
				gameObject.SetActive(false);
				_iWinActiveActive = true;
			}
		}
	}

	#endregion
}
