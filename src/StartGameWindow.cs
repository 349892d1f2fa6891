/*
 * Lobby window showing the player's profile: name, avatar, hat, tie, VIP badge, level progress,
 * coins, diamonds and bonus slots. OnShow makes sure BackGroundScreen is the current screen, binds
 * the buttons and the value listeners, and sets the game to lobby state. It then fills every
 * section and shows the child window parts. OnHide removes the same button and listener
 * subscriptions and hides the parts. Avatar, hat and tie images load remotely and are applied in
 * callbacks. Slots are filled from BonusConfigMng and are refilled after a config reload when one
 * is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region StartGameWindow

public class StartGameWindow : BaseWindow
{
    /// <summary>
    /// Child windows that are shown and hidden together with this one, in list order.
    /// </summary>
    [SerializeField]
    private List<BaseWindow> windowParts;

    [SerializeField] private UITexture avatarImage;
    [SerializeField] private UITexture hatTexture;
    [SerializeField] private UITexture tieTexture;

    [SerializeField] private UISprite vipSprite;

    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel clanLabel;
    [SerializeField] private UILabel ratingLabel;
    [SerializeField] private UILabel coinsLabel;
    [SerializeField] private UILabel diamondsLabel;
    [SerializeField] private UILabel expLabel;
    [SerializeField] private UILabel curLevelLabel;
    [SerializeField] private UISlider expSlider;

    [SerializeField] private UIButton openVIPButton;
    [SerializeField] private UIButton openInventoryButton;
    [SerializeField] private UIButton openHatsButton;
    [SerializeField] private UIButton openTiesButton;
    [SerializeField] private UIButton openAvatarsButton1;
    [SerializeField] private UIButton openAvatarsButton2;
    [SerializeField] private UIButton openEditNameButton;
    [SerializeField] private UIButton ratingWindowButton;
    [SerializeField] private UIButton openBuyCoinsButton;


    /// <summary>
    /// On tablet-proportioned screens, each object in tabletScalingObjects is scaled uniformly by
    /// TABLET_SCALE (0.85). This happens once in Awake, not on every show.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        if (Utils.IsTabletByProportions())
        {
            for (int i = 0; i < tabletScalingObjects.Count; i++)
            {
                tabletScalingObjects[i].transform.localScale = new Vector3(TABLET_SCALE, TABLET_SCALE, TABLET_SCALE);
            }
        }
    }

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        // Shows BackGroundScreen only when there is no current screen or it is of another type, so
        // an already shown background is not opened again.
        if (Singleton<UIManager>.Instance.curOpenedScreen == null || Singleton<UIManager>.Instance.curOpenedScreen.GetType() != typeof(BackGroundScreen))
        {

            Singleton<UIManager>.Instance.ShowScreen<BackGroundScreen>();
        }

        // Each subscription here has a matching UnSubscribeToEvent in OnHide; adding a button
        // means adding both.
        SubscribeToEvent(openVIPButton, openVIPButton.onClick, OnButtonVip);
        SubscribeToEvent(openInventoryButton, openInventoryButton.onClick, OnButtonInventoryShop);
        SubscribeToEvent(openHatsButton, openHatsButton.onClick, OnButtonHatShop);
        SubscribeToEvent(openTiesButton, openTiesButton.onClick, OnButtonTieShop);
        SubscribeToEvent(openAvatarsButton1, openAvatarsButton1.onClick, OnButtonAvatarsShop);
        SubscribeToEvent(openAvatarsButton2, openAvatarsButton2.onClick, OnButtonAvatarsShop);

        SubscribeToEvent(openEditNameButton, openEditNameButton.onClick, OnEditNameButton);
        SubscribeToEvent(ratingWindowButton, ratingWindowButton.onClick, OnRatingButton);
        SubscribeToEvent(openBuyCoinsButton, openBuyCoinsButton.onClick, OnCoinsShop);

        nameLabel.text = Singleton<PlayerModelManager>.Instance.userInfoModel.userName;

        // The listeners keep the labels in sync while the window is shown. The direct calls below
        // fill the labels at once with current values instead of waiting for the next change.
        Singleton<Hero>.Instance.LocalExperience.AddListenerOnChange(OnLevelExperienceChanged);
        Singleton<Hero>.Instance.TotalMoney.AddListenerOnChange(OnLevelCoinsChanged);
        Singleton<Hero>.Instance.TotalDiamonds.AddListenerOnChange(OnDiamondsChanged);

        OnLevelExperienceChanged(Singleton<Hero>.Instance.LocalExperience.GetValue());
        OnLevelCoinsChanged(Singleton<Hero>.Instance.TotalMoney.GetValue());
        OnDiamondsChanged(Singleton<Hero>.Instance.TotalDiamonds.GetValue());

        // The VIP sprite is shown only while the VIP status is active.
        NGUITools.SetActive(vipSprite.gameObject, Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive());

        Singleton<RoundControls>.Instance.HandleHide();

        // Marks the game as being in the lobby each time this window opens.
        Singleton<LifeCycleManager>.Instance.State = LifeCycleManager.GameState.gameLobby;

        Singleton<ServerSyncManager>.Instance.HeroPlaceMng.ResetBestPlace();

        OnWindowShowSlotsHandler();
        HadleHatInfo();
        HadleTieInfo();
        SoundMng.OnGameFinished();
        SetupSkinSprite();

        for (int i = 0; i < windowParts.Count; i++)
        {
            windowParts[i].ShowWindow();
        }

        Singleton<ServerAPIMng>.Instance.vkSocialOnCheckGiftRequest.RequestVKSocialOnCheckGift();

        // When BonusConfigMng asks for it, the game config is reloaded and OnUserInventoryUpdated
        // refills the slots. They were already filled once above from the current config, so they
        // show something while the request runs.
        if (Singleton<BonusConfigMng>.Instance.GetNeedUpdateSlotsAfterRound())
        {
            Singleton<ServerAPIMng>.Instance.loadGameConfigRequest.LoadGameConfig(OnUserInventoryUpdated);
        }
    }

    /// <summary>
    /// Mirrors the subscriptions in OnShow. A missing removal would leave that handler attached
    /// after the window is hidden.
    /// </summary>
    protected override void OnHide()
    {
        UnSubscribeToEvent(openVIPButton, openVIPButton.onClick, OnButtonVip);
        UnSubscribeToEvent(openInventoryButton, openInventoryButton.onClick, OnButtonInventoryShop);
        UnSubscribeToEvent(openHatsButton, openHatsButton.onClick, OnButtonHatShop);
        UnSubscribeToEvent(openTiesButton, openTiesButton.onClick, OnButtonTieShop);
        UnSubscribeToEvent(openAvatarsButton1, openAvatarsButton1.onClick, OnButtonAvatarsShop);
        UnSubscribeToEvent(openAvatarsButton2, openAvatarsButton2.onClick, OnButtonAvatarsShop);
        UnSubscribeToEvent(openEditNameButton, openEditNameButton.onClick, OnEditNameButton);
        UnSubscribeToEvent(ratingWindowButton, ratingWindowButton.onClick, OnRatingButton);
        UnSubscribeToEvent(openBuyCoinsButton, openBuyCoinsButton.onClick, OnCoinsShop);

        Singleton<Hero>.Instance.LocalExperience.RemoveListenerOnChange(OnLevelExperienceChanged);
        Singleton<Hero>.Instance.TotalMoney.RemoveListenerOnChange(OnLevelCoinsChanged);
        Singleton<Hero>.Instance.TotalDiamonds.RemoveListenerOnChange(OnDiamondsChanged);

        for (int i = 0; i < windowParts.Count; i++)
        {
            windowParts[i].HideWindow();
        }
    }


    #region Level

    // The running slider animation: a new one stops it first.
    private Coroutine expCoroutine;

    /// <summary>
    /// Moves the slider linearly from from_ to to_, adding Time.fixedDeltaTime to t on each fixed
    /// update. For example, with a step of 0.02, from 0.2 to 0.6, the first value is 0.208, and the
    /// run lasts about 50 fixed updates.
    /// </summary>
    private IEnumerator AnimateProgressCourutine(float from_, float to_)
    {
        float step = Time.fixedDeltaTime;
        float t = 0.0f;
        while (t <= 1.0f)
        {
            t += step;
            float delta = from_ + (to_ - from_) * t;
            expSlider.value = delta;
            yield return new WaitForFixedUpdate();
        }
    }

    #endregion


    #region Currency

    private void OnButtonVip()
    {
        Singleton<UIManager>.Instance.ShowWindow<VipWindow>(null, false);
    }

    #endregion

    /// <summary>
    /// The label prefix is translated through a callback, so the text and slider update inside it.
    /// With ch 30 and MaxLocalExp 120, the label ends with "30/120" and the slider animates toward
    /// 0.25. When MaxLocalExp is 0, the labels still update but the slider is left alone, which
    /// avoids dividing by zero.
    /// </summary>
    private void OnLevelExperienceChanged(int ch)
    {
        LangStorage.Translate("[startGameWindonw_expInfo]", (v_expLabel_2) =>
        {
            if (Singleton<Hero>.Instance.CurrentLevel != null)
            {
                ExpLevel l_curLevel = Singleton<Hero>.Instance.CurrentLevel;
                string expString = ch.ToString() + "/" + l_curLevel.MaxLocalExp;
                expLabel.text = v_expLabel_2 + expString;
                curLevelLabel.text = Singleton<Hero>.Instance.CurrentLevel.Number.ToString();

                if (l_curLevel.MaxLocalExp != 0)
                {
                    float toPercent = (float)ch / l_curLevel.MaxLocalExp;
                    if (expCoroutine != null) StopCoroutine(expCoroutine);
                    expCoroutine = StartCoroutine(AnimateProgressCourutine(expSlider.value, toPercent));
                }
            }
        });
    }

    /// <summary>
    /// Coins and diamonds use the same formatting call with the same argument 5.
    /// </summary>
    private void OnLevelCoinsChanged(int ch)
    {
        coinsLabel.text = StringUtils2.CreateNumericStringWithCutback(ch,5);
    }

    private void OnDiamondsChanged(int ch)
    {
        diamondsLabel.text = StringUtils2.CreateNumericStringWithCutback(ch, 5);
    }

    /// <summary>
    /// Like the other buttons here, this opens the window with null args and false as the second
    /// argument.
    /// </summary>
    private void OnEditNameButton()
    {
        Singleton<UIManager>.Instance.ShowWindow<UserNameWindow>(null, false);
    }

    private void OnRatingButton()
    {

    }

    private void OnCoinsShop()
    {
        Singleton<UIManager>.Instance.ShowWindow<ShopWindow>(null, false);
    }


    /// <summary>
    /// The hat, tie, booster and avatar buttons all open InventoryWindow and differ only in the
    /// starting section passed in InventoryWindowOpenArgs.
    /// </summary>
    private void OnButtonHatShop()
    {
        InventoryWindowOpenArgs args = new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Hats);
        Singleton<UIManager>.Instance.ShowWindow<InventoryWindow>(args, false);
    }

    private void OnButtonTieShop()
    {
        InventoryWindowOpenArgs args = new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Ties);
        Singleton<UIManager>.Instance.ShowWindow<InventoryWindow>(args, false);
    }

    private void OnButtonInventoryShop()
    {
        InventoryWindowOpenArgs args = new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Boosters);
        Singleton<UIManager>.Instance.ShowWindow<InventoryWindow>(args, false);
    }

    private void OnButtonAvatarsShop()
    {
        InventoryWindowOpenArgs args = new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Avatars);
        Singleton<UIManager>.Instance.ShowWindow<InventoryWindow>(args, false);
    }

    /// <summary>
    /// Looks up the avatar definition by the current avatar id converted to a string, then loads
    /// that definition's device-specific url.
    /// </summary>
    private void SetupSkinSprite()
    {
        string id = Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId.Value.ToString();
        string url = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatars[id].GetAvatarUrlByDevice();
        SpriteRemoteManager.SetupRemoteSprite(url, OnAvatarLoaded);
    }

    private void OnAvatarLoaded(Sprite avatar, string url)
    {
        avatarImage.mainTexture = avatar.texture;
    }


    #region HatAndTie

    /// <summary>
    /// The texture is cleared first so an earlier hat does not stay visible while the new one
    /// loads. With no hat worn, the local noHatTexture is shown and no request is made.
    /// </summary>
    private void HadleHatInfo()
    {
        hatTexture.mainTexture = null;

        if (!Singleton<PlayerModelManager>.Instance.hatsModel.IsInHat())
        {
            hatTexture.mainTexture = Singleton<ResourcesManager>.Instance.noHatTexture;
            return;
        }

        string imageURL = Singleton<DefinitionsManager>.Instance.hatsDefinitions.hats[Singleton<PlayerModelManager>.Instance.hatsModel.wearedHatId].image;
        SpriteRemoteManager.SetupRemoteSprite(imageURL, OnHatTextureLoaded);
    }

    /// <summary>
    /// MakePixelPerfect resizes the hat widget to the loaded texture; the tie callback does not do
    /// this.
    /// </summary>
    private void OnHatTextureLoaded(Sprite hat, string url)
    {
        hatTexture.mainTexture = hat.texture;
        NGUITools.MakePixelPerfect(hatTexture.transform);
    }

    /// <summary>
    /// Same flow as the hat: clear, fall back to noTieTexture when no tie is worn, otherwise load
    /// the worn tie's image remotely.
    /// </summary>
    private void HadleTieInfo()
    {
        tieTexture.mainTexture = null;

        if(!Singleton<PlayerModelManager>.Instance.tiesModel.IsInTie())
        {
            tieTexture.mainTexture = Singleton<ResourcesManager>.Instance.noTieTexture;
            return;
        }

        string imageURL = Singleton<DefinitionsManager>.Instance.tiesDefinitions.ties[Singleton<PlayerModelManager>.Instance.tiesModel.wearedTieId].imageURL;
        SpriteRemoteManager.SetupRemoteSprite(imageURL, OnTieTextureLoaded);
    }

    private void OnTieTextureLoaded(Sprite tie, string url)
    {
        tieTexture.mainTexture = tie.texture;
    }
    #endregion


    #region Slots

    /// <summary>
    /// Slot widgets paired by index with BonusConfigMng.SlotConfigs.
    /// </summary>
    [SerializeField]
    private List<InventoryWindowSlotItem> Slots = new List<InventoryWindowSlotItem>();

    public bool NeedUpdateSlots = true;

    /// <summary>
    /// Refills the slots only on success; on failure they keep what OnShow put there.
    /// </summary>
    private void OnUserInventoryUpdated(ServerRequestArgs args)
    {
        if (args.isSuccess)
        {
            OnWindowShowSlotsHandler();
        }
        else
        {
            Debug.LogError("StartGameWindow: Cannot update inventory");
        }
    }

    /// <summary>
    /// Every slot is reset before refilling, so a slot with no matching config stays empty.
    /// </summary>
    private void OnWindowShowSlotsHandler()
    {
        foreach (InventoryWindowSlotItem t in Slots)
        {
            t.Reset();
        }

        SettupSlotContainer();
    }

    /// <summary>
    /// Slot i gets config i. Slots beyond the config count stay reset, and configs beyond the slot
    /// count are not shown. For example, with 4 slots and 3 configs, slots 0 to 2 are filled and
    /// slot 3 stays empty.
    /// </summary>
    private void SettupSlotContainer()
    {
        List<BonusConfigMng.SlotConfigType> container = Singleton<BonusConfigMng>.Instance.SlotConfigs;

        for (int i = 0; i < Slots.Count; i++)
        {
            if (i < container.Count)
            {
                    Slots[i].OnShow();
                    Slots[i].Setup(container[i]);
            }
        }

    }

    #endregion


    #region TabletScale

    /// <summary>
    /// Uniform scale applied in Awake on tablet-proportioned screens.
    /// </summary>
    private float TABLET_SCALE = 0.85f;

    [SerializeField]
    private List<Transform> tabletScalingObjects = new List<Transform>();

    #endregion

}

#endregion
