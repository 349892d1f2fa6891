/*
 * VK-backed social layer with mostly static state. A static list of invitable friends is filled
 * from VK friend-list JSON and refreshed on a timer in Update. GetFriendsToInvite draws a random
 * page of friends not yet invited. Score shares for WhatsApp, Twitter and VK fill #score and
 * #place into translated or overridden templates; WhatsApp and Twitter also fill {id}. Auth and
 * message events are relayed to static listener lists, and pending VK request counts are gathered
 * through two chained native calls. The Facebook methods have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialManager : Singleton<SocialManager>
{
    public struct FriendInfo
    {
        public string _userName;
        public string _userID;
        public string _userAvatar;

        public FriendInfo(string id_, string name_, string avatar_)
        {
            _userID = id_;
            _userName = name_;
            _userAvatar = avatar_;
        }
    }
    public enum SocialMsgType
    {
        error,
        authOk,
        postOk
    }

    public bool VKTriggerGroupJoined = true;
    public bool SocialLoginBonusGetted = true;

    /// <summary>
    /// Page size used by GetFriendsToInvite when all_ is false.
    /// </summary>
    private const int maxFriendsOnPage = 5;
    /// <summary>
    /// 5 * 60 * 2 = 600 seconds between periodic friend-list refreshes.
    /// </summary>
    private const double _friendsUpdateInterval = 5 * 60 * 2;
    private bool _publishOnLogin;
    private static int _lastScore = 0;
    private static int _lastPlace = 0;

    /// <summary>
    /// Shared by all instances. OnVKFriendsListGetted clears and refills it; ParseFakeFrineds
    /// appends to it.
    /// </summary>
    public static List<FriendInfo> _invitableFriends = new List<FriendInfo>();
    /// <summary>
    /// Starts full, so the first timed refresh comes 600 seconds in. Start handles the initial load
    /// when VK is already authed.
    /// </summary>
    private static double _friendsUpdateTimer = _friendsUpdateInterval;

    private static List<Action<bool>>  _socilLoginCallback = new List<Action<bool>>();
    private static List<Action<SocialMsgType>> _socialMsgsCallback = new List<Action<SocialMsgType>>();

    public static int FriendsRequestCountInvites = 0;
    public static int FriendsRequestCountRequest = 0;

    public string SharedTwitterMsg = string.Empty;
    public string SharedWhatsappMsg = string.Empty;

    void Start()
    {
        if (NativeManager.Instance.VKIsAuthed())
        {
            NativeManager.vkGetFriendsList();
        }
    }

    void Update()
    {
        HandleInviteFriendsUpdate();
    }

    string _whatsAppShareDesc = string.Empty;
    string _twitterShareDesc = string.Empty;
    /// <summary>
    /// Each field starts with Translate's return value. The delegate overwrites the field when the
    /// translation calls back, so later text replaces the first.
    /// </summary>
    static string _whatsAppShareDescMask = LangStorage.Translate("[socialShare_whatsapp_text]", delegate(string v) { _whatsAppShareDescMask = v;});
    static string _twitterShareDescMask = LangStorage.Translate("[socialShare_tw_text]", delegate(string v) { _twitterShareDescMask = v; });
    
    static string _twitterShareLink = LangStorage.Translate("[socialShare_tw_link]", delegate(string v) { _twitterShareLink = v; });
    static string _twitterShareTags = LangStorage.Translate("[socialShare_tw_tag]", delegate(string v) { _twitterShareTags = v; });
    static string _twitterShareVia = LangStorage.Translate("[socialShare_tw_via]", delegate(string v) { _twitterShareVia = v; });

    public void WhataAppPublishScore(int score, int place)
    {
        // A non-empty SharedWhatsappMsg overrides the mask. For example, "#score at #place" with
        // 1200 and 3 becomes "1200 at 3".
        string shared = SharedWhatsappMsg.Length > 0 ? SharedWhatsappMsg : _whatsAppShareDescMask;
        _whatsAppShareDesc = shared.Replace("#score", score.ToString());
        _whatsAppShareDesc = _whatsAppShareDesc.Replace("#place", place.ToString());
        _whatsAppShareDesc = _whatsAppShareDesc.Replace("{id}", AppConfigManager.Instance.serverUserId);

        NativeManager.WhatsAppShare(_whatsAppShareDesc);
    }

    public void VkontaktePublishScore(int score, int place)
    {
        // arr[0] is the template and arr[1] is passed as the second argument. Only #score and
        // #place are replaced here, not {id}.
        string[] arr = VKShareMng.vk_resultsWnd_wall.GetShareTexts();
        string msg = arr[0].Replace("#score", score.ToString()).Replace("#place", place.ToString());
        NativeManager.VKPostWall(msg, arr[1], VKShareMng.vk_resultsWnd_wall.GetFriends());
    }

    public void TwitterPublishScore(int score, int place)
    {
        string shared = SharedTwitterMsg.Length > 0 ? SharedTwitterMsg : _twitterShareDescMask;
        _twitterShareDesc = shared.Replace("#score", score.ToString());
        _twitterShareDesc = _twitterShareDesc.Replace("#place", place.ToString());
        _twitterShareDesc = _twitterShareDesc.Replace("{id}", AppConfigManager.Instance.serverUserId);
        // Text, link, tags and via are each URL-escaped and appended as query parameters to the
        // configured intent base, then opened.
        Application.OpenURL(AppConfigManager.Instance._twitterShareIntent + "?text=" + WWW.EscapeURL(_twitterShareDesc) + "&url=" + WWW.EscapeURL(_twitterShareLink) + "&hashtags=" + WWW.EscapeURL(_twitterShareTags) + "&via=" + WWW.EscapeURL(_twitterShareVia));
    }

    private void OnFBInitComplete()
    {

    }

    private void FBPublisFeed()
    {

    }

    public void FBPublishScore(int score, int place)
    {

    }

    public void OnVkLoggined()
    {
        NativeManager.vkGetFriendsList();
    }

    public static void OnVKFriendsListGetted(string json_)
    {
        // Cleared first, so a parse exception leaves the list empty or partly filled. The
        // exception is logged, not rethrown.
        _invitableFriends.Clear();
        
        try
        {
            JSONObject json = new JSONObject(json_);
            var items = json.GetField("items");
            foreach (var node in items.list)
            {
                // The 64-bit id is cast to int before formatting.
                string id = string.Format("{0}", (int)node.GetField("id").i64);
                string name = string.Format("{0} {1}", node.GetField("first_name").str, node.GetField("last_name").str);
                string avatar = Utils.DecodeUTF(node.GetField("photo_100").str);

                _invitableFriends.Add(new FriendInfo(id, name, avatar));
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Counts friends whose id is not in the stored '|'-joined invited list. If fewer than 5, the
    /// stored list is reset and every friend counts again. For example, with 12 friends and 9
    /// invited, 3 is below 5, so the list resets and the page is 5. The page is 5 unless all_ is
    /// set or there are fewer. An empty friend list gives an empty array.
    /// </summary>
    public static FriendInfo[] GetFriendsToInvite(bool all_ = false)
    {
        int count = 0;

        string invitedFrinedsIds = PlayerProfile.GetInvitedFriendsIds(); 
        for (int i = 0; i < _invitableFriends.Count; ++i)
        {
            // The stored ids are joined by '|', so each is matched whole.
            if(!invitedFrinedsIds.Split('|').Contains(_invitableFriends[i]._userID))
            {
                count++;
            }
        }

        if(count < maxFriendsOnPage)
        {
            PlayerProfile.SetInvitedFriendsIds(string.Empty);
            invitedFrinedsIds = PlayerProfile.GetInvitedFriendsIds();
            count = _invitableFriends.Count;
        }

        int countCurPage = count > maxFriendsOnPage && !all_ ? maxFriendsOnPage : count;

        System.Random rndSort = new System.Random();
        // Sorting on a random key per item shuffles the order, so each call picks different
        // friends.
        List<FriendInfo> rndList = _invitableFriends.OrderBy(item => rndSort.Next()).ToList();

        FriendInfo[] result = new FriendInfo[countCurPage];

        int realNum = 0;
        for (int i = 0; i < rndList.Count; ++i )
        {
            // After a reset the stored string is read back empty, so every friend passes this
            // check.
            if (!invitedFrinedsIds.Split('|').Contains(rndList[i]._userID))
            {
                result[realNum] = rndList[i];                
                realNum++;
                if(realNum >= countCurPage)
                {
                    break;
                }
            }
        }

        return result;
    }

    private void HandleInviteFriendsUpdate()
    {
        // Time.deltaTime is subtracted each frame. Once the timer drops below zero it is refilled
        // and a new VK friend list is requested.
        _friendsUpdateTimer -= Time.deltaTime;
        if (_friendsUpdateTimer < 0)
        {
            _friendsUpdateTimer = _friendsUpdateInterval;
            NativeManager.vkGetFriendsList();
        }
    }

    /// <summary>
    /// A successful auth first requests the social bonus. Then each non-null listener gets the
    /// result, in the order added.
    /// </summary>
    public static void OnSocialAuth(bool v_)
    {
        Debug.Log("### SocialManager.OnSocialAuth");
        if(v_)
        {
            ServerAPIMng.Instance.socialBonusRequest.RequestSocialBonus();
        }
        for(int i =0;i<_socilLoginCallback.Count;++i)
        {
            if (_socilLoginCallback[i] != null)
            {
                _socilLoginCallback[i].Invoke(v_);
            }
        }
    }
    public static void AddSocialAuthListener(Action<bool> c_)
    {
        _socilLoginCallback.Add(c_);
    }
    public static void RemoveSocialAuthListener(Action<bool> c_)
    {
        _socilLoginCallback.Remove(c_);
    }
    /// <summary>
    /// Each non-null message listener is called with the message type, in the order added.
    /// </summary>
    public static void OnSocialMsg(SocialMsgType v_)
    {
        for (int i = 0; i < _socialMsgsCallback.Count; ++i)
        {
            if (_socialMsgsCallback[i] != null)
            {
                _socialMsgsCallback[i].Invoke(v_);
            }
        }
    }
    public static void AddSocialMsgListener(Action<SocialMsgType> c_)
    {
        _socialMsgsCallback.Add(c_);
    }
    public static void RemoveSocialMsgListener(Action<SocialMsgType> c_)
    {
        _socialMsgsCallback.Remove(c_);
    }
    // The social layer talks to VKontakte only (every call goes through NativeManager's VK methods).
    public static bool IsVkontakte()
    {
        return true;
    }
    public static bool IsFacebook()
    {
        return false;
    }
    /// <summary>
    /// Auth state is read from NativeManager's VK status.
    /// </summary>
    public static bool GetIsSocialAuthed()
    {
        return NativeManager.Instance.VKIsAuthed();
    }
    public static void RequestFriendList()
    {
        NativeManager.vkGetFriendsList();
    }
    /// <summary>
    /// Appends seven entries with ids and names "0" to "6" sharing one avatar, without clearing the
    /// list first.
    /// </summary>
    public static void ParseFakeFrineds()
    {
        int collechion_num = 7;
        for (int i = 0; i < collechion_num; ++i)
        {
            string id = i.ToString();
            string n = i.ToString();
            string a = Utils.DecodeUTF("https:\\/\\/avatars.example\\/placeholder\\/avatar.jpg");
            _invitableFriends.Add(new FriendInfo(id, n, a));
        }
    }
    public static void ProcessSocialLogin()
    {
        NativeManager.VKLogin();
    }
    /// <summary>
    /// When authed, the invite count is fetched first, then the request count inside its callback,
    /// and onUpdated runs after both. When not authed, onUpdated runs at once.
    /// </summary>
    public static void UpdateFriendsRequestCounters(Action onUpdated)
    {
        if (GetIsSocialAuthed())
        {
            HandleUpdateFriendsRequestCounters(SocialRequestWindow.RequestType.invite, (int i) => {
                FriendsRequestCountInvites = i;
                HandleUpdateFriendsRequestCounters(SocialRequestWindow.RequestType.request, (int i2) => {
                    FriendsRequestCountRequest = i2;
                    onUpdated();
                });
            });
            // Logged right after the first request is started, so unless callbacks complete
            // synchronously it shows the previous counters.
            Debug.Log(string.Format("### UpdateFriendsRequestCounters : invites {0}  requests{1}", FriendsRequestCountInvites, FriendsRequestCountRequest));
        }
        else
        {
            onUpdated();
        }
    }
    private static void HandleUpdateFriendsRequestCounters(SocialRequestWindow.RequestType type_, Action<int> callback)
    {
        // Invite maps to "invite"; every other type maps to "request".
        NativeManager.vkGetRequestFriends(type_ == SocialRequestWindow.RequestType.invite ? "invite" : "request", (b, s) =>
        {
            Debug.Log("### HandleUpdateFriendsRequestCounters " + type_ + " " + s);
            int count = 0;

            // Counts returned item ids missing from the stored '|'-joined requested-friend string.
            // JSON without "items" gives 0.
            string invitedFrinedsIds = PlayerProfile.GetVKRequestedFriend();

            JSONObject json = new JSONObject(s);
            if(json.HasField("items"))
            {
                var items = json.GetField("items");
                foreach (var node in items.list)
                {
                    string id = node.GetField("id").i64.ToString();
                    if (!invitedFrinedsIds.Split('|').Contains(id))
                    {
                        count++;
                    }
                }
            }

            callback(count);
        });
    }
}
