/*
 * Shows a timed in-game notification popup. OnShow passes matching open args to
 * ConfigurateNotification, which maps the notification type to a message or hides the popup.
 * SetupMessage translates bracketed keys through LangStorage, sets the label and arms _timer.
 * Update counts _timer down and hides the popup through UIManager when it reaches zero. Some cases
 * first translate a template and insert a value taken from args.Objects.
 */
using System;
using UnityEngine;

public class InGameNotificationWindow : BaseWindow
{
	public enum InGameWindowType
	{
		none,
		noInternet,
		someWrong,
		connectionLost,
		slowInternet,
		hideSlowInternet,
		vkPostingOk,
		innapSucceded,
		innapFailed,
		vipRequed,
		notEnoughLevel,
		freeCoinsAdsAdded,
		freeCoinAdsNotAdeed,
		notEnouthGoldCoins,
		socialJoinedGroup,
		showCannotBonus,
		hideCannotBonus,
		cannotBuySlotLevel,
		boosterNeedLevel,
		socialPrizeOk,
		vkError,
		userNameEmpty,
		featureNotImplemented,
		socialInvited,
		pikabuActivated,
		fbNotEnouthUserInvited,
		serverRestart
	}

	private const int _maxLenght = 60;

	/// <summary>
	/// Seconds an auto-hiding message stays on screen before Update hides it.
	/// </summary>
	private const float _showingTime = 4f;

	[SerializeField]
	private UILabel _labelText;

	private float _timer;

	/// <summary>
	/// Game time when a no-internet message was last shown, used to drop repeats that arrive within
	/// 2 seconds of it.
	/// </summary>
	private float _lastNoInternetMsgTime;

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		ReInitable = true;
		// The check is for the exact type, so a subclass of the args type configures nothing.
		if (args != null && args.GetType() == typeof(InGameNotificationWindowOpenArgs))
		{
			ConfigurateNotification((InGameNotificationWindowOpenArgs)args);
		}
	}

	protected override void OnHide()
	{
	}

	private void HideIngameNotification()
	{
		Singleton<UIManager>.Instance.HidePopup<InGameNotificationWindow>();
	}

	private void Update()
	{
		// A non-positive timer means no hide is pending; after crossing zero the hide runs once
		// and does not repeat.
		if (_timer > 0f)
		{
			_timer -= Time.deltaTime;
			if (_timer <= 0f)
			{
				HideIngameNotification();
			}
		}
	}

	private void SetupMessage(string msg_, bool autoHide = true)
	{
		// A null or empty message leaves the previous label text in place, but the timer below is
		// still reset.
		if (msg_ != null && msg_.Length > 0)
		{
			// Only strings starting with "[" are treated as translation keys, and the label is set
			// in the callback rather than here.
			if (msg_.IndexOf("[") == 0)
			{
				LangStorage.Translate(msg_, delegate(string v)
				{
					_labelText.text = v;
				});
			}
			else
			{
				_labelText.text = msg_;
			}
		}
		// 9999 seconds keeps the message up until another type, such as hideSlowInternet, hides
		// the popup.
		_timer = ((!autoHide) ? 9999f : _showingTime);
	}

	private void ConfigurateNotification(InGameNotificationWindowOpenArgs args)
	{
		switch (args.Type)
		{
		case InGameWindowType.slowInternet:
			SetupMessage("[inGameNotify_slowConnection_Desc]", false);
			break;
		case InGameWindowType.hideSlowInternet:
			HideIngameNotification();
			break;
		case InGameWindowType.someWrong:
			SetupMessage("[inGameNotify_someGoWrong_Desc]");
			break;
		case InGameWindowType.connectionLost:
			SetupMessage("[inGameNotify_connectionLost_Desc]");
			break;
		case InGameWindowType.vkPostingOk:
			SetupMessage("[inGameNotify_vkPostOk_Desc]");
			break;
		case InGameWindowType.innapSucceded:
			SetupMessage("[inGameNotify_innapSucceded_Desc]");
			break;
		case InGameWindowType.vipRequed:
			SetupMessage("[inGameNotify_vipRequed_Desc]");
			break;
		case InGameWindowType.notEnoughLevel:
			SetupMessage("[notEnoughLevel]");
			break;
		case InGameWindowType.freeCoinsAdsAdded:
			SetupMessage("[freeCoins_ads_ok_bot]");
			break;
		case InGameWindowType.freeCoinAdsNotAdeed:
			SetupMessage("[freeCoins_ads_bad_bot]");
			break;
		case InGameWindowType.notEnouthGoldCoins:
			SetupMessage("[inGameNotify_otEnoughCoins_Desc]");
			break;
		case InGameWindowType.socialJoinedGroup:
			SetupMessage("[socialProfileWindowVK_ingameNotifyJoin_bot]");
			break;
		case InGameWindowType.hideCannotBonus:
			HideIngameNotification();
			break;
		case InGameWindowType.boosterNeedLevel:
			SetupMessage("[ingameNotification_boosterLevel_desc]");
			break;
		case InGameWindowType.socialPrizeOk:
			SetupMessage("[ingame_social_prize_ok]");
			break;
		case InGameWindowType.innapFailed:
			SetupMessage("[inGameNotify_innapFailed_Desc]");
			break;
		case InGameWindowType.userNameEmpty:
			SetupMessage("Имя не может быть пустым");
			break;
		case InGameWindowType.featureNotImplemented:
			SetupMessage("Возможность появится в ближайшем дополнении!");
			break;
		case InGameWindowType.socialInvited:
			SetupMessage("Друзья приглашены!");
			break;
		case InGameWindowType.cannotBuySlotLevel:
			LangStorage.Translate("[inventoryWindow_cannotSlotLevel_desc]", delegate(string botMsg)
			{
				// Objects[0] must be a boxed int. For example, 5 turns "#n" into "5".
				SetupMessage(botMsg.Replace("#n", ((int)args.Objects[0]).ToString()));
			});
			break;
		case InGameWindowType.vkError:
			LangStorage.Translate("[inGameNotify_vkError_Desc]", delegate(string botMsg)
			{
				botMsg = botMsg.Replace("#n", ((int)args.Objects[0]).ToString());
				SetupMessage(botMsg);
			});
			break;
		case InGameWindowType.noInternet:
			// With Time.time 10.0 and a last time of 9.0, the gap is 1.0, so the message is
			// skipped and the stored time is not updated.
			if (Time.time - _lastNoInternetMsgTime >= 2f)
			{
				_lastNoInternetMsgTime = Time.time;
				SetupMessage("[inGameNotify_noInternet_Desc]");
			}
			break;
		case InGameWindowType.showCannotBonus:
			// Without Objects, a second key with no number placeholder is shown instead.
			if (args.Objects != null)
			{
				LangStorage.Translate("[inGame_cannotBonus_desc]", delegate(string botMsg)
				{
					SetupMessage(botMsg.Replace("#n", ((int)args.Objects[0]).ToString()));
				});
			}
			else
			{
				SetupMessage("[inGame_cannotBonus2_desc]");
			}
			break;
		case InGameWindowType.pikabuActivated:
			SetupMessage("[inGameNotify_pikabuActivated_Desc]");
			break;
		case InGameWindowType.fbNotEnouthUserInvited:
			SetupMessage("[fb_notEnoughUserInvited_bot]");
			break;
		case InGameWindowType.serverRestart:
			LangStorage.Translate("[inGameNotify_serverRestart_Desc]", delegate(string botMsg)
			{
				// This case reads Objects[1] as any type through ToString, so the array needs at
				// least two elements.
				SetupMessage(botMsg.Replace("#value", args.Objects[1].ToString()));
			});
			break;
		// The none type and any type not listed change nothing, so the current text and timer stay
		// as they are.
		default:
			break;
		}
	}
}
