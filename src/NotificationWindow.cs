/*
 * Asks the player to allow push notifications, records when it was shown and marks in app config
 * that it appeared. Both buttons hide the popup, and OnHide then runs the caller's parameterless
 * callback once, whichever button was used.
 */
using UnityEngine;

/// <summary>
/// push notification window
/// </summary>
public class NotificationWindow : BaseWindow {

    [SerializeField]
    private UIButton _btnClose;

    [SerializeField]
    private UIButton _btnAllow;

    //closeCallback
    private System.Action _closeCallback = null;

    //----------------------config-------------------------
    protected override void OnShow(BaseWindowOpenArgs args) {
        SubscribeToEvent(_btnAllow, _btnAllow.onClick, OnButtonAllow);
        SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        PlayerProfile.SetAllowPushShownTime();

        BaseWindowOpenArgsCloseCallback dataArgs = args as BaseWindowOpenArgsCloseCallback;
        _closeCallback = dataArgs.closeCallback;

        AppConfigManager.Instance.notificationWinShown = true;
    }

    protected override void OnHide() {
        UnSubscribeToEvent(_btnAllow, _btnAllow.onClick, OnButtonAllow);
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        // The callback runs on hide rather than in a button handler, so Allow and Close both
        // trigger it the same way.
        if(_closeCallback != null) {
            _closeCallback();
        }
        _closeCallback = null;
    }

    
    private void OnButtonClose() {
        UIManager.Instance.HidePopup<NotificationWindow>();
    }

    private void OnButtonAllow() {
        NativeManager.NotificationRegister();
        // Registration is requested before the allowed flag is saved, and the popup then closes,
        // which fires the callback.
        PlayerProfile.SetAllowPushAllowed();

        UIManager.Instance.HidePopup<NotificationWindow>();
    }

}
