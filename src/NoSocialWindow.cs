/*
 * Shows an offer to connect a social account and reports the outcome through an optional bool
 * callback. The coin prize is shown only if the login bonus has not been received yet. OnShow
 * wires the two buttons and a social-auth listener, and OnHide removes them. Closing reports
 * false, while an auth result reports its own value, and both then hide the window. The callback
 * is cleared after its first call, so it fires at most once per show.
 */
using UnityEngine;

/// <summary>
/// No social window
/// </summary>
public class NoSocialWindow : BaseWindow {

    [SerializeField]
    private UIButton _btnClose;

    [SerializeField]
    private UIButton _btnConnect;

    [SerializeField]
    private UILabel _lblCoinPrize;

    [SerializeField]
    private GameObject _noCoins;

    //closeCallback
    private System.Action<bool> _closeCallback = null;

    //----------------------config-------------------------
    protected override void OnShow(BaseWindowOpenArgs args) {
        SubscribeToEvent(_btnConnect, _btnConnect.onClick, OnButtonConnect);
        SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        SocialManager.AddSocialAuthListener(OnSocialResult);

        BaseWindowOpenArgsCloseCallbackBool dataArgs = args as BaseWindowOpenArgsCloseCallbackBool;
        if(dataArgs != null) {
            // With args of any other type the callback stays null, and the window closes without
            // reporting.
            _closeCallback = dataArgs.closeCallback;
        }

        PlayerProfile.SetNoSocialWindowNormalShowdTime();

        _lblCoinPrize.text = string.Format("+{0}", AppConfigManager.Instance.remoteConfig.coins_connect_vk);

        bool wasBonus = SocialManager.Instance.SocialLoginBonusGetted;
        // Exactly one of the prize label and the no-coins object is visible: once the bonus is
        // taken, the prize label hides and the no-coins object shows.
        NGUITools.SetActive(_lblCoinPrize.gameObject, !wasBonus);
        NGUITools.SetActive(_noCoins, wasBonus);

    }

    protected override void OnHide() {
        UnSubscribeToEvent(_btnConnect, _btnConnect.onClick, OnButtonConnect);
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        SocialManager.RemoveSocialAuthListener(OnSocialResult);

        _closeCallback = null;
    }


    private void OnButtonClose() {
        CallCloseCallback(false);
        UIManager.Instance.HideWindow<NoSocialWindow>(false);
    }

    private void OnSocialResult(bool authResult) {
        CallCloseCallback(authResult);
        UIManager.Instance.HideWindow<NoSocialWindow>(false);
    }

    private void OnButtonConnect() {
        // This only starts the login; the window closes later, when the auth listener delivers a
        // result.
        SocialManager.ProcessSocialLogin();
    }

    private void CallCloseCallback(bool result) {
        if(_closeCallback != null) {
            _closeCallback(result);
        }
        _closeCallback = null;
    }



}
