/*
 * Builds one avatar pack panel. Setup sizes the widget, wires the buy buttons, spawns one
 * AvatarInPackWidget per avatar ordered by required level, and shows the lock and price state;
 * UpdateState re-applies ownership to the panel and every tile. LoadPackAvatars then loads tile
 * textures one at a time, each completion starting the next, and calls back after the last one.
 * Buying checks the coin price and waits on a server request behind a loading popup, refreshing on
 * success. Picking an avatar writes its numeric id to the skin pack model.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarPackWidget : MonoBehaviour
{
    [SerializeField] UIWidget widget;
    [SerializeField] UILabel packName;
    [SerializeField] UILabel packPriceLable;
    [SerializeField] GameObject packBlocker;
    [SerializeField] UISprite packPriceIcon;
    [SerializeField] UIButton buyVIPButton;
    [SerializeField] UIButton buyPackButton;
    [SerializeField] GameObject avatarWidgetPrefab;
    [SerializeField] UIGrid avatarsGrid;

    string packDefId;
    UIActionsHelper buttonActions;
    void Awake()
    {

    }
    public void Setup(string _packDefId, int width)
    {
        packDefId = _packDefId;

        widget.SetDimensions(width, widget.height);

        // The helper is created once and reused, so a panel set up again keeps the same instance.
        if (buttonActions == null)
        {
            buttonActions = new UIActionsHelper();
        }
        buttonActions.SubscribeToOnPressEvent(buyVIPButton, OnPressBuyVip);
        buttonActions.SubscribeToOnPressEvent(buyPackButton, OnPressBuyPack);

        AvatarPackDefinition packDef = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatarsPacks[_packDefId];
        packName.text = packDef.name;
        // Caps the tiles per line so the grid holds about four lines: 10 avatars give ceil(2.5) =
        // 3 per line.
        avatarsGrid.maxPerLine = Mathf.CeilToInt(packDef.avatarsInPack.Count / 4f);

        SetIsPackOpen();
        string[] ids = new string[packDef.avatarsInPack.Count];
        packDef.avatarsInPack.Keys.CopyTo(ids, 0);
        // Sorts ids by ascending needLevel so lower-level avatars come first; Array.Sort is not
        // stable, so avatars with equal levels have no fixed order.
        System.Array.Sort(ids, delegate(string a, string b) 
        {
            if (packDef.avatarsInPack[a].needLevel > packDef.avatarsInPack[b].needLevel)
                return 1;
            else if (packDef.avatarsInPack[a].needLevel < packDef.avatarsInPack[b].needLevel)
                return -1;
            else
                return 0;
        });
        for(int i = 0; i < ids.Length; i++)
        {
            // Tiles come from the object pool and enter scrollItems in sorted order, which is also
            // the order LoadPackAvatars loads them in.
            GameObject avatarWidgetGO = ObjectPoolExtensions.Spawn(avatarWidgetPrefab, avatarsGrid.transform);

            avatarWidgetGO.transform.localScale = Vector3.one;
            AvatarInPackWidget avatarWidget = avatarWidgetGO.GetComponent<AvatarInPackWidget>();
            scrollItems.Add(avatarWidget);
            // Owning the whole pack is what makes each tile available; the tile still applies its
            // own level gate on top.
            avatarWidget.Setup(ids[i], Singleton<PlayerModelManager>.Instance.skinPacksModel.IsUserHasAvatarPack(packDefId), OnUserPressChangeAvatar);
        }
    }
    public void UpdateState()
    {
        SetIsPackOpen();
        
        foreach(AvatarInPackWidget w in scrollItems)
        {
            w.UpdateState(Singleton<PlayerModelManager>.Instance.skinPacksModel.IsUserHasAvatarPack(packDefId));
        }
    }

    System.Action loadedCallback;
    /// <summary>
    /// Index of the next tile to load; neither Setup nor LoadPackAvatars resets it, so a later call
    /// resumes where the previous chain stopped.
    /// </summary>
    public int curLoadAvatarId;

    List<AvatarInPackWidget> scrollItems = new List<AvatarInPackWidget>();

    public void LoadPackAvatars(System.Action OnLoadedCallback)
    {
        loadedCallback = OnLoadedCallback;
        // Loads only one tile; OnAvatarInPackLoaded advances the index and calls back in here for
        // the next, so loads run strictly in sequence.
        scrollItems[curLoadAvatarId].LoadAvatar(OnAvatarInPackLoaded);
    }

    void OnAvatarInPackLoaded()
    {
        curLoadAvatarId++;
        
        // With 3 tiles, indexes 0, 1 and 2 load in turn; after the third the index reaches 3 and
        // the stored callback fires.
        if (curLoadAvatarId < scrollItems.Count)
        {
            LoadPackAvatars(loadedCallback);
        }
        else if (loadedCallback != null)
            loadedCallback();
    }

    void SetIsPackOpen()
    {
        
        AvatarPackDefinition packDef = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatarsPacks[packDefId];
        bool isPackOpen = Singleton<PlayerModelManager>.Instance.skinPacksModel.IsUserHasAvatarPack(packDefId);
        // The blocker covers the pack exactly when the user does not own it.
        NGUITools.SetActive(packBlocker, isPackOpen == false);
        if (isPackOpen == false)
        {
            // Buy buttons are set only for packs that are neither open nor hidden; for those
            // packs, the buttons keep whatever visibility they had before.
            if (!packDef.isOpen && !packDef.isHidden )
            {
                NGUITools.SetActive(buyVIPButton.gameObject, packDef.isVip);
                NGUITools.SetActive(buyPackButton.gameObject, !packDef.isVip);
                if (!packDef.isVip)
                {
                    // Each price entry overwrites the icon and label, so with several currencies
                    // the last one enumerated is shown; "coins" picks the coin icon and any other
                    // key the diamond one.
                    foreach (KeyValuePair<string, int> priceDef in packDef.price)
                    {
                        packPriceIcon.spriteName = priceDef.Key == "coins" ? "icon_coin_small" : "icon_diamond_small";
                        packPriceLable.text = priceDef.Value.ToString();
                    }
                }
            }
        }
        else
        {
            NGUITools.SetActive(buyVIPButton.gameObject, false);
            NGUITools.SetActive(buyPackButton.gameObject, false);
        }
    }

    void OnUserPressChangeAvatar(string newAvatarId)
    {
        // Avatar ids must be numeric strings, since the model stores them as int.
        Singleton<PlayerModelManager>.Instance.skinPacksModel.SetAvatarId(int.Parse(newAvatarId));
    }

    void OnPressBuyVip()
    {
        Singleton<UIManager>.Instance.ShowWindow<VipWindow>();
    }
    void OnPressBuyPack()
    {
        AvatarPackDefinition packDef = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatarsPacks[packDefId];
        // Affordability is checked against the "coins" entry only; if the hero cannot pay, the
        // shop opens instead of a request.
        if (Singleton<Hero>.Instance.CanBuy(packDef.price["coins"]))
        {
            // The loading popup stays up until OnPackByed hides it, whatever the result.
            Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>(null);
            Singleton<ServerAPIMng>.Instance.buyAvatarsPackRequest.RequestBuyAvatarsPack(packDefId, OnPackByed);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowWindow<ShopWindow>();
        }
    }

    void OnPackByed(BuyItemServerRequestArgs args)
    {
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        if(args.isSuccess)
        {
            // The refresh re-reads ownership from the model, unlocking the panel and enabling its
            // tiles.
            UpdateState();
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
        }
    }
}
