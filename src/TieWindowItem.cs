/*
 * Renders one tie in the ties list, either a real tie definition or the "no tie" placeholder.
 * Setup or SetupFirstTie fills the static parts and spawns the pooled booster and wallet children.
 * UpdateInfo then picks one of three states by comparing this tie with the worn tie: worn, next
 * upgrade, or locked. Remove unsubscribes and recycles the children so the pooled item can be
 * reused; the gear button calls back into the owning tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class TieWindowItem : MonoBehaviour {
    private TiesInventoryWindowTab tab;

    [SerializeField]
    private UISprite upPartSprite;
    [SerializeField]
    private UISprite bottomPartSprite;

    [SerializeField]
    private UITexture image;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel description;
    [SerializeField]
    private GameObject firstTieHelpGO;
    [SerializeField]
    private GameObject nextTieArrowGO;
    [SerializeField]
    private GameObject gearedLableGO;
    [SerializeField]
    private GameObject lockedSpriteGO;

    [SerializeField]
    private GameObject walletItemPrefab;
    [SerializeField]
    private GameObject boosterItemPrefab;
    [SerializeField]
    private UIGrid walletsGrid;
    [SerializeField]
    private UIGrid boostersGrid;
    [SerializeField]
    private UIButton gearButton;
    [SerializeField]
    private UILabel gearButtonText;
    /// <summary>
    /// Empty for the "no tie" entry, which makes UpdateInfo do nothing for it.
    /// </summary>
    private string defId;

    private UIActionsHelper buttonActions = new UIActionsHelper();
    private List<TieBoosterItem> gridBoosters = new List<TieBoosterItem>();
    private List<TieWalletItem> gridWallets = new List<TieWalletItem>();

    /// <summary>
    /// When true, the gear button opens TieInfoWindow instead of requesting an upgrade;
    /// MakeItemNextUpgradable and MakeItemLocked set it.
    /// </summary>
    private bool itemLocked;
    
    /// <summary>
    /// Spawned children are added to gridBoosters and gridWallets; only Remove empties those lists,
    /// so Remove must run before a pooled item is set up again.
    /// </summary>
    public void Setup(string _defId, TiesInventoryWindowTab _tab)
    {
        this.tab = _tab;

        this.defId = _defId;

        this.buttonActions.SubscribeToOnPressEvent(this.gearButton, this.OnPressUpgrade);
        
        TieDefinition tieDef = Singleton<DefinitionsManager>.Instance.tiesDefinitions.ties[this.defId];

        // Cleared first so a reused item does not show the old image while the new one loads.
        this.image.mainTexture = null;
        SpriteRemoteManager.SetupRemoteSprite(tieDef.imageURL, this.OnTextureLoaded);

        this.title.text = Utils.DecodeUTF(tieDef.title);
        this.description.text = Utils.DecodeUTF(tieDef.lead);
        // An empty lead gets fixed fallback text, replacing the decoded empty string.
        if (string.IsNullOrEmpty(tieDef.lead)) {
            this.description.text = "В каждой игре бабочка даёт бесплатные бустеры:";
        }

        // A pooled item may have been another tie or the "no tie" entry, so each part is set.
        NGUITools.SetActive(this.nextTieArrowGO, tieDef.upgradeTo > 0);
        NGUITools.SetActive(this.firstTieHelpGO, false);
        NGUITools.SetActive(this.boostersGrid.gameObject, true);

        foreach (var pair in tieDef.boosters)
        {
            GameObject boosterItemGO = boosterItemPrefab.Spawn(this.boostersGrid.transform);
            boosterItemGO.transform.localScale = Vector3.one;
            TieBoosterItem scrollItem = boosterItemGO.GetComponent<TieBoosterItem>();
            scrollItem.Setup(pair.Key, pair.Value);
            this.gridBoosters.Add(scrollItem);
        }
        this.boostersGrid.enabled = true;

        // Если первая бабочка
        Dictionary<string, int> priceDict = (tieDef.price == null || tieDef.price.Count == 0 ? tieDef.upgradePrice : tieDef.price);
        // When both price and upgradePrice are missing, no wallet items are made.
        if (priceDict == null) priceDict = new Dictionary<string, int>();
        foreach (var pair in priceDict) {
            var walletItemGo = walletItemPrefab.Spawn(this.walletsGrid.transform);
            walletItemGo.transform.localScale = Vector3.one;
            TieWalletItem scrollItem = walletItemGo.GetComponent<TieWalletItem>();
            scrollItem.Setup(pair.Key, pair.Value);
            this.gridWallets.Add(scrollItem);
        }
    }

    /// <summary>
    /// Decides the state after refreshing each wallet row. A tie equal to the worn tie is shown as
    /// worn. If no tie is worn, the first tie of branch 1 is next. If one is worn, the tie whose id
    /// equals the worn tie's upgradeTo is next. Everything else is locked. Example: worn "5" with
    /// upgradeTo 6 makes "6" upgradable and "7" locked.
    /// </summary>
    public void UpdateInfo()
    {
        if (string.IsNullOrEmpty(this.defId))
            return;

        foreach (TieWalletItem wi in this.gridWallets)
            wi.UpdateInfo();

        string rightUpgradeable;

        string wearedTie = Singleton<PlayerModelManager>.Instance.tiesModel.wearedTieId;
        if (wearedTie == this.defId)
        {
            MakeItemWeared();
            return;
        }
        if (string.IsNullOrEmpty(wearedTie))
        {
            rightUpgradeable = Singleton<DefinitionsManager>.Instance.tiesDefinitions.GetFirstTieIdForBranch(1);
            if (rightUpgradeable == this.defId)
            {
                MakeItemNextUpgradable();
                return;
            }
        }
        else
        {
            TieDefinition tiedef = Singleton<DefinitionsManager>.Instance.tiesDefinitions.ties[wearedTie];
            // upgradeTo is an int and is compared as text with the string id.
            if (tiedef.upgradeTo.ToString() == this.defId)
            {
                MakeItemNextUpgradable();
                return;
            }
        }

        MakeItemLocked();
    }

    /// <summary>
    /// Hides the cost and the button and shows both halves of the item at full opacity.
    /// </summary>
    private void MakeItemWeared()
    {
        NGUITools.SetActive(this.gearedLableGO.gameObject, true);
        NGUITools.SetActive(this.walletsGrid.gameObject, false);
        NGUITools.SetActive(this.gearButton.gameObject, false);

        NGUITools.SetActive(this.lockedSpriteGO.gameObject, false);

        this.upPartSprite.alpha = 1;
        this.bottomPartSprite.alpha = 1;
    }

    /// <summary>
    /// Dims only the upper part to 0.6 and shows the button. Whether it can be pressed depends on
    /// having the resources from the same price choice that Setup uses.
    /// </summary>
    private void MakeItemNextUpgradable()
    {
        NGUITools.SetActive(this.gearedLableGO.gameObject, false);
        NGUITools.SetActive(this.walletsGrid.gameObject, true);
        NGUITools.SetActive(this.gearButton.gameObject, true);

        NGUITools.SetActive(this.lockedSpriteGO.gameObject, true);

        this.upPartSprite.alpha = 0.6f;
        this.bottomPartSprite.alpha = 1;

        TieDefinition tieDef = Singleton<DefinitionsManager>.Instance.tiesDefinitions.ties[this.defId];
        bool haveEnouthResources = false;
        // As in Setup, a null or empty price falls back to upgradePrice.
        if (tieDef.price != null && tieDef.price.Count > 0)
        {
            haveEnouthResources = Singleton<PlayerModelManager>.Instance.walletsModel.IsEnouthResources(tieDef.price);
        }
        else
        {
            haveEnouthResources = Singleton<PlayerModelManager>.Instance.walletsModel.IsEnouthResources(tieDef.upgradePrice);
        }
        this.itemLocked = !haveEnouthResources;

        // The label switches between the wear text and the collect-resources text to match
        // haveEnouthResources.
        this.gearButtonText.text = (haveEnouthResources ? "Надеть" : "Собери ресурсы");
    }

    /// <summary>
    /// Dims both parts to 0.6 and always marks the item locked.
    /// </summary>
    private void MakeItemLocked()
    {
        NGUITools.SetActive(this.gearedLableGO.gameObject, false);
        NGUITools.SetActive(this.walletsGrid.gameObject, true);
        NGUITools.SetActive(this.gearButton.gameObject, true);

        NGUITools.SetActive(this.lockedSpriteGO.gameObject, true);

        this.upPartSprite.alpha = 0.6f;
        this.bottomPartSprite.alpha = 0.6f;

        this.itemLocked = true;

    }

    private void OnTextureLoaded(Sprite sprite, string url)
    {
        this.image.mainTexture = sprite.texture;
        this.image.MakePixelPerfect();
    }

    /// <summary>
    /// Sets up the "no tie" entry with a local texture. Wallets, boosters and the gear button are
    /// hidden, and the first-tie help is shown.
    /// </summary>
    public void SetupFirstTie(TiesInventoryWindowTab _tab)
    {
        this.tab = _tab;

        // An empty defId makes UpdateInfo return at once for this entry.
        this.defId = string.Empty;

        this.title.text = "Нет бабочки";
        this.image.mainTexture = Singleton<ResourcesManager>.Instance.noTieTexture;
        this.image.MakePixelPerfect();
        this.description.text = "Нет дополнительных бесплатных бустеров";

        NGUITools.SetActive(this.firstTieHelpGO, true);
        NGUITools.SetActive(this.gearedLableGO, false);
        NGUITools.SetActive(this.walletsGrid.gameObject, false);
        NGUITools.SetActive(this.boostersGrid.gameObject, false);
        NGUITools.SetActive(this.gearButton.gameObject, false);

        NGUITools.SetActive(this.lockedSpriteGO.gameObject, false);
    }

    /// <summary>
    /// For an unlocked item, the choice of what to upgrade is made by the tab.
    /// </summary>
    public void OnPressUpgrade()
    {
        if (this.itemLocked)
        {
            Singleton<UIManager>.Instance.ShowPopup<TieInfoWindow>();
        }
        else
            this.tab.OnPressUpgrade(this.defId);
    }

    /// <summary>
    /// Recycles the booster and wallet items this item spawned and clears both lists, so a later
    /// Setup starts empty.
    /// </summary>
    public void Remove()
    {
        this.buttonActions.UnSubscribeToOnPressEvent(this.gearButton, this.OnPressUpgrade);

        foreach (TieBoosterItem itb in this.gridBoosters)
        {
            itb.Recycle();
        }
        this.gridBoosters.Clear();

        foreach (TieWalletItem wi in this.gridWallets)
        {
            wi.Recycle();
        }
        this.gridWallets.Clear();
    }
}
