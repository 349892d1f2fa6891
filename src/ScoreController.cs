/*
 * Keeps the round HUD labels for score, experience, coins and diamonds in step with the hero's
 * round values, and shows or hides the HUD by game state. Start registers change listeners and
 * fills the labels once, and later property callbacks keep them current. Update polls the
 * life-cycle state each frame, and it rebuilds mass and score only after SetNeedRefreshCounter
 * flags it. Each label change re-runs UpdateAnchors.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class ScoreController : Singleton<ScoreController>
{
	public UILabel _textMass;
	public UILabel _textExp;
	public UILabel _textCoins;
	public UILabel _textDiamonds;

	[SerializeField] List<UISprite> spritesToUpdateAnchors;

    /// <summary>
    /// Values at which a pickup sound last played. A sound plays only when the new value is exactly
    /// one higher.
    /// </summary>
    private int _lastCoinInfo;
    private int _lastDiamondInfo;
    private int _lastChipsInfo;

    public Animator _animator;
    private LifeCycleManager.GameState _state;

    /// <summary>
    /// True at start so the first Update fills the score label.
    /// </summary>
    private bool _refreshScoreCounter = true;

    private int _scoreShow = Animator.StringToHash("Show");
    private int _scoreHide = Animator.StringToHash("Hide");

    public void SetNeedRefreshCounter()
    {
        _refreshScoreCounter = true;
    }

    void Start()
    {
        RegisterForExpUpdate();
        RegisterForCoinsUpdate();
        RegisterForDiamondsUpdate();
        RegisterForChipsUpdate();

        ToInitState();
    }

    void ToInitState()
    {
        _state = LifeCycleManager.GameState.gameLobby;

        // Normalized time 1 jumps to the end of Hide, so the HUD starts hidden without a
        // transition.
        _animator.Play(_scoreHide, 0, 1f);
    }

    void HandleGameState()
    {
        // Acts only when the state changes, playing from near the start; any state but gameRound
        // hides the HUD.
        if (_state != Singleton<LifeCycleManager>.Instance.State)
        {
            _state = Singleton<LifeCycleManager>.Instance.State;

            if (_state == LifeCycleManager.GameState.gameRound)
            {
                _animator.Play(_scoreShow, 0, 0.00001f);
            }
            else
            {
                _animator.Play(_scoreHide, 0, 0.00001f);
            }
        }
    }

	void Update()
	{
        HandleGameState();

		if (_refreshScoreCounter)
		{
            // Summed mass is rounded for VisualConfig, e.g. 10.4 + 5.3 = 15.7 becomes 16; the
            // label shows the score model's score, not this sum.
            float sumMass = 0;

            List<MicrobeBehaviour> playerMicrobes = Singleton<GameObjectFactory>.Instance.PlayerMicrobes;
            foreach (MicrobeBehaviour playerMicrobe in playerMicrobes) {
                sumMass += playerMicrobe.Model.Mass;
            }

	        Singleton<VisualConfig>.Instance.OnChangeTotalMass((int)Mathf.Round(sumMass));

            _textMass.text = string.Format("{0}",
			    Singleton<PlayerModelManager>.Instance.scoreModel.currentScore);

            UpdateAnchors();

			_refreshScoreCounter = false;
		}
	}

    #region EXP

    void RegisterForExpUpdate()
    {
        Singleton<Hero>.Instance.GameRoundExperience.AddListenerOnChange(OnLevelExperienceChanged);
        HandleProgressInfo();
    }

    void HandleProgressInfo()
    {
        var experience = Singleton<Hero>.Instance.GameRoundExperience;

        if (experience.IsValid)
        {
            if (Singleton<Hero>.Instance.HasMaxExperienceInGameRound)
            {
                LangStorage.Translate("[max_round_exp]", s =>
                {
                    _textExp.text = string.Format("{0}", s);
                });
            }
            else
            {
                // The shown number only rises: a numeric label changes only for a higher value,
                // e.g. label 120 with value 100 stays 120. Unparsable text, such as the max-exp
                // text, is replaced.
                int asInt;
                if (int.TryParse(_textExp.text, out asInt))
                {
                    if (asInt < experience.GetValue())
                    {
                        _textExp.text = string.Format("{0}", experience.GetValue());
                    }
                }
                else
                {
                    _textExp.text = string.Format("{0}", experience.GetValue());
                }
            }
        }
        else
        {
            // An invalid experience property shows zero.
            _textExp.text = "0";
        }

        UpdateAnchors();
    }

    void OnLevelExperienceChanged(int v)
    {
        HandleProgressInfo();
    }

    #endregion

    void RegisterForCoinsUpdate()
    {
        Singleton<Hero>.Instance.RoundMoney.AddListenerOnChange(OnLevelCoinsChanged);
        HandleCoinInfo();
    }

    void HandleCoinInfo()
    {
        var coins = Singleton<Hero>.Instance.RoundMoney;

        // _lastCoinInfo advances only when a sound plays. Example: last 3 and value 4 plays and
        // stores 4; a jump to 6 plays nothing and keeps 4.
        if (coins.IsValid && (coins.GetValue() - _lastCoinInfo == 1)) {
            SoundMng.OnPlayerCoin();

            _lastCoinInfo = coins.GetValue();
        }

        _textCoins.text = coins.IsValid ? string.Format("{0}", coins.GetValue()) : "0";

        UpdateAnchors();
    }

    void OnLevelCoinsChanged(int v)
    {
        HandleCoinInfo();
    }

    void RegisterForDiamondsUpdate()
    {
        Singleton<Hero>.Instance.RoundDiamonds.AddListenerOnChange(OnDiamondsChanged);
        HandleDiamondsInfo();
    }

    void HandleDiamondsInfo()
    {
        ChangableProperty<int> diamonds = Singleton<Hero>.Instance.RoundDiamonds;

        if (diamonds.IsValid && (diamonds.GetValue() - _lastDiamondInfo == 1))
        {
            SoundMng.OnPlayerCoin();

            _lastDiamondInfo = diamonds.GetValue();
        }

        _textDiamonds.text = diamonds.IsValid ? string.Format("{0}", diamonds.GetValue()) : "0";

        UpdateAnchors();
    }

    void OnDiamondsChanged(int v)
    {
        HandleDiamondsInfo();
    }

    void RegisterForChipsUpdate()
    {
        Singleton<Hero>.Instance.RoundChips.AddListenerOnChange(OnChipsChanged);
        HandleCoinInfo();
    }

    void HandleChipsInfo()
    {
        var chips = Singleton<Hero>.Instance.RoundChips;

        // Same one-step sound rule as coins; no label is set for chips.
        if (chips.IsValid && (chips.GetValue() - _lastChipsInfo == 1))
        {
            SoundMng.OnPlayerCoin();

            _lastChipsInfo = chips.GetValue();
        }
    }

    void OnChipsChanged(int v)
    {
        HandleChipsInfo();
    }

    public void OnGameStart()
    {
        HandleProgressInfo();
    }

    /// <summary>
    /// Makes each listed sprite recompute its anchored layout after label text changes.
    /// </summary>
    void UpdateAnchors()
    {
        for (int i = 0; i < spritesToUpdateAnchors.Count; i++)
        {
            spritesToUpdateAnchors[i].UpdateAnchors();
        }
    }
}
