/*
 * Shows short translated notifications. Each public Show method passes two language keys and an
 * icon type to ShowInGameNotification. That method translates both keys through nested LangStorage
 * callbacks, picks the sprite, and plays either a show-and-hide animation or a show that stays
 * until hidden. _windowShown marks a notification as on screen from that callback until
 * DisableDelayed, and the slow-connection message checks it so it does not replace another
 * message. Deactivation after hiding is deferred 1.5 s by a countdown in FixedUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameNotificationWindowController : Singleton<InGameNotificationWindowController>
{
	#region Public properties

	const float _iWinActiveTimeout = 1.5f;

	public Text _topText;
	public Text _botText;

	[SerializeField]
	public Animator _animator;

	[SerializeField]
	public Image _image;

	public enum IconImageType
	{
		Shit,Pikabu
	}

	[System.Serializable]
	public struct ImageSet
	{
		public IconImageType _type;
		public Sprite _sprite;
	}

	public ImageSet[] _imageSet;

	#endregion

	#region Private properties

	int _windowShowAndHide = Animator.StringToHash("ShowWindowAndHide");
	int _windowShow = Animator.StringToHash("ShowWindow");
	int _windowHide = Animator.StringToHash("HideWindow");
	bool _windowShown;

	#endregion

	void Start()
	{
	}

	void Update()
	{
	}

	

	public void ToInitState()
	{
		_animator.Play(_windowHide, 0, 1f);
	}

	/// <summary>
	/// The first _imageSet entry whose type equals img supplies the sprite; if none matches, the
	/// previous sprite stays. Everything, including _windowShown, is set inside the inner callback,
	/// so it happens only after both translations have returned.
	/// </summary>
	void ShowInGameNotification(string topMsg_, string botMsg_, bool autoHide = true, IconImageType img = IconImageType.Shit)
	{
		LangStorage.Translate(topMsg_, delegate (string topMsg)
		{
			LangStorage.Translate(botMsg_, delegate(string botMsg)
			{
				
				for (int i = 0; i < _imageSet.Length;i++)
				{
					if (_imageSet[i]._type == img)
					{
						_image.sprite = _imageSet[i]._sprite;
						break;
					}
				}
				_windowShown = true;
				_topText.text = topMsg;
				_botText.text = botMsg;
				if (autoHide)
				{
					_animator.Play(_windowShowAndHide, 0, 0.00001f);
				}
				else
				{
					_animator.Play(_windowShow, 0, 0.00001f);
				}
			});
		});

	}

	void HideInGameNotification()
	{
		_animator.Play(_windowHide, 0, 0.00001f);
	}

	void FixedUpdate()
	{
		LifeCycleFixedUpdate();
	}

	/// <summary>
	/// Time.time of the last no-internet message, shared by all instances.
	/// </summary>
	static float _lastNoInternetMsg = 0;
	public void ShowNoIthernetMsg()
	{
		// Allows at most one message per 2 s. A call at 10.0 is shown, one at 11.5 is dropped, and
		// one at 12.1 is shown. The stamp starts at 0, so calls made before Time.time reaches 2
		// are dropped too.
		if(Time.time - _lastNoInternetMsg < 2f)
			return;

		_lastNoInternetMsg = Time.time;

		ShowInGameNotification("[inGameNotify_noInternet_Title]", "[inGameNotify_noInternet_Desc]", true, IconImageType.Shit);
	}

	public void ShowConnectionLostMsg()
	{
		ShowInGameNotification("[inGameNotify_connectionLost_Title]", "[inGameNotify_connectionLost_Desc]", true, IconImageType.Shit);
	}

	public void ShowSomeGoWrongMsg()
	{
		ShowInGameNotification("[inGameNotify_someGoWrong_Title]", "[inGameNotify_someGoWrong_Desc]", true, IconImageType.Shit);
	}

	public void ShowVKPostOk()
	{
		ShowInGameNotification("[inGameNotify_vkPostOk_Title]", "[inGameNotify_vkPostOk_Desc]", true, IconImageType.Shit);
	}

	public void ShowVKError()
	{
		ShowInGameNotification("[inGameNotify_vkError_Title]", "[inGameNotify_vkError_Desc]", true, IconImageType.Shit);
	}

	public void ShowPikabuActivated()
	{
		ShowInGameNotification("[inGameNotify_pikabuActivated_Title]", "[inGameNotify_pikabuActivated_Desc]", true, IconImageType.Pikabu);
	}

	public void ShowInnapSucceded()
	{
		ShowInGameNotification("[inGameNotify_innapSucceded_Title]", "[inGameNotify_innapSucceded_Desc]", true, IconImageType.Shit);
	}

	public void ShowInnapFailed()
	{
		ShowInGameNotification("[inGameNotify_innapFailed_Title]", "[inGameNotify_innapFailed_Desc]", true, IconImageType.Shit);
	}

	public void ShowVipRequed()
	{
		ShowInGameNotification("[inGameNotify_vipRequed_Title]", "[inGameNotify_vipRequed_Desc]", true, IconImageType.Shit);
	}

	public void ShowLevelRequed()
	{
		ShowInGameNotification("[inGameNotify_someGoWrong_Title]", "[notEnoughLevel]", true, IconImageType.Shit);
	}

	public void ShowFBNotEnouthUserInvited()
	{
		ShowInGameNotification("[fb_notEnoughUserInvited_top]", "[fb_notEnoughUserInvited_bot]", true, IconImageType.Shit);
	}

	public void ShowFreeCoinsAds(bool error)
	{
		if (error)
		{
			ShowInGameNotification("[freeCoins_ads_bad_top]", "[freeCoins_ads_bad_bot]", true, IconImageType.Shit);
		}
		else
		{
			ShowInGameNotification("[freeCoins_ads_ok_top]", "[freeCoins_ads_ok_bot]", true, IconImageType.Shit);
		}
	}

	public void ShowSlowConnectionMsg()
	{
		if (_windowShown)
		{
			return;
		} 
		// autoHide is false, so the message stays on screen until HideSlowConnectionMsg.
		ShowInGameNotification("[inGameNotify_slowConnection_Title]", "[inGameNotify_slowConnection_Desc]", false, IconImageType.Shit);
	}

	/// <summary>
	/// Plays the hide animation only when no delayed deactivation is pending.
	/// </summary>
	public void HideSlowConnectionMsg()
	{
		if (_iWinActiveActive)
		{
			HideInGameNotification();
		}
	}
	
	/// <summary>
	/// p_[0] and p_[1] are cast to short, so the caller passes short values. The "#value"
	/// placeholder is replaced in each translated text.
	/// </summary>
	public void ShowServerRestartMsg ( object[] p_ )
	{
		string topMsg = "[inGameNotify_serverRestart_Title]";
		string botMsg = "[inGameNotify_serverRestart_Desc]";

		
		// Both casts run before any translation. A p_ entry that is not a boxed short throws here,
		// and nothing is shown.
		var i1 = (short)p_[0];
		var i2 = (short)p_[1];
		
		LangStorage.Translate(topMsg, delegate (string top)
		{
			LangStorage.Translate(botMsg, delegate (string bot)
			{
				ShowInGameNotification(top.Replace("#value", i1.ToString()), bot.Replace("#value", i2.ToString()));
			});
		});
	}

	#region LifeCycleMethods

	float _iWinActiveTimeRemaining = _iWinActiveTimeout;
	bool _iWinActiveActive = true;

	/// <summary>
	/// Clears _windowShown at once, even if the object is already inactive. It arms the 1.5 s
	/// countdown only if GetActive() reports the object active.
	/// </summary>
	public void DisableDelayed()
	{
		_windowShown = false;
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

	/// <summary>
	/// Subtracts fixedDeltaTime each step while armed and deactivates the object at zero. With 0.02
	/// s steps that takes about 75 steps.
	/// </summary>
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

	public void debugT1()
	{
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.vkError);
	}
	public void debugT2()
	{
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.serverRestart, new object[] { 1, 2 });
	}
	public void debugT3()
	{
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.serverRestart, new object[] { 1, 2 });
	}

	#endregion
}
