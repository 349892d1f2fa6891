/*
 * Shows player settings: sound and music toggles, three gameplay checkboxes, purchase restore, a
 * support e-mail, and the user id and app version. Each handler changes a PlayerProfile value or
 * starts a request and then calls ConfigureWindow, which redraws every widget from the stored
 * values. OnShow subscribes the handlers and OnHide removes the same set.
 */
using UnityEngine;

public class SettingWindow : BaseWindow
{
    /// <summary>
    /// Each name is used both as the current sprite and as the button's normal sprite.
    /// </summary>
    private const string SPRITE_CHECKED = "checkbox_checked";
    private const string SPRITE_UNCHECKED = "checkbox_empty";

    [SerializeField]
    private UIButton _btnClose;
    [SerializeField]
    private UIButton _checboxStartBig;
    [SerializeField]
    private UIButton _checboxJoystick;
    [SerializeField]
    private UIButton _checboxDoubleTap;
    [SerializeField]
    private UIButton _btnSound;
    [SerializeField]
    private UIButton _btnMusic;
    [SerializeField]
    private UIButton _btnRestorePurcases;
    [SerializeField]
    private UIButton _btnSupport;
    [SerializeField]
    private GameObject _disabledSound;
    [SerializeField]
    private GameObject _disabledMusic;
    [SerializeField]
    private UILabel _labelUserUd;
    [SerializeField]
    private UILabel _labelVersion;

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        SubscribeToEvent(_btnSound, _btnSound.onClick, OnButtonSound);
        SubscribeToEvent(_btnMusic, _btnMusic.onClick, OnButtonMusic);
        SubscribeToEvent(_btnRestorePurcases, _btnRestorePurcases.onClick, OnButtonRestore);
        SubscribeToEvent(_btnSupport, _btnSupport.onClick, OnButtonSupport);
        SubscribeToEvent(_checboxStartBig, _checboxStartBig.onClick, OnCheckboxStartBig);
        SubscribeToEvent(_checboxJoystick, _checboxJoystick.onClick, OnCheckboxJoystick);
        SubscribeToEvent(_checboxDoubleTap, _checboxDoubleTap.onClick, OnCheckboxDoubleTap);

        SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        // Draws the initial state from the stored settings.
        ConfigureWindow();
    }

    protected override void OnHide()
    {
        UnSubscribeToEvent(_btnSound, _btnSound.onClick, OnButtonSound);
        UnSubscribeToEvent(_btnMusic, _btnMusic.onClick, OnButtonMusic);
        UnSubscribeToEvent(_btnRestorePurcases, _btnRestorePurcases.onClick, OnButtonRestore);
        UnSubscribeToEvent(_btnSupport, _btnSupport.onClick, OnButtonSupport);
        UnSubscribeToEvent(_checboxStartBig, _checboxStartBig.onClick, OnCheckboxStartBig);
        UnSubscribeToEvent(_checboxJoystick, _checboxJoystick.onClick, OnCheckboxJoystick);
        UnSubscribeToEvent(_checboxDoubleTap, _checboxDoubleTap.onClick, OnCheckboxDoubleTap);
 
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
    }


    void OnButtonClose()
    {
        Singleton<UIManager>.Instance.HideWindow<SettingWindow>(withoutShowing: false);
    }

    void OnButtonSound()
    {
        // The setting is flipped first, then SoundMng is reconfigured, then the icons are redrawn
        // from the new value.
        PlayerProfile.SetSoundToogle();
        Singleton<SoundMng>.Instance.Configure();
        ConfigureWindow();
    }

    void OnButtonMusic()
    {
        PlayerProfile.SetMusicToogle();
        Singleton<SoundMng>.Instance.Configure();
        ConfigureWindow();
    }

    void OnButtonRestore()
    {
        // The loading popup stays up until the sync reply, which hides it whatever the result.
        Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>(null);
        NativeManager.InnapRestorePurchase();
        Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(OnServerSyncRequest);
    }

    void OnButtonSupport()
    {
        string logFile1 = string.Empty;
        string logFile2 = string.Empty;
        // Up to two log paths are attached: with none, an error is logged and both are sent as
        // empty strings, and paths beyond the second are ignored.
        var logFilePaths = Singleton<ApplicationManager>.Instance.logsToFileManager.GetLogFilePaths();
        if (logFilePaths.Count == 1)
        {
            logFile1 = logFilePaths[0];
        }
        else if (logFilePaths.Count == 0)
        {
            Debug.LogError("LogFileNotFound");
        }
        else
        {
            logFile1 = logFilePaths[0];
            logFile2 = logFilePaths[1];
        }

        // The three translations are nested so the e-mail opens only once the address, body and
        // title are all available.
        LangStorage.Translate("[settingWindow_supportMail]", (string email) =>
        {
            LangStorage.Translate("[settingWindow_supportText]", (string text)=>
            {
                LangStorage.Translate("[settingWindow_supportTitle]", (string title) =>
                {
                    // The body's placeholders are all replaced; the title gets only #version.
                    text = text.Replace("#version", Singleton<AppConfigManager>.Instance.AppVersion);
                    text = text.Replace("#user", Singleton<AppConfigManager>.Instance.serverUserId);
                    text = text.Replace("#model", SystemInfo.deviceModel);
                    text = text.Replace("#lang", Singleton<AppConfigManager>.Instance.GetLocaleString());
                    text = text.Replace("#social", PlayerProfile.GetVKUserId());
                    title = title.Replace("#version", Singleton<AppConfigManager>.Instance.AppVersion);
                    text = text.Replace("#host", Singleton<ServerRoomConnectionManager>.Instance.latestHost);
                    NativeManager.HandleOpenSupportEmail(email, title, text, logFile1, logFile2);
                });
            });
        });
        
    }
    void OnCheckboxStartBig()
    {
        // Turning the option off is always allowed; turning it on needs an active VIP, otherwise
        // the VIP window opens and the flag stays unchanged.
        if (PlayerProfile.StartWithBigMass ||
            Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive())
        {
            PlayerProfile.StartWithBigMass = !PlayerProfile.StartWithBigMass;
        }
        else
        {
            Singleton<UIManager>.Instance.ShowWindow<VipWindow>(null, withoutClose: false);
        }
        ConfigureWindow();
    }

    void OnCheckboxJoystick()
    {
        PlayerProfile.UseJoystick = !PlayerProfile.UseJoystick;
        ConfigureWindow();
    }

    void OnCheckboxDoubleTap()
    {
        PlayerProfile.UseEjectOnDoubleClick = !PlayerProfile.UseEjectOnDoubleClick;
        ConfigureWindow();
    }

    void ConfigureWindow()
    {
        // Shown as checked only when both the stored flag and VIP are active, so a lapsed VIP
        // shows unchecked while the flag stays set.
        SetButtonChecked(_checboxStartBig, PlayerProfile.StartWithBigMass && Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive());

        SetButtonChecked(_checboxDoubleTap, PlayerProfile.UseEjectOnDoubleClick);
        SetButtonChecked(_checboxJoystick, PlayerProfile.UseJoystick);

        NGUITools.SetActive(_disabledSound, !PlayerProfile.GetSoundIsEnabled());
        NGUITools.SetActive(_disabledMusic, !PlayerProfile.GetMusicIsEnabled());

        string uniId = Singleton<AppConfigManager>.Instance.serverUserId;
        _labelUserUd.text = string.Format("ID: {0}", uniId);
        _labelVersion.text = string.Format("VER: {0}", Singleton<AppConfigManager>.Instance.AppVersion);
    }

    private void SetButtonChecked(UIButton b, bool v)
    {
        b.gameObject.GetComponent<UISprite>().spriteName = v ? SPRITE_CHECKED : SPRITE_UNCHECKED;
        // normalSprite is set too, so the button keeps this sprite when it returns to its normal
        // state.
        b.normalSprite = v ? SPRITE_CHECKED : SPRITE_UNCHECKED;
    }

    /// <summary>
    /// Hides the restore popup whatever the sync result.
    /// </summary>
    private void OnServerSyncRequest(ServerRequestArgs args_)
    {
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
    }
}
