/*
 * Holds the player's progress as observable values: experience with its level, and money, diamonds
 * and chips, each kept as a total plus a per-round amount. It also keeps battle quest progress and
 * the current quest target. Server totals arrive through the OnUpdate methods with a timestamp,
 * and older ones are dropped. In-round amounts arrive through the OnUpdateGameRound methods and
 * are added to a baseline captured at OnStartGame. If a total is not yet known at round start, a
 * flag defers the baseline capture to the next server total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Hero : Singleton<Hero>
{
    #region Experience
    protected List<ExpLevel> _expLevels = null;
    private int _startGameExperience;
    private ExpLevel _curLevel;
    public ChangableProperty<int> GlobalExperience = new ChangableProperty<int>();
    public ChangableProperty<int> LocalExperience = new ChangableProperty<int>(); // GlobalExperience - MinGlobalExp
    public ChangableProperty<int> GameRoundExperience = new ChangableProperty<int>();
    /// <summary>
    /// Timestamp of the last accepted total. It starts at 1, so totals stamped below 1 are dropped,
    /// and equal stamps are accepted.
    /// </summary>
    protected double _lastUpdateExpTimeStamp = 1;

    public bool HasMaxExperienceInGameRound
    {
        get
        {
            bool hasMaxExpInRound = false;
            // _maxGlobalExpInRound is 0 until a round start or a deferred baseline sets it from
            // the level. Until then, any valid non-negative experience counts as reaching the cap.
            if (GlobalExperience.IsValid && GlobalExperience.GetValue() >= _maxGlobalExpInRound)
            {
                hasMaxExpInRound = true;
            }

            return hasMaxExpInRound;
        }
    }
    public ExpLevel CurrentLevel
    {
        get
        {
            if (!GlobalExperience.IsValid)
            {
                return null;
            }

            try
            {
                // The cached level is reused while the experience still falls inside it; otherwise
                // the level is looked up again.
                if (_curLevel != null && _curLevel.Containes(GlobalExperience.GetValue()))
                {
                    return _curLevel;
                }

                _curLevel = DefinitionsManager.Instance.expirienceByLevelDefinition.FindLevelWithExp(GlobalExperience.GetValue());
                // A level change refreshes each player microbe's identity string, so reading this
                // property can have that side effect.
                UpdateNetworkPlayerLevel();
                return _curLevel;
            }
            catch (Exception e)
            {
                // Lookup errors are logged and the property returns null, which callers treat as
                // no level.
                Debug.LogError(e);
            }
            return null;
        }
    }

    private void UpdateNetworkPlayerLevel()
    {
        foreach (var playerMicrobes in GameObjectFactory.Instance.PlayerMicrobes)
        {
            playerMicrobes.UpdateStringIdentity();
        }
    }

    #endregion

    #region Money
    protected int _startGameMoney;
    public ChangableProperty<int> TotalMoney = new ChangableProperty<int>();
    public ChangableProperty<int> RoundMoney = new ChangableProperty<int>();
    protected double _lastUpdateMoneyTimeStamp = 1;
    #endregion

    #region Diamonds
    protected int _startGameDiamonds;
    public ChangableProperty<int> TotalDiamonds = new ChangableProperty<int>();
    public ChangableProperty<int> RoundDiamonds = new ChangableProperty<int>();
    protected double _lastUpdateDiamondsTimeStamp = 1;
    #endregion

    #region Chips
    protected int _startGameChips;
    public ChangableProperty<int> TotalChips = new ChangableProperty<int>();
    public ChangableProperty<int> RoundChips = new ChangableProperty<int>();
    protected double _lastUpdateChipsTimeStamp = 1;
    #endregion

    #region BATTLE QUESTS

    public Action<String> OnTargetDestroy;
    public Dictionary<string, QuestBattleDefinition> battleQuestsDefinitions { get; protected set; }
    public Dictionary<string, ChangableProperty<int>> battleQuestsProgressModel { get; protected set; }
    public Vector2 targetCoord { get; protected set; }
    public string targetId { get; protected set; }

    #endregion

    protected override void Awake()
    {
        base.Awake();
        targetCoord = new Vector2();
    }

    #region API Experience
    public void OnUpdateGameRoundExperience(int gameroundExp_)
    {
        // Ignored outside a round or before the server has sent a total, since there is no
        // baseline to add to yet.
        if (!_isGameStarted || !GlobalExperience.IsValid)
        {
            return;
        }

        int totalUpdateAmount = _startGameExperience + gameroundExp_;
        // Caps the total at the current level's maximum. With baseline 100, round gain 50 and cap
        // 120, the total becomes 120 while GameRoundExperience still shows 50.
        if (totalUpdateAmount > _maxGlobalExpInRound)
        {
            totalUpdateAmount = _maxGlobalExpInRound;
        }

        if (totalUpdateAmount <= _maxGlobalExpInRound)
        {
            GameRoundExperience.SetValue(gameroundExp_);
            GlobalExperience.SetValue(totalUpdateAmount);
            if (CurrentLevel != null)
            {
                LocalExperience.SetValue(GlobalExperience.GetValue() - CurrentLevel.MinGlobalExp);
            }
        }
    }
    public void OnUpdateExperience(int totalExp, double timestamp)
    {
        // Totals with an older timestamp than the last accepted one are dropped.
        if (_lastUpdateExpTimeStamp <= timestamp)
        {
            _lastUpdateExpTimeStamp = timestamp;
            GlobalExperience.SetValue(totalExp);
            // Deferred baseline from OnStartGame: the first total after a round started without
            // known experience becomes the baseline, and the cap is taken from its level.
            if (updateStartGameExperience)
            {
                updateStartGameExperience = false;
                _startGameExperience = GlobalExperience.GetValue();
                if (CurrentLevel != null)
                {
                    _maxGlobalExpInRound = CurrentLevel.MaxGlobalExp;
                }
            }
            // Round gain is clamped at zero. With baseline 100, a total of 130 gives 30 and a
            // total of 90 gives 0.
            GameRoundExperience.SetValue(Math.Max(totalExp - _startGameExperience, 0));
            if (CurrentLevel != null)
            { 
                LocalExperience.SetValue(totalExp - CurrentLevel.MinGlobalExp);
            }
        }
    }
    #endregion

    #region API Money
    public void OnUpdateGameRoundMoney(int gameroundMoney)
    {
        // The round amount is always stored, but the total only moves during a round and once it
        // is known. A baseline of 500 plus a round amount of 20 gives 520.
        RoundMoney.SetValue(gameroundMoney);
        if (_isGameStarted && TotalMoney.IsValid)
        {
            TotalMoney.SetValue(_startGameMoney + gameroundMoney);
        }
    }

    public void OnUpdateMoney(int totalMoney, double timestamp)
    {
        if (_lastUpdateMoneyTimeStamp <= timestamp)
        {
            _lastUpdateMoneyTimeStamp = timestamp;
            TotalMoney.SetValue(totalMoney);
            // Same deferred-baseline rule as experience, but without any cap.
            if (updateStartGameMoney)
            {
                updateStartGameMoney = false;
                _startGameMoney = TotalMoney.GetValue();
            }
            RoundMoney.SetValue(Math.Max(totalMoney - _startGameMoney, 0));
        }
    }

    public bool CanBuy(int price)
    {
        // An unknown balance means nothing can be bought.
        if (!TotalMoney.IsValid)
            return false;

        return TotalMoney.GetValue() >= price;
    }

    public bool CanBuyForDiamonds(int price)
    {
        if (!TotalDiamonds.IsValid)
            return false;

        return TotalDiamonds.GetValue() >= price;
    }

    #endregion

    #region API Diamonds
    public void OnUpdateGameRoundDiamonds(int gameroundDiamonds)
    {
        RoundDiamonds.SetValue(gameroundDiamonds);
        if (_isGameStarted && TotalDiamonds.IsValid)
        {
            TotalDiamonds.SetValue(_startGameDiamonds + gameroundDiamonds);
        }
    }

    public void OnUpdateDiamonds(int totalDiamonds, double timestamp)
    {
        if (_lastUpdateDiamondsTimeStamp <= timestamp)
        {
            _lastUpdateDiamondsTimeStamp = timestamp;
            TotalDiamonds.SetValue(totalDiamonds);
            if (updateStartGameDiamonds)
            {
                updateStartGameDiamonds = false;
                _startGameDiamonds = TotalDiamonds.GetValue();
            }
            RoundDiamonds.SetValue(Math.Max(totalDiamonds - _startGameDiamonds, 0));
        }
    }
    #endregion

    #region API Chips
    public void OnUpdateGameRoundChips(int gameroundChips)
    {
        RoundChips.SetValue(gameroundChips);
        if (_isGameStarted && TotalChips.IsValid)
        {
            TotalChips.SetValue(_startGameChips + gameroundChips);
        }
    }

    public void OnUpdateChips(int totalChips, double timestamp)
    {
        if (_lastUpdateChipsTimeStamp <= timestamp)
        {
            _lastUpdateChipsTimeStamp = timestamp;
            TotalChips.SetValue(totalChips);
            if (updateStartGameChips)
            {
                updateStartGameChips = false;
                _startGameChips = TotalChips.GetValue();
            }
            RoundChips.SetValue(Math.Max(totalChips - _startGameChips, 0));
        }
    }
    #endregion

    #region API Quests
    public void SetupBattleQuests(Dictionary<string, QuestBattleDefinition> quests)
    {
        battleQuestsDefinitions = quests;
        if (battleQuestsDefinitions == null)
        {
            battleQuestsDefinitions = new Dictionary<string, QuestBattleDefinition>();
        }

        if (battleQuestsProgressModel == null)
        {
            battleQuestsProgressModel = new Dictionary<string, ChangableProperty<int>>();
        }

        // Listeners on the old models are removed before the models are discarded, so subscribers
        // stop watching values that will no longer change.
        foreach (var model in battleQuestsProgressModel)
        {
            model.Value.RemoveAllListenersOnChange();
        }

        battleQuestsProgressModel.Clear();

        // Each quest gets a fresh model seeded with its definition's progress. The keys match the
        // definitions dictionary, which UpdateQuestProgress relies on.
        foreach (var questPair in battleQuestsDefinitions)
        {
            battleQuestsProgressModel.Add(questPair.Key, new ChangableProperty<int>());
            battleQuestsProgressModel[questPair.Key].SetValue(questPair.Value.progress);
        }
    }

    public void UpdateQuestProgress(string id, int newProgress, int goal)
    {
        // Unknown quest ids are logged and ignored. A known id updates both its goal and its
        // observed progress.
        if (!battleQuestsProgressModel.ContainsKey(id))
        {
            Debug.LogError("battleQuestsProgressModel not contains quest " + id);
            return;
        }

        battleQuestsDefinitions[id].goal = goal;
        battleQuestsProgressModel[id].SetValue(newProgress);
    }

    public void UpdateTargetInfo(float x, float y, string _id)
    {
        // The quest aim object is created lazily on the first target.
        if (GameObjectFactory.Instance._questAimBehaviour == null)
        {
            GameObjectFactory.Instance.CreateQuestAim();
        }
        targetCoord = new Vector2(x, y);
        targetId = _id;
    }

    public void ClearTargetInfo(string _id)
    {
        // Only a matching id clears the stored target, but OnTargetDestroy is raised for any id.
        if (targetId == _id)
        {
            targetId = string.Empty;
        }

        if (OnTargetDestroy != null)
        {
            OnTargetDestroy(_id);
        }
    }

    #endregion

    #region API Events
    public bool GetIsGameStarted()
    {
        return _isGameStarted;
    }

    public void OnStartGame()
    {
        _isGameStarted = true;
        // The experience cap for the round comes from the level at round start.
        if (CurrentLevel != null)
        {
            _maxGlobalExpInRound = CurrentLevel.MaxGlobalExp;
        }

        GameRoundExperience.SetValue(0, true);
        if (GlobalExperience.IsValid)
        {
            _startGameExperience = GlobalExperience.GetValue();
        }
        else
        {
            _startGameExperience = 0;
            // Experience is not yet known, so the baseline is 0 for now; the flag makes the first
            // server total replace it.
            updateStartGameExperience = true;
        }

        if (TotalMoney.IsValid)
        {
            _startGameMoney = TotalMoney.GetValue();
        }
        else
        {
            _startGameMoney = 0;
            updateStartGameMoney = true;
        }

        if (TotalDiamonds.IsValid)
        {
            _startGameDiamonds = TotalDiamonds.GetValue();
        }
        else
        {
            _startGameDiamonds = 0;
            updateStartGameDiamonds = true;
        }

        if (TotalChips.IsValid)
        {
            _startGameChips = TotalChips.GetValue();
        }
        else
        {
            _startGameChips = 0;
            updateStartGameChips = true;
        }
        // Identity strings are refreshed for every player microbe at round start.
        UpdateNetworkPlayerLevel();
    }

    public void OnFinishGame()
    {
        Debug.Log("# OnFinishGame");
        _isGameStarted = false;
        // Clears the current target and notifies OnTargetDestroy listeners with its id.
        ClearTargetInfo(targetId);

        if (GlobalExperience.IsValid)
        {
            // Sets the level directly, skipping the identity refresh that the CurrentLevel getter
            // performs.
            _curLevel = DefinitionsManager.Instance.expirienceByLevelDefinition.FindLevelWithExp(GlobalExperience.GetValue());
        }
    }
    #endregion

    #region Util API

    /// <summary>
    /// Set by OnStartGame when the matching total is not yet valid, and cleared by the first
    /// accepted server total.
    /// </summary>
    private bool updateStartGameExperience;
    private bool updateStartGameMoney;
    private bool updateStartGameDiamonds;
    private bool updateStartGameChips;

    private bool _isGameStarted = false;


    private int _maxGlobalExpInRound = 0;

    #endregion

    #region GalacticWarfare
    public bool IsItemOwner(BonusBehavior b)
    {
        return true;
    } 

    #endregion

    #region Colors API
    public Color GetColor()
    {
        return MicrobeSkinManager.GetDefaultPlayerColor();
    }

    public int GetColorIndex()
    {
        return 0;
    }
    #endregion
}
