/*
 * Bottom panel of the start screen, with play, room choice, settings and tutorial buttons.
 * Handlers attach in OnShow and detach in OnHide, so the pairs must match to avoid double
 * subscriptions. Play may first open a notification popup, and the round then starts from the
 * popup's close callback.
 */
using UnityEngine;

public class StartGameBottom : BaseWindow
{
    //actions
    [SerializeField]
    UIButton playButton;
    [SerializeField]
    UIButton selectRoomButton;
    //panels
    [SerializeField]
    UIButton settingsButton;
    [SerializeField]
    UIButton tutorialButton;

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        SubscribeToEvent(playButton, playButton.onClick, OnPressPlayButton);
        SubscribeToEvent(selectRoomButton, selectRoomButton.onClick, OnPressSelectRoomButton);
        SubscribeToEvent(settingsButton, settingsButton.onClick, OnPressSettingsButton);
        SubscribeToEvent(tutorialButton, tutorialButton.onClick, OnPressTutorialButton);
    }
    protected override void OnHide()
    {
        UnSubscribeToEvent(playButton, playButton.onClick, OnPressPlayButton);
        UnSubscribeToEvent(selectRoomButton, selectRoomButton.onClick, OnPressSelectRoomButton);
        UnSubscribeToEvent(settingsButton, settingsButton.onClick, OnPressSettingsButton);
        UnSubscribeToEvent(tutorialButton, tutorialButton.onClick, OnPressTutorialButton);
    }

    //action

    void OnPressPlayButton()
    {
        // When the config allows a notification, the start is deferred until the popup closes.
        if (AppConfigManager.Instance.NotificationWindowCanShow())
        {
            Singleton<UIManager>.Instance.ShowPopup<NotificationWindow>(new BaseWindowOpenArgsCloseCallback(OnNotificationWindowClosed));
        }
        else
        {
            HandleStart();
        }
    }

    void OnNotificationWindowClosed()
    {
        HandleStart();
    }

    void HandleStart()
    {
        // A direct press and the popup close callback both start the round here, passing an empty
        // string.
        Singleton<LifeCycleManager>.Instance.TryStartRound(string.Empty);
    }

    void OnPressSelectRoomButton()
    {
        Singleton<UIManager>.Instance.ShowWindow<ChooseServerRoomWindow>();
    }


    //Settings
    void OnPressSettingsButton()
    {
        Singleton<UIManager>.Instance.ShowWindow<SettingWindow>();
    }

    void OnPressTutorialButton()
    {
        Singleton<UIManager>.Instance.ShowWindow<TutorialWindow>();
    }
}
