/*
 * Runs a two-step rate prompt. State one asks the player a question: Yes switches to state two
 * with a rate button, while No and Close dismiss the window. Rating opens the Android market page.
 * If the remote config grants coins, it also requests them from the server behind a loading popup
 * and reports success or failure as an in-game notification. Every hide marks the rate window as
 * shown in the profile.
 */
using UnityEngine;

/// <summary>
/// rate window
/// </summary>
public class RateWindow : BaseWindow {

    [SerializeField]
    private UIButton _btnRate;

    [SerializeField]
    private UIButton _btnYes;

    [SerializeField]
    private UIButton _btnNo;

    [SerializeField]
    private UIButton _btnNoNo;

    [SerializeField]
    private UIButton _btnClose;

    [SerializeField]
    private GameObject _divState1;

    [SerializeField]
    private GameObject _divState2;

    [SerializeField]
    private UILabel _labelCoins;

    //----------------------config-------------------------
    protected override void OnShow(BaseWindowOpenArgs args) {
        SubscribeToEvent(_btnRate, _btnRate.onClick, OnButtonRate);

        SubscribeToEvent(_btnYes, _btnYes.onClick, OnButtonYes);
        SubscribeToEvent(_btnNo, _btnNo.onClick, OnButtonNo);

        // The second no button shares OnButtonNo, so both no buttons just close the window.
        SubscribeToEvent(_btnNoNo, _btnNoNo.onClick, OnButtonNo);
        SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        // Each show starts in state one, regardless of where the previous show ended.
        SetupState(true);

        // With zero or negative coins the label keeps its existing text.
        if(AppConfigManager.Instance.remoteConfig.coins_for_rate > 0) {
            _labelCoins.text = string.Format("{0}", AppConfigManager.Instance.remoteConfig.coins_for_rate);
        }
    }

    protected override void OnHide() {
        UnSubscribeToEvent(_btnRate, _btnRate.onClick, OnButtonRate);

        UnSubscribeToEvent(_btnYes, _btnYes.onClick, OnButtonYes);
        UnSubscribeToEvent(_btnNo, _btnNo.onClick, OnButtonNo);

        UnSubscribeToEvent(_btnNoNo, _btnNoNo.onClick, OnButtonNo);
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        PlayerProfile.SetRateAppWindowShown();
    }


    private void SetupState(bool initState) {
        NGUITools.SetActive(_divState1, initState);
        NGUITools.SetActive(_divState2, !initState);
    }

    private void OnButtonRate() {
        Application.OpenURL(AppConfigManager.Instance.GetAndroidMarketPage());
        AddCoinsForRate();
    }

    private void AddCoinsForRate() {

        int coins = AppConfigManager.Instance.remoteConfig.coins_for_rate;

        // With no reward the window closes at once. Otherwise it stays open until the server
        // answers: a reward of 50, for example, leads to a salt request and then an add-coins
        // request for 50 tagged rate.
        if(coins > 0) {
            UIManager.Instance.ShowPopup<LoadingWindow>();
            ServerAPIMng.Instance.getSaltRequest.GetSalt((salt) => {

                ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins(coins, "rate", salt.salt, OnServerCoinsAdded);
            });
        } else {
            UIManager.Instance.HideWindow<RateWindow>(false);
        }

    }

    private void OnServerCoinsAdded(ServerRequestArgs args) {
        // The sync runs without a callback here, so the loading popup is hidden without waiting
        // for it.
        ServerAPIMng.Instance.syncServerRequest.SyncServer();
        UIManager.Instance.ShowInGameNotification(args.isSuccess ? InGameNotificationWindow.InGameWindowType.freeCoinsAdsAdded : InGameNotificationWindow.InGameWindowType.someWrong);

        UIManager.Instance.HidePopup<LoadingWindow>();
        UIManager.Instance.HideWindow<RateWindow>(false);
    }

    private void OnButtonYes() {
        SetupState(false);
    }

    private void OnButtonNo() {
        UIManager.Instance.HideWindow<RateWindow>(false);
    }

    private void OnButtonClose() {
        UIManager.Instance.HideWindow<RateWindow>(false);
    }

}
