/*
 * Sells VIP status and shows when it ends. Showing clears the status text, fills in the prices,
 * starts a server sync and registers in-app purchase listeners, which OnHide removes. The 1, 7 and
 * 30 day options are paid in coins through a server buy request, and the forever option through an
 * in-app purchase. Each completed purchase attempt ends in a server sync whose callback hides the
 * loading popup and refreshes the status through UpdateUntilText.
 */
using UnityEngine;

public class VipWindow : BaseWindow {
  [SerializeField]
  UILabel _textActive;

  [SerializeField]
  UILabel _price1;

  [SerializeField]
  UILabel _price7;

  [SerializeField]
  UILabel _price30;

  [SerializeField]
  UILabel _priceForever;

  [SerializeField]
  GameObject _buttonsDiv;

  [SerializeField]
  UIButton _btnForever;

  [SerializeField]
  UIButton _btnVip1;

  [SerializeField]
  UIButton _btnVip7;

  [SerializeField]
  UIButton _btnVip30;

  [SerializeField]
  UIButton _btnClose;

  protected override void OnShow(BaseWindowOpenArgs args_) {
    _textActive.text = string.Empty;
    Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(OnServerRequest);
    UpdatePrice();
    InnapMng.AddOnSucceded(OnPurchaseSucceded);
    InnapMng.AddOnFailed(OnPurchaseFailed);
    SubscribeToEvent(_btnForever, _btnForever.onClick, OnBuyForever);
    SubscribeToEvent(_btnVip1, _btnVip1.onClick, OnBuyButton1);
    SubscribeToEvent(_btnVip7, _btnVip7.onClick, OnBuyButton7);
    SubscribeToEvent(_btnVip30, _btnVip30.onClick, OnBuyButton30);
    SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
  }

  protected override void OnHide() {
    InnapMng.RemoveOnSucceded(OnPurchaseSucceded);
    InnapMng.RemoveOnFailed(OnPurchaseFailed);
    UnSubscribeToEvent(_btnForever, _btnForever.onClick, OnBuyForever);
    UnSubscribeToEvent(_btnVip1, _btnVip1.onClick, OnBuyButton1);
    UnSubscribeToEvent(_btnVip7, _btnVip7.onClick, OnBuyButton7);
    UnSubscribeToEvent(_btnVip30, _btnVip30.onClick, OnBuyButton30);
    UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
  }

  void OnServerRequest(ServerRequestArgs args_) {
    Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
    UpdateUntilText();
  }

  void OnServerRequestOnBuySucceded(ServerRequestArgs args_) {
    Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
    UpdateUntilText();

    // After an in-app purchase succeeds, the synced model is checked, and an active VIP sets
    // StartWithBigMass.
    if (Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive())
      PlayerProfile.StartWithBigMass = true;
  }

  void UpdatePrice() {
    // Buttons are shown again on every show because UpdateUntilText hides them for a permanent
    // VIP.
    _buttonsDiv.SetActive(true);
    _price1.text = string.Format("{0}", Singleton<AppConfigManager>.Instance.remoteConfig.prices.vip.vip_1);
    _price7.text = string.Format("{0}", Singleton<AppConfigManager>.Instance.remoteConfig.prices.vip.vip_7);
    _price30.text = string.Format("{0}", Singleton<AppConfigManager>.Instance.remoteConfig.prices.vip.vip_30);
    // Coin prices come from the remote config and the forever price from the store string, with
    // its руб suffix shortened to р.
    _priceForever.text = InnapMng.GetInnapPrice(InnapMng.InnapSKUType.vip_forever).Replace("руб", "р");
  }

  void UpdateUntilText() {
    // A length of 0 means no VIP, so the status text stays empty.
    if (Singleton<PlayerModelManager>.Instance.vipStatusModel.vipLenght == 0) {
      _textActive.text = string.Empty;

      return;
    }

    if (Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipForefer()) {
      LangStorage.Translate("[buyVipWindow_vipForever]", v => {
        _textActive.text = v;
        _buttonsDiv.SetActive(false);
      });

      return;
    }

    // The expiry is shown day first for Russia and month first otherwise, so 5 March 14:07 becomes
    // 05.03 14:07 or 03.05 14:07.
    LangStorage.Translate("[buyVipWindow_button_active]", v => {
      if (LangStorage.IsRussia())
        _textActive.text = string.Format("{0} {1:dd.MM H:mm}", v, Singleton<PlayerModelManager>.Instance.vipStatusModel.vipUntil);
      else
        _textActive.text = string.Format("{0} {1:MM.dd H:mm}", v, Singleton<PlayerModelManager>.Instance.vipStatusModel.vipUntil);
    });
  }

  void OnBuyButton1() {
    ProcessBuyVipForCoins("1", Singleton<AppConfigManager>.Instance.remoteConfig.prices.vip.vip_1);
  }

  void OnBuyButton7() {
    ProcessBuyVipForCoins("7", Singleton<AppConfigManager>.Instance.remoteConfig.prices.vip.vip_7);
  }

  void OnBuyButton30() {
    ProcessBuyVipForCoins("30", Singleton<AppConfigManager>.Instance.remoteConfig.prices.vip.vip_30);
  }

  void OnButtonClose() {
    Singleton<UIManager>.Instance.HideWindow<VipWindow>();
  }

  public void OnBuyForever() {
    Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();
    InnapMng.ProcessBuy(InnapMng.InnapSKUType.vip_forever);
  }

  void ProcessBuyVipForCoins(string id_, int price) {
    // CanBuy is checked locally; without enough coins the shop or discount window opens and no
    // request is sent. The reply's success only chooses the notification, and the sync runs either
    // way.
    if (Singleton<Hero>.Instance.CanBuy(price)) {
      Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();
      Singleton<ServerAPIMng>.Instance.buyItemRequest.RequestBuyItem(BuyItemRequest.BuyItemTypes.vip, id_, (v) => {
        if (v.isSuccess)
          Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
        else
          Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);

        Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(OnServerRequest);
      });
    } else {
      ShopWindow.ShowShopOrDiscount();
    }
  }

  /// <summary>
  /// sku_ is not checked, so any in-app purchase success reported while this window is shown
  /// triggers the notification and the sync.
  /// </summary>
  public void OnPurchaseSucceded(string sku_) {
    Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
    Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(OnServerRequestOnBuySucceded);
  }

  public void OnPurchaseFailed(string sku_) {
    Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
    Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(OnServerRequest);
  }
}
