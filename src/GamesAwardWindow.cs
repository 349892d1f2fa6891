/*
 * Shows the player's progress toward rewards for games played, using the remote config's games
 * count and the reward level already taken. OnShow resets the clipped progress bar and the counter
 * text, then two coroutines animate both after a one-second delay. Thresholds at 10, 30 and 50
 * games drive the check marks and decide whether the take button claims a reward or just closes. A
 * claim shows the loading popup, sends the round-award request, and closes the window when the
 * server answers.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GamesAwardWindow : BaseWindow
{
	/// <summary>
	/// The bar spans 960 units for 50 games, starting from clip offset -480; for example, 20 games
	/// gives a target of -480 + 20 / 50 * 960 = -96.
	/// </summary>
	private const float MAX_GAMES = 50f;
	private const float FILL_SIZE = 960f;
	private const float FILL_START = -480f;

	[SerializeField]
	private UIButton _btnClose;
	
	[SerializeField]
	private UIButton _btnTake;
	
	[SerializeField]
	private UIPanel _imageProgress;

	[SerializeField]
	private UILabel _textProgress;

	[SerializeField]
	private GameObject[] _checks = new GameObject[3];

	[SerializeField]
	private UILabel _textBtnTake;

	[SerializeField]
	private UILabel _textCoinsCount;

	private int _games;
	private int _reward;
	private bool _interactibleTakeButton;

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
		SubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);
		
		_games = AppConfigManager.Instance.remoteConfig.noobAssist.games;
		_reward = AppConfigManager.Instance.remoteConfig.noobAssist.reward;
		
		// Starts the bar empty before the delayed animation moves it toward the target.
		_imageProgress.clipOffset = new Vector2(FILL_START, 0f);
		
		// At first the checks reflect the reward tiers already taken; pressing take switches them
		// to the games count.
		SetupChecks(_reward);
		
		SetupText(0);
		
		StartCoroutine(AnimateProgressImageCourutine(_imageProgress.clipOffset.x, FILL_START + (float)_games / MAX_GAMES * FILL_SIZE));
		StartCoroutine(AnimateProgressTextCourutine(0, _games));

		LangStorage.Translate("[playingAwardWin_prize1]", delegate(string v)
		{
			_textCoinsCount.text = v.Replace("#n", GetCoinsAmount().ToString());
		});
		
		_interactibleTakeButton = false;

		// Claiming is allowed only if a tier above the reward level already taken has been
		// reached: reward 10 and 35 games passes at 30, while reward 30 and 35 games finds no
		// tier.
		int[] rewards = new int[] {10, 30, 50};
		foreach (int value in rewards)
		{
			if (_reward < value)
				if (_games >= value)
				{
					_interactibleTakeButton = true;
					break;
				}
		}
		
		if (_games < 10)
			_interactibleTakeButton = false;

		LangStorage.Translate((!_interactibleTakeButton) ? "[dailyAwardWin_btn_ok]" : "[dailyAwardWin_btn]", delegate(string v)
		{
			_textBtnTake.text = v;
		});
	}

	protected override void OnHide()
	{
		UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
		UnSubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);
	}
	
	/// <summary>
	/// The coin amount in the prize text comes from the "10" entry of the remote rewards table, or
	/// 100 when that key is missing.
	/// </summary>
	private int GetCoinsAmount()
	{
		AppRemoteConfigNoobAssistRewards val = null;
		if (AppConfigManager.Instance.remoteConfig.noobAssist.rewards.TryGetValue("10", out val))
		{
			return val.reward.resources.coins;
		}
		else
		{
			return 100;
		}
	}

	private void OnButtonClose()
	{
		UIManager.Instance.HideWindow<GamesAwardWindow>();
	}
	
	private void OnButtonTake()
	{
		SetupChecks(_games);

		if (_interactibleTakeButton)
		{
			UIManager.Instance.ShowPopup<LoadingWindow>();
			ServerAPIMng.Instance.takeRoundAwardRequest.TakeRoundAward(OnServerTakeRequest);
		}
		else
			OnButtonClose();
	}

	private void OnServerTakeRequest(ServerRequestArgs args_)
	{
		UIManager.Instance.HidePopup<LoadingWindow>();

		OnButtonClose();
	}

	private void SetupText(int games)
	{
		LangStorage.Translate("[playingAwardWin_games]", delegate(string v)
		{
			_textProgress.text = v.Replace("#n", string.Format("{0}", games));
		});
	}

	private void SetupChecks(int games)
	{
		NGUITools.SetActive(_checks[0], (games >= 10));
		NGUITools.SetActive(_checks[1], (games >= 30));
		NGUITools.SetActive(_checks[2], (games >= 50));
	}

	/// <summary>
	/// Advances t by fixedDeltaTime on each physics step, so with a 0.02 s step the fill takes
	/// about 50 steps, roughly one second. The last pass can leave t slightly above 1, so the
	/// assignment after the loop sets the exact target.
	/// </summary>
	private IEnumerator AnimateProgressImageCourutine(float from_, float to_)
	{
		yield return new WaitForSeconds(1);
		
		float step = Time.fixedDeltaTime;
		float t = 0f;
		
		while (t <= 1f)
		{
			t += step;
			
			float delta = from_ + (to_ - from_) * t;
			
			_imageProgress.clipOffset = new Vector2(delta, 0f);
			
			yield return new WaitForFixedUpdate();
		}
		
		_imageProgress.clipOffset = new Vector2(to_, 0f);
	}
	
	/// <summary>
	/// Uses the same timing as the bar; the cast truncates, so for 0 to 20 the label steps through
	/// whole numbers and ends on exactly 20 after the loop.
	/// </summary>
	private IEnumerator AnimateProgressTextCourutine(int from_, int to_)
	{
		yield return new WaitForSeconds(1);
		
		float step = Time.fixedDeltaTime;
		float t = 0f;
		
		while (t <= 1f)
		{
			t += step;
			
			int delta = (int)(from_ + (to_ - from_) * t);

			SetupText(delta);
			
			yield return new WaitForFixedUpdate();
		}
		
		SetupText(to_);
	}
}
