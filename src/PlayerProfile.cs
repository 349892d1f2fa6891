/*
 * Persists player settings, counters and timestamps in Unity PlayerPrefs under fixed string keys,
 * and most setters call PlayerPrefs.Save right away. Most accessors are static and read storage on
 * each call. Four values are cached in static fields that the instance Start method loads: the
 * big-mass start, eject on double click, joystick and the VIP-for-a-day start date. Start must
 * therefore run before those are read. Several counters and ID lists reset after 24 hours: each
 * getter first compares the current Unix-second time with a stored reset stamp, then clears the
 * data and restamps once a day has passed.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Start, RemoveAll and three of the Init helpers are instance members; everything else is static
/// and usable without an instance.
/// </summary>
public class PlayerProfile : Singleton<PlayerProfile>
{
    #region Keys
    /// <summary>
    /// Each string is a PlayerPrefs key. Changing a value here leaves data stored under the old key
    /// unreachable, so settings saved by earlier runs would read back as their defaults.
    /// </summary>
    private const string KEY_RATEWSHOWN = "RateWindwodShown";
    private const string KEY_FIRSTLAUCN = "FirstLaunchTime";
    private const string KEY_PLAYERNAME = "PlayerName";
    private const string KEY_PLAYERSKIN = "PlayerSkin";
    private const string KEY_ACTIVATEDPIKABUSKIN = "ActivatedPikabuSkin";
    private const string KEY_VIPFOR1DAY = "UseDefaultPlayer";
    private const string KEY_USEEJECTONDOUBLECLICK = "UseEjectOnDoubleClick";
    private const string KEY_USEJOYSTICK = "KEY_USEEJOYSTICJ";
    private const string KEY_STARTWITHBIGMASS = "StartWithBigMass";
    private const string KEY_VKTOKEN = "VkTolen";
    private const string KEY_VKUSERID = "VkUserId";
    private const string KEY_VIP = "SoundMnsg";
    private const string KEY_PUSHWINSHOWNTIME = "AllowWindowgPushShown";
    private const string KEY_MUSICCONFIG = "keyMusicConfig";
    private const string KEY_SOUNDCONFIG = "keySoundConfig";
    private const string KEY_SOCIALINVITEDFRIENDSID = "KEY_SOCIALINVITEDFRIENDSID";
    private const string KEY_SERVERIPS  = "keyServerIps1";
    private const string KEY_ICLOUDID = "iCloudID";
    private const string KEY_DISCOUNDWIN_LASTSHOWN_ROUND    = "keyDiscountWindowLastShowRound_";
    private const string KEY_DISCOUNDWIN_LASTSHOWN_SHOP     = "keyDiscountWindowLastShowShop_";

    /// <summary>
    /// These three counters and the reset stamp below are one group that
    /// CheckNeedResetSocialWindowData clears together.
    /// </summary>
    private const string KEY_SOCIAL_INVITE_COINS    = "KEY_SOCIAL_INVITE_COINS_"; // Приглашение за монетки
    private const string KEY_SOCIAL_INVITE_MASS     = "KEY_SOCIAL_INVITE_MASS_"; // Приглашение за массу
    private const string KEY_SOCIAL_DOUBLE_COINS    = "KEY_SOCIAL_DOUBLE_COINS_"; // Приглашение за удвоение
    private const string KEY_SOCIAL_RESETTIME       = "KEY_SOCIAL_RESETTIME_"; // ВС КЛЮЧИ ИЗ ЭТОГО РЯДА ОБНУЛЯЮТСЯ КАЖДЫЕ СУТКИ

    /// <summary>
    /// The ads counter and its stamp are reset together by CheckNeedResetFreeCoinsAds.
    /// </summary>
    private const string KEY_FREECOINS_ADS_COUNT    = "KEY_FREECOINS_ADS_COUNT";
    private const string KEY_FREECOINS_ADS_RESET    = "KEY_FREECOINS_ADS_RESET";

    private const string KEY_NOSOCIALWIN_NORMINTENVAL = "KEY_NOSOCIALWIN_NORMINTENVAL";

    /// <summary>
    /// This is a pipe-joined ID list with its own reset stamp; CheckNeedResetFBInvitedFriends
    /// empties the list once a day.
    /// </summary>
    private const string KEY_FB_INVITED_FRIENDS_IDS      = "KEY_FB_INVITED_FRIENDS_IDS";
    private const string KEY_FB_INVITED_FRIENDS_RESET    = "KEY_FB_INVITED_FRIENDS_RESET";

    private const string KEY_WEARED_HAT = "KEY_WEARED_HAT";
    private const string KEY_HASANYITEMPURCHASED = "KEY_HASANYITEMPURCHASED";
    private const string KEY_TOTALGAMESPLAYED = "KEY_TOTALGAMESPLAYED";
    /// <summary>
    /// The total count and the normal-length count are separate keys set independently by callers;
    /// neither setter updates the other.
    /// </summary>
    private const string KEY_GAMESPLAYED    = "KEY_GAMES_PLAYED_5";
    private const string KEY_GAMESPLAYEDSHOWED = "KEY_GAMESPLAYEDSHOWED_9";
    private const string KEY_SOCIALPLAYERNAME = "KEY_SOCIALPLAYERNAME";
    #endregion
    private const string KEY_PUSHTOKEN = "KEY_PUSH_TOKEN_!";

    private const string KEY_VKSECRET = "KEY_VKSECRETKEY_VKSECRET";
    /// <summary>
    /// The last key holds the previous run's start time and the current key holds this run's; Start
    /// copies one into the other before overwriting.
    /// </summary>
    private const string KEY_LASTLAUNCHTIME = "KEY_LASTLAUNCHTIME";
    private const string KEY_CURRENTLAUNCHTIME = "KEY_CURRENTLAUNCHTIME";
    private const string KEY_VKCITY = "KEY_VKCITY";
    private const string KEY_LOCALPUSH_TIME = "LOCAL_PUSH_TIME";
    //============ for encrypt
    private const string DateTimeOffsetFormatString = "yyyy-MM-ddTHH:mm:sszzz";
    /// <summary>
    /// This is the VK request ID list and its stamp, handled by the same daily reset pattern as the
    /// list above.
    /// </summary>
    private const string KEY_VK_REQUEST_FRIENDS_IDS = "KEY_VK_REQUEST_FRIENDS_IDS";
    private const string KEY_VK_REQUEST_FRIENDS_RESET = "KEY_VK_REQUEST_FRIENDS_RESET";
    /// <summary>
    /// Start builds this from the device graphics ID, model and name and passes it as the password
    /// to StringCipher. It is null until Start runs.
    /// </summary>
    static string _chiperPassword = null;


    /// <summary>
    /// These static caches hold language defaults (false, null) until Start calls the matching Init
    /// method, so a read before Start sees neither the stored value nor the default that Init
    /// applies.
    /// </summary>
    static bool _startWithBigMass;
    static bool _useEjectOnDoubleClick;
    /// <summary>
    /// Null means no start date is known yet; once it is set, InitIsActiveVipFor1Day no longer
    /// rereads storage.
    /// </summary>
    static DateTime? _startVipDate;
    static bool _useJoystick;

    /// <summary>
    /// The password is set first because InitIsActiveVipFor1Day decrypts with it.
    /// </summary>
    public void Start()
    {
        _chiperPassword = SystemInfo.graphicsDeviceID + SystemInfo.deviceModel + SystemInfo.deviceName;
        InitEjectOnDoubleClick();
        InitJoystick();
        InitIsActiveVipFor1Day();
        InitStartWithBigMass();
        // SetLastLauchTime must run before SetCurrentLauchTime: it saves the previous run's
        // current value as last, then the current key is overwritten with now. On a first run no
        // last key exists, so GetCurrentLaunchTime returns 0 and last becomes "0".
        SetLastLauchTime();
        SetCurrentLauchTime();
    }

    public static double GetCurrentTime()
    {
        
        // DateTime subtraction ignores Kind, so this counts seconds since the Unix epoch; the int
        // cast truncates fractions (12.9 becomes 12) before the value is returned as a double.
        int currentTime = (int)(DateTime.UtcNow- new DateTime(1970,1,1)).TotalSeconds;
        return currentTime;
    }

    public static void SetCurrentLauchTime()
    {
        PlayerPrefs.SetString(KEY_CURRENTLAUNCHTIME, GetCurrentTime().ToString());
        PlayerPrefs.Save();
    }

    public static void SetLastLauchTime()
    {
        PlayerPrefs.SetString(KEY_LASTLAUNCHTIME, GetCurrentLaunchTime().ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This parses with the current culture, matching the default double.ToString used when
    /// writing. It returns 0 when nothing is stored.
    /// </summary>
    public static double GetLastLaunchTime()
    {
        if (PlayerPrefs.HasKey(KEY_LASTLAUNCHTIME))
            return Double.Parse(PlayerPrefs.GetString(KEY_LASTLAUNCHTIME));
        return 0;
    }

    public static double GetCurrentLaunchTime()
    {
        // The check is on the last-launch key, not the current one, so this returns 0 until a last
        // value exists; after Start's first run both keys exist and the current key is parsed.
        if (PlayerPrefs.HasKey(KEY_LASTLAUNCHTIME))
            return Double.Parse(PlayerPrefs.GetString(KEY_CURRENTLAUNCHTIME));
        return 0;
    }

    /// <summary>
    /// The first call stores now and returns it, and later calls return the stored value, so the
    /// result stays fixed from that first call. Invariant culture is used both ways, so the decimal
    /// separator does not depend on device locale, and fractional seconds are kept.
    /// </summary>
    public static double GetFirstLaunchTime()
    {
        System.DateTime unixRef2 = new DateTime(1970, 1, 1, 8, 0,0,DateTimeKind.Utc);
        string firstLaunchTime = (( DateTime.UtcNow - unixRef2).TotalSeconds).ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (PlayerPrefs.HasKey(KEY_FIRSTLAUCN))
        {
            firstLaunchTime = PlayerPrefs.GetString(KEY_FIRSTLAUCN);
        }
        else
        {
            PlayerPrefs.SetString(KEY_FIRSTLAUCN, firstLaunchTime);
            PlayerPrefs.Save();
        }
        return Double.Parse(firstLaunchTime, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string GetLastPlayerName()
    {
        // Returns an empty string when no name was saved.
        return PlayerPrefs.HasKey(KEY_PLAYERNAME) ? PlayerPrefs.GetString(KEY_PLAYERNAME) : string.Empty;
    }

    public static void SetLastPlayerName(string n_)
    {
        PlayerPrefs.SetString(KEY_PLAYERNAME, n_);
        PlayerPrefs.Save();
    }

    public static int GetLastPlayerSkin()
    {
        // Skin 1 is the default when no skin was saved.
        return PlayerPrefs.HasKey(KEY_PLAYERSKIN) ? PlayerPrefs.GetInt(KEY_PLAYERSKIN) : 1;
    }

    public static void SetLastPlayerSkin(int s_)
    {
        PlayerPrefs.SetInt(KEY_PLAYERSKIN, s_);
        PlayerPrefs.Save();
    }

    public static bool GetRateAppWindowShown()
    {
        // Only the key's presence matters; the stored timestamp is not read here.
        return PlayerPrefs.HasKey(KEY_RATEWSHOWN);
    }

    public static void SetRateAppWindowShown()
    {
        PlayerPrefs.SetString(KEY_RATEWSHOWN, GetCurrentTime().ToString());
        PlayerPrefs.Save();
    }

    public static bool GetIsActivatedPikabuSkin()
    {
        // This is a presence-only flag; the stored 1 is never read.
        return PlayerPrefs.HasKey(KEY_ACTIVATEDPIKABUSKIN);
    }

    public static void SetIsActivatedPikabuSkin()
    {
        PlayerPrefs.SetInt(KEY_ACTIVATEDPIKABUSKIN, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key leaves false, and any nonzero stored int reads as true.
    /// </summary>
    private void InitStartWithBigMass()
    {
        _startWithBigMass = false;
        if (PlayerPrefs.HasKey(KEY_STARTWITHBIGMASS))
        {
            _startWithBigMass = PlayerPrefs.GetInt(KEY_STARTWITHBIGMASS) == 0 ? false : true;
        }
    }

    public static bool StartWithBigMass
    {
        get { return _startWithBigMass; }
        // The value is written and saved only when it differs from the cache, so the comparison
        // depends on Start having loaded that cache.
        set
        {
            if (_startWithBigMass != value)
            {
                PlayerPrefs.SetInt(KEY_STARTWITHBIGMASS, value ? 1 : 0);
                PlayerPrefs.Save();
                _startWithBigMass = value;
            }
        }
    }

    /// <summary>
    /// Unlike the big-mass flag, this defaults to true when nothing is stored.
    /// </summary>
    private void InitEjectOnDoubleClick()
    {
        _useEjectOnDoubleClick = true;
        if (PlayerPrefs.HasKey(KEY_USEEJECTONDOUBLECLICK))
        {
            _useEjectOnDoubleClick = PlayerPrefs.GetInt(KEY_USEEJECTONDOUBLECLICK) == 0 ? false : true;
        }
    }

    public static bool UseEjectOnDoubleClick
    {
        get { return _useEjectOnDoubleClick; }
        set
        {
            if (_useEjectOnDoubleClick != value)
            {
                PlayerPrefs.SetInt(KEY_USEEJECTONDOUBLECLICK, value ? 1 : 0);
                PlayerPrefs.Save();
                _useEjectOnDoubleClick = value;
            }
        }
    }

    //for future use
    public static bool CanStartWithMass400 { get; set; }

    /// <summary>
    /// The date loads once: this is skipped when a date is already cached or nothing is stored. The
    /// string is decrypted with _chiperPassword and parsed by DateTime.Parse, which turns the
    /// offset format written by ActivateVipFor1Day into local time.
    /// </summary>
    static void InitIsActiveVipFor1Day()
    {
        if (!_startVipDate.HasValue && PlayerPrefs.HasKey(KEY_VIPFOR1DAY))
        {
            string date = PlayerPrefs.GetString(KEY_VIPFOR1DAY);
            string userDate = StringCipher.Decrypt(date, _chiperPassword);
            _startVipDate = DateTime.Parse(userDate);
        }
    }

    /// <summary>
    /// There are three gates. Server time must be positive, and local Unix seconds must be within
    /// 21600 of it; otherwise the result is false. Then the start date must be under one whole day
    /// from now in either direction: TimeSpan.Days truncates, so 23h59m gives 0 and true, while 24h
    /// gives 1 and false.
    /// </summary>
    public static bool IsActiveVipFor1Day
    {
        get
        {
            if (Singleton<ServerAPIMng>.Instance.ServerTime <= 0f)
            {
                return false;
            }

            // Если то, что юзер вводиит в клиент как время сильно отличается от реального, то прекратить проверку.
            if (Math.Abs(GetCurrentTime() - Singleton<ServerAPIMng>.Instance.ServerTime) > 21600) // 6 hours
            {
                Debug.LogError("# server time and local are incorrect");
                return false;
            }

            // Calling the loader here picks up a stored date if the earlier call had nothing
            // cached; a date set by ActivateVipFor1Day is kept as is.
            InitIsActiveVipFor1Day();
            if (_startVipDate != null)
            {
                // DateTime.Now is local, matching the local value produced by Parse or by
                // ActivateVipFor1Day.
                return Math.Abs((DateTime.Now - _startVipDate.Value).Days) < 1;
            }
            return false;

        }

    }

    /// <summary>
    /// The start is cached before writing, so IsActiveVipFor1Day sees it without decrypting. It is
    /// stored encrypted, with an offset, so DateTime.Parse can read it back. Calling again restarts
    /// the day from now.
    /// </summary>
    public static void ActivateVipFor1Day()
    {
        _startVipDate = DateTime.Now;
        PlayerPrefs.SetString(KEY_VIPFOR1DAY, StringCipher.Encrypt(_startVipDate.Value.ToString(DateTimeOffsetFormatString), _chiperPassword));
        PlayerPrefs.Save();
    }

    public static string GetVKUserId()
    {
        return PlayerPrefs.HasKey(KEY_VKUSERID) ? PlayerPrefs.GetString(KEY_VKUSERID) : string.Empty;
    }

    public static void SetVKUserId(string id_)
    {
        PlayerPrefs.SetString(KEY_VKUSERID, id_);
        PlayerPrefs.Save();
    }

    public static string GetVKToken()
    {
        return PlayerPrefs.HasKey(KEY_VKTOKEN) ? PlayerPrefs.GetString(KEY_VKTOKEN) : string.Empty;
    }

    public static void SetVKToken(string t_)
    {
        PlayerPrefs.SetString(KEY_VKTOKEN, t_);
        PlayerPrefs.Save();
    }

    public static string GetVKSecret()
    {
        return PlayerPrefs.HasKey(KEY_VKSECRET) ? PlayerPrefs.GetString(KEY_VKSECRET) : string.Empty;
    }

    public static void SetVKSecret(string t_)
    {
        PlayerPrefs.SetString(KEY_VKSECRET, t_);
        PlayerPrefs.Save();
    }

    public static string GetVKCity()
    {
        // The default is "0" rather than an empty string when no city is saved.
        return PlayerPrefs.HasKey(KEY_VKCITY) ? PlayerPrefs.GetString(KEY_VKCITY) : "0";
    }

    public static void SetVKCity(string t_)
    {
        PlayerPrefs.SetString(KEY_VKCITY, t_);
        PlayerPrefs.Save();
    }

    public static bool GetLastVIPStatus()
    {
        // This is true only when the stored int is exactly 1; an absent key or any other value
        // gives false.
        return PlayerPrefs.HasKey(KEY_VIP) && PlayerPrefs.GetInt(KEY_VIP) == 1;        
    }

    public static void SetLastVIPStatus(bool n_)
    {
        PlayerPrefs.SetInt(KEY_VIP, n_ ? 1 : 0);
        PlayerPrefs.Save();        
    }   

    /// <summary>
    /// This is the counter incremented by SetAllowPushShownTime; it is 0 when absent.
    /// </summary>
    public static int GetAllowPushShownTime()
    {
        return PlayerPrefs.HasKey(KEY_PUSHWINSHOWNTIME) ? PlayerPrefs.GetInt(KEY_PUSHWINSHOWNTIME) : 0;
    }

    public static void SetAllowPushAllowed()
    {
        // This writes Int32.MaxValue. A later SetAllowPushShownTime adds 1, which in an unchecked
        // context wraps to Int32.MinValue.
        PlayerPrefs.SetInt(KEY_PUSHWINSHOWNTIME, Int32.MaxValue);
        PlayerPrefs.Save();
    }

    public static void SetAllowPushShownTime()
    {
        PlayerPrefs.SetInt(KEY_PUSHWINSHOWNTIME, GetAllowPushShownTime() + 1);
        PlayerPrefs.Save();
    }

    public static bool GetMusicIsEnabled()
    {
        if (!PlayerPrefs.HasKey(KEY_MUSICCONFIG))
            return true;

        return PlayerPrefs.GetInt(KEY_MUSICCONFIG) == 1;
    }

    /// <summary>
    /// A missing key counts as enabled, so the first toggle writes 0 (off); later toggles flip
    /// between 0 and 1.
    /// </summary>
    public static void SetMusicToogle()
    {
        PlayerPrefs.SetInt(KEY_MUSICCONFIG, GetMusicIsEnabled() ? 0 : 1);
        PlayerPrefs.Save();
    }

    public static bool GetSoundIsEnabled()
    {
        if (!PlayerPrefs.HasKey(KEY_SOUNDCONFIG))
            return true;

        return PlayerPrefs.GetInt(KEY_SOUNDCONFIG) == 1;
    }

    public static void SetSoundToogle()
    {
        PlayerPrefs.SetInt(KEY_SOUNDCONFIG, GetSoundIsEnabled() ? 0 : 1);
        PlayerPrefs.Save();
    }

    public static string GetInvitedFriendsIds()
    {
        return !PlayerPrefs.HasKey(KEY_SOCIALINVITEDFRIENDSID) ? string.Empty : PlayerPrefs.GetString(KEY_SOCIALINVITEDFRIENDSID);
    }

    public static void SetInvitedFriendsIds(string ids_)
    {
        PlayerPrefs.SetString(KEY_SOCIALINVITEDFRIENDSID, ids_);
        PlayerPrefs.Save(); 
    }

    /// <summary>
    /// This splits on "|" and drops empty pieces, so the leading separator written by SetServerIPS
    /// yields no entry. A missing key gives an empty list.
    /// </summary>
    public static List<string> GetServerIPs()
    {
        List < string > ips = new List<string>();
        if(PlayerPrefs.HasKey(KEY_SERVERIPS))
        {
            string serverips = PlayerPrefs.GetString(KEY_SERVERIPS);
            string[] all = serverips.Split(new string[] { "|" }, StringSplitOptions.None);
            foreach(string s in all)
            {
                if(s.Length > 0)
                    ips.Add(s);
            }
        }
        return ips;
    }

    /// <summary>
    /// The built string starts with the separator, e.g. ["a","b"] becomes "|a|b". Empty entries are
    /// skipped, and an empty list stores "".
    /// </summary>
    public static void SetServerIPS(List<string> ips_)
    {
        string ipsS = string.Empty;
        foreach(string ip in ips_)
        {
            if(ip.Length > 0)
                ipsS = string.Format("{0}|{1}", ipsS, ip);
        }
        PlayerPrefs.SetString(KEY_SERVERIPS, ipsS);
        PlayerPrefs.Save();
    }

    public static string GetiCloudId()
    {
        return PlayerPrefs.HasKey(KEY_ICLOUDID) ? PlayerPrefs.GetString(KEY_ICLOUDID) : string.Empty;
    }

    public static void SetiCloudId(string s_)
    {
        PlayerPrefs.SetString(KEY_ICLOUDID, s_);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The stamp is whole seconds written through string.Format and parsed with the current
    /// culture. It is 0 when never set.
    /// </summary>
    public static double GetDiscountShownTimeRound()
    {
        return PlayerPrefs.HasKey(KEY_DISCOUNDWIN_LASTSHOWN_ROUND) ? double.Parse(PlayerPrefs.GetString(KEY_DISCOUNDWIN_LASTSHOWN_ROUND)) : 0f;
    }

    public static void SetDiscountShownTimeRound()
    {
        PlayerPrefs.SetString(KEY_DISCOUNDWIN_LASTSHOWN_ROUND, string.Format("{0}", GetCurrentTime() ));
        PlayerPrefs.Save();
    }

    public static double GetDiscountShownTimeShop()
    {
        return PlayerPrefs.HasKey(KEY_DISCOUNDWIN_LASTSHOWN_SHOP) ? double.Parse(PlayerPrefs.GetString(KEY_DISCOUNDWIN_LASTSHOWN_SHOP)) : 0f;
    }

    public static void SetDiscountShownTimeShop()
    {
        PlayerPrefs.SetString(KEY_DISCOUNDWIN_LASTSHOWN_SHOP, string.Format("{0}", GetCurrentTime()));
        PlayerPrefs.Save();
    }

    public static double GetSocialWindowResetTime() // понадобится для того, чтобы отследить время, спустя которое эти данные небходимо будет обнулить
    {
        // A missing stamp reads as 0, so the first CheckNeedResetSocialWindowData call always
        // resets and stamps.
        return PlayerPrefs.HasKey(KEY_SOCIAL_RESETTIME) ? double.Parse(PlayerPrefs.GetString(KEY_SOCIAL_RESETTIME)) : 0f;
    }
    public static void SetSocialWindowResetTime() // ВC проперти SocialWindowResetTime спустя 24ч после времени, которое хранится здесь, достанут значение из файла и обнупят его
    {
        PlayerPrefs.SetString(KEY_SOCIAL_RESETTIME, string.Format("{0}", GetCurrentTime()));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each read runs the daily reset first, so a count read once 24 hours have passed since the
    /// stamp is 0.
    /// </summary>
    public static int GetSocialInviteCoinsShowdTime()
    {
        CheckNeedResetSocialWindowData();
        return PlayerPrefs.HasKey(KEY_SOCIAL_INVITE_COINS) ? PlayerPrefs.GetInt(KEY_SOCIAL_INVITE_COINS) : 0;
    }

    public static int GetSocialInviteMassShowdTime()
    {
        CheckNeedResetSocialWindowData();
        return PlayerPrefs.HasKey(KEY_SOCIAL_INVITE_MASS) ? PlayerPrefs.GetInt(KEY_SOCIAL_INVITE_MASS) : 0;
    }

    public static int GetSocialDoubleCoinsShowdTime()
    {
        CheckNeedResetSocialWindowData();
        return PlayerPrefs.HasKey(KEY_SOCIAL_DOUBLE_COINS) ? PlayerPrefs.GetInt(KEY_SOCIAL_DOUBLE_COINS) : 0;
    }

    public static void CheckNeedResetSocialWindowData()
    {
        // This measures elapsed seconds since the stamp. The window is fixed from the stamp, not
        // from the last increment: with stamp 1000 and now 87400, 86400 have passed, so all three
        // counters reset and the stamp becomes 87400.
        if ( GetCurrentTime() - GetSocialWindowResetTime() >= 24f * 60f * 60f ) // сутки
        {
            Debug.Log("=== CheckNeedResetSocialWindowData.RESET");
            PlayerPrefs.SetInt(KEY_SOCIAL_INVITE_COINS, 0);
            PlayerPrefs.SetInt(KEY_SOCIAL_INVITE_MASS, 0);
            PlayerPrefs.SetInt(KEY_SOCIAL_DOUBLE_COINS, 0);
            SetSocialWindowResetTime();
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// This reads through the getter, so a due reset happens before the +1. It does not call
    /// PlayerPrefs.Save; the count is flushed by a later Save or when Unity writes preferences on
    /// quit.
    /// </summary>
    public static void AddSocialInviteCoinsShowdTime()
    {
        PlayerPrefs.SetInt(KEY_SOCIAL_INVITE_COINS, GetSocialInviteCoinsShowdTime()+1);
    }

    public static void AddSocialInviteMassShowdTime()
    {
        PlayerPrefs.SetInt(KEY_SOCIAL_INVITE_MASS, GetSocialInviteMassShowdTime() + 1);
    }

    public static void AddSocialDoubleCoinsShowdTime()
    {
        PlayerPrefs.SetInt(KEY_SOCIAL_DOUBLE_COINS, GetSocialDoubleCoinsShowdTime() + 1);
    }

    public static double GetFreeCoinsAdsResetTime()
    {
        return PlayerPrefs.HasKey(KEY_FREECOINS_ADS_RESET) ? double.Parse(PlayerPrefs.GetString(KEY_FREECOINS_ADS_RESET)) : 0f;
    }
    public static void SetFreeCoinsAdsResetTime()
    {
        PlayerPrefs.SetString(KEY_FREECOINS_ADS_RESET, string.Format("{0}", GetCurrentTime()));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This is the same daily pattern for the ads counter alone: at 86400 or more seconds since its
    /// stamp, the counter is zeroed and the stamp moves to now.
    /// </summary>
    public static void CheckNeedResetFreeCoinsAds()
    {
        if (GetCurrentTime() - GetFreeCoinsAdsResetTime() >= 24f * 60f * 60f ) // сутки
        {
            Debug.Log("=== CheckNeedResetFreeCoinsAds.RESET");
            PlayerPrefs.SetInt(KEY_FREECOINS_ADS_COUNT, 0);
            SetFreeCoinsAdsResetTime();
            PlayerPrefs.Save();
        }
    }

    public static int GetFreeCoinsAdsShowdTime()
    {
        CheckNeedResetFreeCoinsAds();
        return PlayerPrefs.HasKey(KEY_FREECOINS_ADS_COUNT) ? PlayerPrefs.GetInt(KEY_FREECOINS_ADS_COUNT) : 0;
    }

    /// <summary>
    /// As with the social counters, the getter applies any pending reset before the +1, and no Save
    /// is called here.
    /// </summary>
    public static void AddFreeCoinsAdsShowdTime()
    {
        PlayerPrefs.SetInt(KEY_FREECOINS_ADS_COUNT, GetFreeCoinsAdsShowdTime() + 1);
    }

    /// <summary>
    /// This is a timestamp only, with no reset logic of its own; it is 0 when never set.
    /// </summary>
    public static double GetNoSocialWindowNormalShowdTime()
    {
        return PlayerPrefs.HasKey(KEY_NOSOCIALWIN_NORMINTENVAL) ? double.Parse(PlayerPrefs.GetString(KEY_NOSOCIALWIN_NORMINTENVAL)) : 0f;
    }

    public static void SetNoSocialWindowNormalShowdTime()
    {
        PlayerPrefs.SetString(KEY_NOSOCIALWIN_NORMINTENVAL, string.Format("{0}", GetCurrentTime()));
        PlayerPrefs.Save();
    }

    public static double GetFBInvitedFriendsResetTime()
    {
        return PlayerPrefs.HasKey(KEY_FB_INVITED_FRIENDS_RESET) ? double.Parse(PlayerPrefs.GetString(KEY_FB_INVITED_FRIENDS_RESET)) : 0f;
    }
    public static void SetFBInvitedFriendsResetTime()
    {
        PlayerPrefs.SetString(KEY_FB_INVITED_FRIENDS_RESET, string.Format("{0}", GetCurrentTime()));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The list is emptied once 24 hours have passed since its stamp; with no stamp stored, the
    /// first call clears it and stamps it.
    /// </summary>
    public static void CheckNeedResetFBInvitedFriends()
    {
        if (GetCurrentTime() - GetFBInvitedFriendsResetTime() >= 24f * 60f * 60f) // сутки
        {
            PlayerPrefs.SetString(KEY_FB_INVITED_FRIENDS_IDS, string.Empty);
            SetFBInvitedFriendsResetTime();
            PlayerPrefs.Save();
        }
    }

    public static string GetFBInvitedFriend()
    {
        CheckNeedResetFBInvitedFriends();
        return PlayerPrefs.HasKey(KEY_FB_INVITED_FRIENDS_IDS) ? PlayerPrefs.GetString(KEY_FB_INVITED_FRIENDS_IDS) : string.Empty;
    }

    /// <summary>
    /// This appends "|" and the id after the daily check, e.g. "" to "|42" to "|42|7". Duplicates
    /// are not filtered and Save is not called.
    /// </summary>
    public static void AddFBInvitedFriend(string id_)
    {
        PlayerPrefs.SetString(KEY_FB_INVITED_FRIENDS_IDS, string.Format("{0}|{1}", GetFBInvitedFriend(), id_) );
    }

    void InitJoystick()
    {
        // Like eject on double click, this defaults to true when nothing is stored.
        _useJoystick = true;
        if (PlayerPrefs.HasKey(KEY_USEJOYSTICK))
        {
            _useJoystick = PlayerPrefs.GetInt(KEY_USEJOYSTICK) == 0 ? false : true;
        }
    }

    public static bool UseJoystick
    {
        get { return _useJoystick; }
        set
        {
            if (_useJoystick != value)
            {
                PlayerPrefs.SetInt(KEY_USEJOYSTICK, value ? 1 : 0);
                PlayerPrefs.Save();
                _useJoystick = value;
            }
        }
    }

    /// <summary>
    /// Returns 0 when the count was never set.
    /// </summary>
    public static int GetNormalLenghtRoundGamesPlayed()
    {
        return PlayerPrefs.HasKey(KEY_GAMESPLAYED) ? PlayerPrefs.GetInt(KEY_GAMESPLAYED) : 0;
    }

    public static void SetNormalLenghtRoundGamesPlayed(int games)
    {
        PlayerPrefs.SetInt(KEY_GAMESPLAYED, games);
        PlayerPrefs.Save();
    }

    public static int GetTotalRoundGamesPlayed()
    {
        return PlayerPrefs.HasKey(KEY_TOTALGAMESPLAYED) ? PlayerPrefs.GetInt(KEY_TOTALGAMESPLAYED) : 0;
    }

    public static void SetTotalRoundGamesPlayed(int games)
    {
        PlayerPrefs.SetInt(KEY_TOTALGAMESPLAYED, games);
        PlayerPrefs.Save();
    }

    public static bool GetRoundGamesPlayedShowed(int round)
    {
        // For example, round 1 against ";1;10" tests ";1;10;" for ";1;" and is true, while round 0
        // is false. The appended ";" lets the last entry match.
        string s = PlayerPrefs.HasKey(KEY_GAMESPLAYEDSHOWED) ? PlayerPrefs.GetString(KEY_GAMESPLAYEDSHOWED) : string.Empty;
        // Stored as ";1;10": the number is matched between separators.
        return (s + ";").Contains(string.Format(";{0};",round));
    }

    public static void SetRoundGamesPlayedShowed(int round)
    {
        string s = PlayerPrefs.HasKey(KEY_GAMESPLAYEDSHOWED) ? PlayerPrefs.GetString(KEY_GAMESPLAYEDSHOWED) : string.Empty;
        // This appends ";" and the round without checking, e.g. "" to ";5" to ";5;10". Repeated
        // calls add duplicates, which the lookup tolerates.
        s = string.Format("{0};{1}",s, ( string.Format("{0}", round) ));
        PlayerPrefs.SetString(KEY_GAMESPLAYEDSHOWED, s);
        PlayerPrefs.Save();
    }

    public static string GetSocialPlayerName()
    {
        return PlayerPrefs.HasKey(KEY_SOCIALPLAYERNAME) ? PlayerPrefs.GetString(KEY_SOCIALPLAYERNAME) : string.Empty;
    }

    public static void SetSocialPlayerName(string n_)
    {
        PlayerPrefs.SetString(KEY_SOCIALPLAYERNAME, n_);
        PlayerPrefs.Save();
    }

    public static bool GetHasAnyItemPurchased()
    {
        // This is true only when the stored int is exactly 1.
        return PlayerPrefs.HasKey(KEY_HASANYITEMPURCHASED) && PlayerPrefs.GetInt(KEY_HASANYITEMPURCHASED) == 1;
    }

    public static void SetHasAnyItemPurchased()
    {
        PlayerPrefs.SetInt(KEY_HASANYITEMPURCHASED, 1);
        PlayerPrefs.Save();
    }

    public static void SetPushToken(string s)
    {
        PlayerPrefs.SetString(KEY_PUSHTOKEN, s);
        PlayerPrefs.Save();
    }

    public static string GetPushToken()
    {
        return PlayerPrefs.HasKey(KEY_PUSHTOKEN) ? PlayerPrefs.GetString(KEY_PUSHTOKEN) : string.Empty;
    }

    private static double GetVKRequestFriendsResetTime() // понадобится для того, чтобы отследить время, спустя которое эти данные небходимо будет обнулить
    {
        return PlayerPrefs.HasKey(KEY_VK_REQUEST_FRIENDS_RESET) ? double.Parse(PlayerPrefs.GetString(KEY_VK_REQUEST_FRIENDS_RESET)) : 0f;
    }
    private static void SetVKRequestFriendsResetTime()
    {
        PlayerPrefs.SetString(KEY_VK_REQUEST_FRIENDS_RESET, string.Format("{0}", GetCurrentTime()));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This is the private twin of the FB reset for the VK request list, reached only through
    /// GetVKRequestedFriend and AddVKRequestedFriend.
    /// </summary>
    private static void CheckNeedResetVKRequestedFriends()
    {
        if (GetCurrentTime() - GetVKRequestFriendsResetTime() >= 24f * 60f * 60f) // сутки
        {
            PlayerPrefs.SetString(KEY_VK_REQUEST_FRIENDS_IDS, string.Empty);
            SetVKRequestFriendsResetTime();
            PlayerPrefs.Save();
        }
    }

    public static string GetVKRequestedFriend()
    {
        CheckNeedResetVKRequestedFriends();
        return PlayerPrefs.HasKey(KEY_VK_REQUEST_FRIENDS_IDS) ? PlayerPrefs.GetString(KEY_VK_REQUEST_FRIENDS_IDS) : string.Empty;
    }

    /// <summary>
    /// This appends "|" and the id after the daily check, with no duplicate filtering and no Save.
    /// </summary>
    public static void AddVKRequestedFriend(string id_)
    {
        PlayerPrefs.SetString(KEY_VK_REQUEST_FRIENDS_IDS, string.Format("{0}|{1}", GetVKRequestedFriend(), id_));
    }

    public static void SetLocalPushTime()
    {
         // This stores a whole-second stamp with the default ToString; GetLocalPushTime parses it
         // with the current culture.
         PlayerPrefs.SetString(KEY_LOCALPUSH_TIME, GetCurrentTime().ToString());
        PlayerPrefs.Save();
    }

    public static double GetLocalPushTime()
    {
        return PlayerPrefs.HasKey(KEY_LOCALPUSH_TIME) ? double.Parse(PlayerPrefs.GetString(KEY_LOCALPUSH_TIME)) : 0f;
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll clears every key the app stored, not only those here. The static
    /// caches keep their values until Start's Init methods run again.
    /// </summary>
    void RemoveAll()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
}
