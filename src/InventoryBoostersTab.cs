/*
 * Runs the boosters tab of the inventory: a fixed pool of 4 slot views and 10 booster views is
 * built once, then filled from BonusConfigMng after the game config reloads on each show. Boosters
 * that are on sale or owned are paged 10 at a time, with swipe arrows shown only when another page
 * exists. Clicking a booster opens an info panel through SettupBonusInfo, which stores the choice
 * in _currentInfo. The buy and take handlers then use that value. Taking fills the first free
 * unlocked slot, or else switches to a mode where the next OnSlotClicked picks the slot to
 * replace.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryBoostersTab : BaseWindowTab {
    const string _spriteDiamond = "icon_diamond_small";
    const string _spriteCoin = "icon_coin_small";
    /// <summary>
    /// Page size for the booster grid and the number of booster views built in Awake; it is also
    /// the multiplier for the middle buy option.
    /// </summary>
    const int _onPage = 10;

    
    /// <summary>
    /// Zero-based page index; it is reset to 0 on every show and only the swipe handlers change it.
    /// </summary>
    int _currentPage = 0;
    public GameObject _swipeLeft;
    public GameObject _swipeRight;
    public GameObject _loadingDiv;

    [SerializeField] GameObject inventoryWindowSlotPrefab = null;
    [SerializeField] UIGrid slotsGrid = null;
    [SerializeField] GameObject inventoryWindowBoosterPrefab = null;
    [SerializeField] UIGrid boostersGrid = null;
    [SerializeField] UIButton _buttonTake;
    /// <summary>
    /// Set while the player must pick a slot to overwrite; OnSlotClicked reads and clears it.
    /// </summary>
    bool _infoChoosingSlot = false;
    /// <summary>
    /// The booster shown in the info panel; the buy and take handlers act on it, so SettupBonusInfo
    /// must run before them.
    /// </summary>
    BonusConfigMng.BonusConfigType _currentInfo;

    public List<GameObject> _mainDiv = new List<GameObject>();
    public List<InventoryWindowSlot> Slots = new List<InventoryWindowSlot>();
    public List<InventoryWindowBooster> Boosters = new List<InventoryWindowBooster>();
    public List<GameObject> _buyButtons = new List<GameObject>();
    public GameObject _infoDiv;
    public UILabel _infoTitle;
    public UILabel _infoDesc;
    public UILabel _infoCount;
    public UILabel _infoPrice1;
    public UILabel _infoPrice10;
    public UILabel _infoPrice100;
    public UISprite _infoPriceSprite1;
    public UISprite _infoPriceSprite10;
    public UISprite _infoPriceSprite100;
    public UITexture _infoSprite;

    protected override void Awake() {
        // Создаем слоты
        Slots = new List<InventoryWindowSlot>();
        // Exactly 4 slot views are made; SettupSlotContainer fills only as many as there are slot
        // configs.
        for (int i = 0; i < 4; i++) {
            GameObject newSlot = GameObject.Instantiate(inventoryWindowSlotPrefab) as GameObject;
            // Each view is named by its index, from "0" to "3".
            newSlot.name = i.ToString();
            newSlot.transform.parent = this.slotsGrid.transform;

            InventoryWindowSlot slot = newSlot.GetComponent<InventoryWindowSlot>();
            slot.Init(this);
            Slots.Add(slot);
        }
        this.slotsGrid.Reposition();

        // Создаем бустеры
        Boosters = new List<InventoryWindowBooster>();
        // One view per grid position on a page; SettupBoosterContainer hides those with no booster
        // to show.
        for (int i = 0; i < _onPage; i++) {
            GameObject newBooster = GameObject.Instantiate(inventoryWindowBoosterPrefab) as GameObject;
            newBooster.name = i.ToString();
            newBooster.transform.parent = this.boostersGrid.transform;

            InventoryWindowBooster booster = newBooster.GetComponent<InventoryWindowBooster>();
            booster.Init(this);
            Boosters.Add(booster);
        }

        this.boostersGrid.Reposition();
    }

    protected override void OnShowTab() {
        if (Singleton<UIManager>.Instance.curOpenedScreen != null && Singleton<UIManager>.Instance.curOpenedScreen.GetType() == typeof(BackGroundScreen)) {
            (Singleton<UIManager>.Instance.curOpenedScreen as BackGroundScreen).SetBubblesVisibility(false);
        }

        // Closes any info panel left open and returns to the first page before the reload.
        _infoDiv.SetActive(false);
        _currentPage = 0;
        HandleLoading(true);

        // The grid is filled only after the config request succeeds; on failure the whole
        // InventoryWindow is closed rather than leaving the loader up.
        Singleton<ServerAPIMng>.Instance.loadGameConfigRequest.LoadGameConfig((ServerRequestArgs v) => {
            if (v.isSuccess) {
                HandleLoading(false);
                SettupBoosterContainer();
                SettupSlotContainer();
            } else {
                Singleton<UIManager>.Instance.HideWindow<InventoryWindow>();
            }
        });
    }

    protected override void OnHideTab() {
        if (Singleton<UIManager>.Instance.curOpenedScreen != null && Singleton<UIManager>.Instance.curOpenedScreen.GetType() == typeof(BackGroundScreen))
        {
            (Singleton<UIManager>.Instance.curOpenedScreen as BackGroundScreen).SetBubblesVisibility(true);
        }
    }

    /// <summary>
    /// Swaps the main content with the loading indicator and resets every slot view, both when
    /// showing and when hiding the loader.
    /// </summary>
    void HandleLoading(bool show) {
        foreach (GameObject g in _mainDiv) {
            g.SetActive(!show);
        }

        foreach (InventoryWindowSlot slot in Slots) {
            slot.Reset();
        }

        _loadingDiv.SetActive(show);
    }

    /// <summary>
    /// Slot views beyond the number of slot configs keep the state left by the Reset in
    /// HandleLoading.
    /// </summary>
    public void SettupSlotContainer() {
        List<BonusConfigMng.SlotConfigType> slots = Singleton<BonusConfigMng>.Instance.SlotConfigs;
        for (int i = 0; i < Slots.Count; i++) {
            if (i < slots.Count) {
                Slots[i].Index = i;
                Slots[i].OnShow();
                Slots[i].Setup(slots[i]);
            }
        }
    }

    /// <summary>
    /// Builds the current page from the boosters that are on sale or have a positive owned count,
    /// keeping config order; ind counts only those boosters. Example: with page 1, shown boosters
    /// 10 to 19 go to the grid.
    /// </summary>
    public void SettupBoosterContainer() {
        List<BonusConfigMng.BonusConfigType> onShowBoosters = new List<BonusConfigMng.BonusConfigType>();
        var model = Singleton<BonusConfigMng>.Instance.BonusConfigs;
        int ind = 0;
        for (int i = 0; i < model.Count; i++) {
            int count = 0;
            // A booster with no entry in BonusAmounts counts as 0 owned.
            if (Singleton<BonusConfigMng>.Instance.BonusAmounts.ContainsKey(model[i]._type)) {
                count = Singleton<BonusConfigMng>.Instance.BonusAmounts[model[i]._type];
            }
            
            if (model[i].soldOn || count > 0) {
                if (ind >= _currentPage * _onPage && ind < (_currentPage + 1) * _onPage) {
                    onShowBoosters.Add(model[i]);
                }
                ind++;
            }
        }

        // Views past the end of the page are deactivated, so a short last page shows fewer items.
        for (int i = 0; i < Boosters.Count; i++) {
            if (onShowBoosters.Count > i) {
                Boosters[i].gameObject.SetActive(true);
                Boosters[i].SettupItem(onShowBoosters[i]);
            } else {
                Boosters[i].gameObject.SetActive(false);
            }
        }

        ShowSwipePage();
    }

    /// <summary>
    /// Repeats the same filter to count all listed boosters, then sets the arrows. Example: 25
    /// listed gives (25 - 1) / 10 = 2, so the right arrow shows on pages 0 and 1 but not on page 2.
    /// With 0 listed, integer division gives -1 / 10 = 0, so it stays hidden.
    /// </summary>
    void ShowSwipePage() {
        var model = Singleton<BonusConfigMng>.Instance.BonusConfigs;

        int ind = 0;
        for (int i = 0; i < model.Count; i++) {
            int count = 0;
            if (Singleton<BonusConfigMng>.Instance.BonusAmounts.ContainsKey(model[i]._type)) {
                count = Singleton<BonusConfigMng>.Instance.BonusAmounts[model[i]._type];
            }

            if (model[i].soldOn || count > 0) {
                ind++;
            }
        }

        _swipeRight.SetActive((ind - 1) / _onPage > _currentPage);
        _swipeLeft.SetActive(_currentPage > 0);
    }

    /// <summary>
    /// No bounds check here; the page can only move past the first or last page if the arrows are
    /// pressed while hidden.
    /// </summary>
    public void OnSwipeLeft() {
        _currentPage -= 1;
        SettupBoosterContainer();
    }

    public void OnSwipeRight() {
        _currentPage += 1;
        SettupBoosterContainer();
    }


    /** Info **/
    void UpdateInfoCount() {
        int count = 0;
        if (Singleton<BonusConfigMng>.Instance.BonusAmounts.ContainsKey(_currentInfo._type)) {
            count = Singleton<BonusConfigMng>.Instance.BonusAmounts[_currentInfo._type];
        }
        _infoCount.text = string.Format("#{0}", count);
        _buttonTake.isEnabled = count > 0;
    }

    /// <summary>
    /// Fills the info panel for one booster and hides both swipe arrows; OnInfoBack restores them
    /// through SettupBoosterContainer.
    /// </summary>
    public void SettupBonusInfo(BonusConfigMng.BonusConfigType type) {
        _currentInfo = type;

        _infoDiv.SetActive(true);
        _swipeRight.SetActive(false);
        _swipeLeft.SetActive(false);
        
        _infoTitle.text = type.title;
        _infoDesc.text = type.fullDesc;
        UpdateInfoCount();
        
        // All buy buttons appear only for boosters on sale; prices and currency icons are left
        // unchanged otherwise.
        for (int i = 0; i < _buyButtons.Count; i++) {
            _buyButtons[i].SetActive(_currentInfo.soldOn);
        }
        if (_currentInfo.soldOn) {
            _infoPrice1.text = string.Format("{0}", type.soldPrice);
            // The middle price is soldPrice times _onPage, matching the amount that OnInfoBuy10
            // passes. For example, a price of 15 shows 150.
            _infoPrice10.text = string.Format("{0}", type.soldPrice * _onPage);
            _infoPrice100.text = string.Format("{0}", type.soldPrice * 100);
            // Any sold type other than coins gets the diamond icon.
            _infoPriceSprite1.spriteName = type.soldType == BonusConfigMng.SoldType.coins ? _spriteCoin : _spriteDiamond;
            _infoPriceSprite10.spriteName = type.soldType == BonusConfigMng.SoldType.coins ? _spriteCoin : _spriteDiamond;
            _infoPriceSprite100.spriteName = type.soldType == BonusConfigMng.SoldType.coins ? _spriteCoin : _spriteDiamond;
        }
        
        // Картинки
        SpriteRemoteManager.SetupRemoteSprite(type.imageUrl, (Sprite v, string s) => {
            _infoSprite.mainTexture = v.texture;
        });
    }

    public void OnInfoBack() {
        _infoDiv.SetActive(false);
        SettupBoosterContainer();
    }

    /// <summary>
    /// Checks, in order, the level gate, then coins, then diamonds, and stops at the first failure.
    /// Only then does it send the buy request for amount units at soldPrice * amount.
    /// </summary>
    void HandleBuyBonus(int amount = 1) {
        int currentLevelNum = 0;
        // Without valid experience data, the level counts as 0, so any booster with minLevel above
        // 0 is locked.
        if (Singleton<Hero>.Instance.GlobalExperience.IsValid) {
            currentLevelNum = Singleton<Hero>.Instance.CurrentLevel.Number;
        }

        bool isLocked = currentLevelNum < _currentInfo.minLevel;

        if (isLocked) {
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.cannotBuySlotLevel, new object[] { _currentInfo.minLevel });
            return;
        }

        // A shortfall in coins opens the shop; a shortfall in diamonds opens NeedHatWindow.
        // Example: price 20 and amount 10 need 200.
        if (_currentInfo.soldType == BonusConfigMng.SoldType.coins && !Singleton<Hero>.Instance.CanBuy(_currentInfo.soldPrice * amount)) {
            Singleton<UIManager>.Instance.ShowWindow<ShopWindow>();
            return;
        }

        if (_currentInfo.soldType == BonusConfigMng.SoldType.diamonds && !Singleton<Hero>.Instance.CanBuyForDiamonds(_currentInfo.soldPrice * amount)) {
            Singleton<UIManager>.Instance.ShowWindow<NeedHatWindow>();
            return;
        }

        Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();
        // The callback does not check v; it always refreshes the owned count and removes the
        // loading popup.
        Singleton<ServerAPIMng>.Instance.inventoryBuyItemRequest.InventoryBuyItem((ServerRequestArgs v) => {
            UpdateInfoCount();
            Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        }, _currentInfo._type, amount);
    }

    public void OnInfoBuy1() {
        HandleBuyBonus();
    }

    public void OnInfoBuy10() {
        HandleBuyBonus(_onPage);
    }

    public void OnInfoBuy100() {
        HandleBuyBonus(100);
    }

    public void OnInfoTake() {
        // Refreshes the booster grid before placing the booster in a slot.
        SettupBoosterContainer();

        bool found = false;
        for (int i = 0; i < Slots.Count; i++) {
            // A slot counts as free when its item is 0 and it is not locked; the first such slot
            // in index order gets the booster.
            if (Slots[i].CurrentSlot.item == 0 && !Slots[i].Locked) {
                found = true;
                Slots[i].UserSetup(_currentInfo._type);
                _infoDiv.SetActive(false);
                break;
            }
        }

        // все слоты заняты
        if (!found) {
            // даем возможность выбрать слот для замены
            _infoChoosingSlot = true;
            // Shows the replace handle on every unlocked slot and leaves the info panel open until
            // a slot is picked.
            for (int i = 0; i < Slots.Count; i++) {
                if (!Slots[i].Locked) {
                    Slots[i].SetHandleVisible(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the click completed a pending take. In that case the booster goes
    /// into the clicked slot and all handles are hidden; otherwise it returns false and does
    /// nothing.
    /// </summary>
    public bool OnSlotClicked(int slot_) {
        if (_infoChoosingSlot) {
            _infoChoosingSlot = false;
            Slots[slot_].UserSetup(_currentInfo._type);
            _infoDiv.SetActive(false);
            for (int i = 0; i < Slots.Count; i++) {
                Slots[i].SetHandleVisible(false);
            }
            return true;
        }

        return false;
    }
}
