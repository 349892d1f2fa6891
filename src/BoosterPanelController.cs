/*
 * Keeps one pooled on-screen item per active bonus type, centres those items in a horizontal row,
 * and recycles each one once it reports Done. SetupBonus is the entry point. Turbo bonuses are
 * handed to TurboButtonController. Any other type either refreshes its existing item, when the
 * activation time has changed, or spawns a new one. In both cases it plays an info banner with the
 * bonus's short description and image. Each frame, Update re-lays the row, removes finished items
 * and fills the battle-quest chest panel once per match outside the lobby. OnGameFinishStart
 * clears every item.
 */
using UI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoosterPanelController : Singleton<BoosterPanelController>
{
    public Animator _infoAnimator;
    public UILabel _infoText;
    public UITexture _infoImage;
    public GameObject _boosterVisualItemPrefab;
    public GameObject _container;

    /// <summary>
    /// Pairs a spawned visual with its bonus type and the activation time last applied to it. A
    /// changed activation time is how a re-triggered bonus of the same type is detected. HandleShow
    /// decides whether the item takes a slot in the row.
    /// </summary>
    private class BoosterItem
    {
        public BoosterVisualItem Visual;
        public long Type;
        public int ActivationTimeInMilliseconds;
        public bool HandleShow;

        public BoosterItem(BoosterVisualItem visual_, long type_, int at_, bool s_)
        {
            Type = type_;
            Visual = visual_;
            ActivationTimeInMilliseconds = at_;
            HandleShow = s_;
        }
    }

    /// <summary>
    /// Hashed once so Play can take the int id instead of the state name on each call.
    /// </summary>
    private int _infoShow = Animator.StringToHash("Show");
    public float ItemDistance = 128;

    private List<BoosterItem> _items = new List<BoosterItem>();

    /// <summary>
    /// Starting at -1 makes the first UpdatePositions call always lay out.
    /// </summary>
    private int _lastItemsCount = -1;

    public void PlayAnimationInfo(MicrobeBehaviour.ActiveBonus bonus)
    {
        // The pickup sound is skipped for turbo and for type 32.
        if (bonus.Type != (long)BonusType.BoostTurbo && bonus.Type != 32)
        {
            SoundMng.OnPlayerEatBonus();
        }

        if (CanShowInfo(bonus.Type))
        {
		    GetBoosterDesc(bonus.Type, (v) => {
                _infoText.text = v;
            });
	        SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(bonus.Type).imageUrl, (v, s) => { _infoImage.mainTexture = v.texture;});
            // Starting at a near-zero normalized time restarts the animation, so a repeated pickup
            // replays the banner.
            _infoAnimator.Play(_infoShow, 0, 0.000001f);
        }
    }

    public void StopBonus(long t, int timeLeft)
    {
        // Only turbo has stop handling; other types are ignored.
        switch (t)
        {
            case (long)BonusType.BoostTurbo :
            {
                Singleton<TurboButtonController>.Instance.HandleStop(timeLeft);
            }
                break;
        }
    }

    public bool CanShowIcon(long t)
    {
        return true;
    }

    public bool CanShowInfo(long t)
    {
        // The info banner is shown only for a non-empty shortDesc. The config is read without a
        // null check, so this relies on SetupBonus having already checked HasBonusConfig.
        return BonusConfigMng.GetBonusConfig(t).shortDesc.Length > 0;
    }

    public void SetupBonus(MicrobeBehaviour.ActiveBonus bonus)
    {
        if (!BonusConfigMng.HasBonusConfig(bonus.Type))
            return;

        var show = CanShowIcon(bonus.Type);
        // A near-zero duration still gets an item, but its icons stay hidden and HandleShow is
        // false, so it takes no slot in the row.
        if (bonus.Duration < 0.0001)
            show = false;

        switch (bonus.Type)
        {
            case (long)BonusType.BoostTurbo :
            {
                Singleton<TurboButtonController>.Instance.SetupBooster(bonus);
            }
                return;
        }

        // Items are searched by type, so there is at most one item per type. An equal activation
        // time means the same activation was reported again, and nothing changes.
        bool found = false;
        foreach (var item in _items)
        {
            if (item.Type == bonus.Type)
            {
                if (item.ActivationTimeInMilliseconds != bonus.ActivationTimeInMilliseconds)
                {
                    item.Visual.SetupBooster(bonus, show);
                    item.ActivationTimeInMilliseconds = bonus.ActivationTimeInMilliseconds;
                    PlayAnimationInfo(bonus);
                }

                found = true;
                break;
            }
        }

        if (!found)
        {
            var itemGo = ObjectPoolExtensions.Spawn(_boosterVisualItemPrefab, _container.transform);
            // Resetting to unit scale gives every spawned item the same size whatever state it was
            // spawned in.
            itemGo.transform.localScale = new Vector3(1, 1, 1);

            var newItem = new BoosterItem(itemGo.GetComponent<BoosterVisualItem>(), bonus.Type, bonus.ActivationTimeInMilliseconds, show);
            newItem.Visual.SetupBooster(bonus, show);
            _items.Add(newItem);
            PlayAnimationInfo(bonus);

            // Lays the row out at once instead of waiting for the next frame.
            UpdatePositions();
        }
    }

    void Update()
    {
        UpdatePositions();
        UpdateCounters();
        
        UpdateChests();
    }

    [SerializeField] private GameObject chestsRootGO;
    [SerializeField] private UITexture chestIcon;
    [SerializeField] private UISprite chestIconBG;
    [SerializeField] private UILabel chestInfo;
    [SerializeField] private UISlider chestProgress;
    [SerializeField] private GameObject chestDoneDiv;

    /// <summary>
    /// Makes the chest panel fill only once. It is cleared in the lobby so the next match fills it
    /// again.
    /// </summary>
    private bool isSetupChestInfo;
    
    private void UpdateChests()
    {
        if (LifeCycleManager.Instance.State == LifeCycleManager.GameState.gameLobby)
        {
            NGUITools.SetActive(chestsRootGO, false);
            isSetupChestInfo = false;
            return;
        }
        if (Hero.Instance.battleQuestsDefinitions == null || Hero.Instance.battleQuestsDefinitions.Count == 0 || isSetupChestInfo) return;
        isSetupChestInfo = true;

        // Only the first quest in the dictionary is shown, because the loop breaks after one.
        foreach (var quest in Hero.Instance.battleQuestsDefinitions)
        {
            SpriteRemoteManager.SetupRemoteSprite(quest.Value.iconUrl, OnLoadedChestIcon);
            chestInfo.text = quest.Value.description;
            // InverseLerp gives a 0..1 value: with goal 10 and progress 4 the slider shows 0.4.
            chestProgress.value = Mathf.InverseLerp(0, quest.Value.goal, quest.Value.progress);
            NGUITools.SetActive(chestDoneDiv, quest.Value.goal == quest.Value.progress);
            if (Hero.Instance.battleQuestsProgressModel != null && Hero.Instance.battleQuestsProgressModel.Count > 0)
            {
                // Subscribes to that quest's progress so the slider follows changes without
                // running setup again.
                Hero.Instance.battleQuestsProgressModel[quest.Key].AddListenerOnChange(OnChangeProgress);
            }
            NGUITools.SetActive(chestsRootGO, true);
            break;
        }
    }

    /// <summary>
    /// Ignores its argument and reads the current value from the progress model. It uses &lt;= for
    /// done, so progress past the goal still shows done.
    /// </summary>
    private void OnChangeProgress(int a)
    {
        foreach (var qp in Hero.Instance.battleQuestsDefinitions)
        {
            chestProgress.value = Mathf.InverseLerp(0, qp.Value.goal, Hero.Instance.battleQuestsProgressModel[qp.Key].GetValue());
            NGUITools.SetActive(chestDoneDiv, qp.Value.goal <= Hero.Instance.battleQuestsProgressModel[qp.Key].GetValue());
            break;
        }
    }

    private void OnLoadedChestIcon(Sprite _sprite, string url)
    {
        chestIcon.mainTexture = _sprite.texture;
        // Resizes the texture to the loaded image, then updates the background anchors to follow
        // the new size.
        chestIcon.MakePixelPerfect();
        
        chestIconBG.UpdateAnchors();
    }

    /// <summary>
    /// Centres visible items around x = 0. The count/2 is integer division. With ItemDistance 128,
    /// three items start at -(2/2*128) = -128 and sit at -128, 0, 128. Two items start at -(1*128 -
    /// 64) = -64 and sit at -64, 64.
    /// </summary>
    public void UpdatePositions()
    {
        // Recomputes only when the stored value differs from the list size. The value stored is
        // the visible count, not the list size.
        if (_lastItemsCount != _items.Count)
        {
            int count = 0;
            foreach (var item in _items)
            {
                if (item.HandleShow)
                    count++;
            }
            _lastItemsCount = count;

            float x;

            if (count % 2 == 0)
                x = -(count / 2 * ItemDistance - ItemDistance * 0.5f);
            else
                x = -((count - 1) / 2 * ItemDistance);

            foreach (var item in _items)
            {
                if (item.HandleShow)
                {
                    item.Visual.UpdateXPosition(x);
                        x += ItemDistance;
                }
            }
        }
    }

    /// <summary>
    /// Returns items whose visual reported Done, because their timer ran out, to the pool and drops
    /// them from the list.
    /// </summary>
    public void UpdateCounters()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if(_items[i].Visual.Done)
            {
                ObjectPoolExtensions.Recycle(_items[i].Visual.gameObject);
                _items.Remove(_items[i]);
            }
        }
    }

    public void OnGameFinishStart()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            // Each timer is zeroed before its item goes back to the pool. After the list is
            // emptied, any later SetupBonus spawns fresh items.
            _items[i].Visual._time = 0;
            ObjectPoolExtensions.Recycle(_items[i].Visual.gameObject);
        }
        _items.Clear();
    }

    /// <summary>
    /// Passes the description to the callback before returning.
    /// </summary>
    public void GetBoosterDesc(long t_, Action<string> call)
    {
        call(BonusConfigMng.GetBonusConfig(t_).shortDesc);
    }
}
