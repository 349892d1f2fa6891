/*
 * Holds VK share texts for several windows as static VKShareInfo entries, each filled by Setup
 * from a JSON object with message, attachment and friends fields. GetShareTexts returns the
 * message with its name and user-id placeholders filled in, plus the attachment, or two empty
 * strings when either is missing. HandleInviteVKUser sends a friend both a wall post and a message
 * through the native layer and records the invite. InviteUserForDoubleCoins posts to the wall and
 * reports the outcome through a callback once the social layer answers.
 */
using System;
using UnityEngine;

public class VKShareMng : Singleton<VKShareMng>
{
    public static bool VkSocialInfoParsed = false;

    public enum ShareType
    {
        wallpost = 0,
        message,
    }

    public static VKShareInfo vk_friendsInviteWnd_wall = new VKShareInfo();
    public static VKShareInfo vk_friendsInviteWnd_msg = new VKShareInfo();
    public static VKShareInfo vk_mass400Wnd_wall = new VKShareInfo();
    public static VKShareInfo vk_mass400Wnd_msg = new VKShareInfo();
    public static VKShareInfo vk_coins2xWnd_wall = new VKShareInfo();
    public static VKShareInfo vk_resultsWnd_wall = new VKShareInfo();

    public class VKShareInfo
    {
        int _friends;
        string _message = string.Empty;
        string _attach = string.Empty;

        public VKShareInfo()
        {

        }

        public int GetFriends()
        {
            return _friends;
        }

        public bool CanShare()
        {
            // Both texts must be present and non-empty, so a new instance cannot share until Setup
            // fills them.
            return (_message != null && _attach != null && _message.Length > 0 && _attach.Length > 0);
        }

        public string[] GetShareTexts(string userName = null)
        {
            // Slot 0 holds the message text and slot 1 the attachment.
            string[] res = new string[2] { string.Empty, string.Empty };

            if (CanShare() == false)
                return res;

            // With a user name, {name} gets that name and {vkid} the player's VK id; without one,
            // fixed tokens are put in instead.
            if (userName != null)
            {
                res[0] = _message.Replace("{name}", userName)
                    .Replace("{vkid}", PlayerProfile.GetVKUserId());
            }
            else
            {
                // placeholder for play shares
                res[0] = _message.Replace("{name}", "#fr")
                    .Replace("{vkid}", "#id");
            }

            res[1] = _attach;

            return res;
        }

        public void Setup(ShareType t_, JSONObject v_data)
        {
            _message = Utils.DecodeUTF(v_data.GetField("message").str);
            _attach = Utils.DecodeUTF(v_data.GetField("attachment").str);
            // The three fields must exist; friends is read as a JSON number and truncated to int.
            _friends = (int)v_data.GetField("friends").n;
        }
    }

    public static void HandleInviteVKUser(SocialManager.FriendInfo i_, InviteFriendsWindow.InviteType t_)
    {

        // Any invite type other than forCoins uses the mass-400 texts.
        VKShareInfo Wall_info = (t_ == InviteFriendsWindow.InviteType.forCoins) ? vk_friendsInviteWnd_wall : vk_mass400Wnd_wall;
        VKShareInfo Msg_info = (t_ == InviteFriendsWindow.InviteType.forCoins) ? vk_friendsInviteWnd_msg : vk_mass400Wnd_msg;

        var trWall = Wall_info.GetShareTexts(i_._userName);
        var trMsg = Msg_info.GetShareTexts(i_._userName);

        NativeManager.vkInviteFriends(i_._userID, trWall[0], trWall[1], trMsg[0], trMsg[1], Wall_info.GetFriends(), Msg_info.GetFriends());
        // Invited ids accumulate in one pipe-separated string, with the new id appended after the
        // stored ones.
        PlayerProfile.SetInvitedFriendsIds(string.Format("{0}|{1}", PlayerProfile.GetInvitedFriendsIds(), i_._userID));
    }

    static Action<bool> _inviteUserForDoubleCoinCallback = null;
    public static void InviteUserForDoubleCoins(Action<bool> _call)
    {
        // Only one pending callback is kept; a second call replaces the first.
        _inviteUserForDoubleCoinCallback = _call;
        // The listener is registered before the post is sent, so a reply to that post reaches it.
        SocialManager.AddSocialMsgListener(Instance.InviteUserForDoubleCoinsListener);

        var tr = vk_coins2xWnd_wall.GetShareTexts();
        // With no user name passed, the post uses the fixed placeholder tokens.
        NativeManager.VKPostWall(tr[0], tr[1], VKShareMng.vk_coins2xWnd_wall.GetFriends());
    }
    /// <summary>
    /// Unsubscribes only on postOk or error; any other message leaves the listener subscribed.
    /// </summary>
    public void InviteUserForDoubleCoinsListener(SocialManager.SocialMsgType msg)
    {
        Debug.Log("InviteUserForDoubleCoinsListener " + msg);
        if (_inviteUserForDoubleCoinCallback != null)
        {
            if (msg == SocialManager.SocialMsgType.postOk)
            {
                _inviteUserForDoubleCoinCallback(true);
                SocialManager.RemoveSocialMsgListener(InviteUserForDoubleCoinsListener);
            }
            else if (msg == SocialManager.SocialMsgType.error)
            {
                _inviteUserForDoubleCoinCallback(false);
                SocialManager.RemoveSocialMsgListener(InviteUserForDoubleCoinsListener);
            }
        }
    }
}
