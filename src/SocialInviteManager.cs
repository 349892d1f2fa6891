/*
 * Chooses which popup follows a finished round and sends coin rewards to the server. HandleEndGame
 * stores the round info, then checks in order: bot mode goes straight to the results, and an
 * eligible discount offer comes next. Otherwise a counter rotates among double coins, invite for
 * coins and mass invite, each gated by a per-profile show count against a static limit. A popup
 * that can't be shown falls back to the no-social window or the results window, and the results
 * window needs stored round info. Each reward handler fetches a salt first and sends the add-coins
 * request from its callback, tagged with a source string.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Add coins and win tasks
/// </summary>
public class SocialInviteManager : Singleton<SocialInviteManager>  {

    /// <summary>
    /// These limits are plain public static fields with initial values, so the show gates use
    /// whatever value has been assigned by the time a round ends.
    /// </summary>
    public static int VkLimit_LoginCoins = 100;

    public static int winTotalShowed = 0;

    public static int VkLimit_FriendsInviteCoins = 0;
    public static int VkLimit_FriendsInviteMass = 0;
    public static int VkLimit_FriendsDoubleCoins = 0;

    private static ServerSyncManager.GameFinishedInfo? _lastGameInfo = null;

    public static bool CanShowInviteCoins() {
        return PlayerProfile.GetSocialInviteCoinsShowdTime() < VkLimit_FriendsInviteCoins;
    }

    private static bool CanShowInviteMass() {
        return PlayerProfile.GetSocialInviteMassShowdTime() < VkLimit_FriendsInviteMass;
    }

    private static bool CanShowDoubleCoins() {
        return PlayerProfile.GetSocialDoubleCoinsShowdTime() < VkLimit_FriendsDoubleCoins;
    }

    public static void HandleEndGame(ServerSyncManager.GameFinishedInfo info_) {
        _lastGameInfo = info_;

        if (Singleton<BotMng>.Instance.Enabled) {
            Singleton<SocialInviteManager>.Instance.ShowResultWindow();
            return;
        }

        if (DiscountWindowController.CanShowAfterRound()) {
            UIManager.Instance.ShowWindow<DiscountWindow>();
            return;
        }

        // The pre-increment runs before the modulo: the first round gives 1 (coin invite), the
        // second 2 (mass invite), the third 0 (double coins), and then the cycle repeats. If the
        // chosen card's gate fails, control drops to the no-social or results branch rather than
        // trying another card.
        int card = (++winTotalShowed) % 3;
        if (card == 0 && CanShowDoubleCoins()) {
            Singleton<SocialInviteManager>.Instance.ShowDoubleCoinsWindow();
        }
        else if (card == 1 && CanShowInviteCoins()) {
            Singleton<SocialInviteManager>.Instance
                .ShowInviteFriendsWindow(EndGameInviteFriendsController.SenderType.endRoundCoins);
        }
        else if (card == 2 && CanShowInviteMass()) {
            Singleton<SocialInviteManager>.Instance
                .ShowInviteFriendsWindow(EndGameInviteFriendsController.SenderType.endRoundMass);
        }
        else if (!SocialManager.GetIsSocialAuthed()) {
            Singleton<SocialInviteManager>.Instance
                .ShowNoSocialWindow(EndGameInviteFriendsController.SenderType.endRoundSimple);
        }
        else {
            Singleton<SocialInviteManager>.Instance.ShowResultWindow();
        }
    }

    public void ShowResultWindow() {
        // Does nothing before the first HandleEndGame call, since the round info is only stored
        // there.
        if (_lastGameInfo != null) {
            UIManager.Instance.ShowWindow<GameResultWindow>();
        }
    }

    private void ShowDoubleCoinsWindow() {
        var localExp = Singleton<Hero>.Instance.LocalExperience;
        var gameExp = Singleton<Hero>.Instance.GameRoundExperience;

        if (localExp.IsValid && gameExp.IsValid) {

            var currentLevel = Singleton<Hero>.Instance.CurrentLevel;

            // Money stays 0 when the round's money value isn't valid, whereas invalid experience
            // skips this popup entirely.
            int money = 0;
            if (Singleton<Hero>.Instance.RoundMoney.IsValid) {
                money = Singleton<Hero>.Instance.RoundMoney.GetValue();
            }

            EndGameDoubleCoinsController.Config =
                new EndGameDoubleCoinsController.WindowConfig(
                    money,
                    gameExp.GetValue(),
                    currentLevel.Number,
                    currentLevel.Number + 1,
                    localExp.GetValue(),
                    currentLevel.MaxLocalExp);

            UIManager.Instance.ShowWindow<DoubleCoinsWindow>();
        }
        else {
            ShowResultWindow();
        }
    }

    private void ShowInviteFriendsWindow(EndGameInviteFriendsController.SenderType s_) {
        if (SocialManager.GetIsSocialAuthed()) {
            // Only the mass sender maps to the mass invite type; every other sender gets the coins
            // invite.
            UIManager.Instance.ShowWindow<InviteFriendsWindow>(new BaseWindowOpenArgsInteger((int)(s_ == EndGameInviteFriendsController.SenderType.endRoundMass ? InviteFriendsWindow.InviteType.forMass : InviteFriendsWindow.InviteType.forCoins)));
        }
        else {
            ShowNoSocialWindow(s_);
        }
    }

    private void ShowNoSocialWindow(EndGameInviteFriendsController.SenderType s_) {
        if (Singleton<AppConfigManager>.Instance.NoSocialWinCanShowTime()) {
            UIManager.Instance.ShowWindow<NoSocialWindow>();
        }
        else {
            ShowResultWindow();
        }
    }

    public static void InviteUser(
        SocialManager.FriendInfo i_,
        EndGameInviteFriendsController.InviteType t_) {

        if (SocialManager.IsVkontakte()) {
            // If the VK social info hasn't been parsed yet, login info is requested first and the
            // invite runs in its callback.
            if (!VKShareMng.VkSocialInfoParsed) {
                ServerAPIMng.Instance.loginRequest.RequestLoginInfo((v) => {
                    // The cast between the two invite enums goes by underlying value.
                    VKShareMng.HandleInviteVKUser(i_, (InviteFriendsWindow.InviteType)t_);
                });
            }
            else {
                VKShareMng.HandleInviteVKUser(i_, (InviteFriendsWindow.InviteType)t_);
            }
        }
    }

    public static void InviteUserForDoubleCoins(Action<bool> _call) {
        if (SocialManager.IsVkontakte()) {
            VKShareMng.InviteUserForDoubleCoins(_call);
        }
        if (SocialManager.IsFacebook()) {
            Singleton<FBShareMng>.Instance.FBShareForCoins(_call);
        }
    }
    public static void HandleCoinsForFriends(int friendsCouns_) {
        Debug.Log("HandleCoinsForFriends real: " + friendsCouns_);
        int coinsForFriend = EndGameInviteFriendsController.CoinsForFriend;
        // Example: 3 friends with CoinsForFriend at 50 send 150 coins. The per-friend value is
        // read before the salt request, so the value at call time is used.
        ServerAPIMng.Instance.getSaltRequest.GetSalt((salt) => {
            ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins(
                friendsCouns_ * coinsForFriend, "invite", salt.salt, (v) => { });
        });
    }

    public static void HandleDoubleCoins(int coinsToAdd_) {
        ServerAPIMng.Instance.getSaltRequest.GetSalt((salt) => {
            ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins(
                coinsToAdd_, "double_coins", salt.salt, (v) => { });
        });
    }

    public static void HandleAdsCoins(int p_) {
        ServerAPIMng.Instance.getSaltRequest.GetSalt((salt) => {
            ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins(
                p_, "adv", salt.salt, (v) => { });
        });
    }

}
