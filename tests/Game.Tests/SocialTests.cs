using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>VK sign-in and bonus, profile, invites, requests, gifts, the "connect VK" prompt, achievements.</summary>
public class SocialTests
{
	// as in a fresh process: the friend counters the free coins window refreshes are static
	public SocialTests() => SocialManager.FriendsRequestCountInvites = SocialManager.FriendsRequestCountRequest = 0;

	static AppRemoteConfig Remote => Singleton<AppConfigManager>.Instance.remoteConfig;

	/// <summary>Starts, signs in with VK from the splash and runs until the lobby (the daily award closed).</summary>
	static GameHarness StartVk()
	{
		var game = GameHarness.Start();
		game.Click("loginButton");
		ToLobby(game);
		Assert.True(game.RunUntil(() => game.Me.GotVkBonus));
		// the sign-in's syncs land (a request object keeps one callback: a later sync would take it over)
		game.Frames(60);
		return game;
	}

	/// <summary>Closes the daily award when the login offers it and runs until the lobby.</summary>
	static void ToLobby(GameHarness game)
	{
		if (Remote.onlineStep > 0)
		{
			Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is DailyAwardWindow), Player.UiView.Describe());
			game.Click("_btnClose");
		}
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is StartGameWindow), Player.UiView.Describe());
	}

	static bool Shows<T>(GameHarness game, string text) where T : MonoBehaviour => game.Opened<T>() != null && game.Labels<T>().Contains(text);

	/// <summary>The round's end as LifeCycleManager hands it on: sync, then the promo/social windows.</summary>
	static void EndRound() => Singleton<RoundEndWindowManager>.Instance.OnRoundEnd();

	[Fact]
	public void VkSignInFromTheSplashPaysTheBonusOnce()
	{
		using var game = GameHarness.Start();
		int coins = game.Me.Coins;
		game.Click("loginButton");
		ToLobby(game);
		Assert.True(game.RunUntil(() => game.Me.GotVkBonus && Singleton<SocialManager>.Instance.SocialLoginBonusGetted));
		Assert.Equal(AndroidDevice.VkUserId.ToString(), game.Me.VkId);
		Assert.Equal("Test User", PlayerProfile.GetSocialPlayerName());
		// the sign-in asks for the bonus twice (user id, then auth-ok): paid once
		game.Frames(60);
		Assert.Equal(coins + Remote.coins_connect_vk, game.Me.Coins);
		Assert.Contains("coinsLabel='" + game.Me.Coins + "'", game.Labels<StartGameWindow>());
		// the next start on this device is signed in: straight to the lobby
		Engine.Reset();
		AndroidDevice.Reset();
		Player.SceneBuilder.Build(new Player.PlayerSettings { LobbyUrl = game.Server.BaseUrl });
		Assert.True(game.RunUntil(() => game.Opened<StartGameWindow>() != null || game.Opened<DailyAwardWindow>() != null), Player.UiView.Describe());
	}

	[Fact]
	public void ProfileShowsTheVkUserAndJoiningTheGroupPaysOnce()
	{
		using var game = StartVk();
		game.Click("_socialButton");
		var profile = (ProfileWindow)game.UI.curOpenedWindow;
		Assert.Contains("_nickname='Test User'", game.Labels<ProfileWindow>());
		// the avatar comes from the VK API's getProfiles, answered locally
		Assert.True(game.RunUntil(() => Texture(profile, "_avatar") != null));
		int coins = game.Me.Coins;
		game.Click("_btnJoin");
		Assert.True(game.RunUntil(() => game.Me.GotVkJoinGroup && game.Opened<LoadingWindow>() == null));
		Assert.Equal(coins + Remote.coins_join_group_vk, game.Me.Coins);
		Assert.Equal(2, AndroidDevice.VkGroups.Count);   // the scene's two groups
		game.Click("_btnClose");
		game.Click("_socialButton");
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is ProfileWindow));
		game.Frames(5);
		Assert.False(((UIButton)Field(profile, "_btnJoin")).isEnabled);
	}

	[Fact]
	public void RoundEndInvitesVkFriendsForCoins()
	{
		using var game = StartVk();
		EndRound();
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is InviteFriendsWindow w && ((UIButton)Field(w, "_nextButton")).gameObject.activeSelf), Player.UiView.Describe());
		Assert.Matches("_name='\\w+ Tester'", game.Labels<InviteFriendsWindow>());
		int coins = game.Me.Coins;
		game.Click("_nextButton");
		Assert.True(game.RunUntil(() => !(game.UI.curOpenedWindow is InviteFriendsWindow)), Player.UiView.Describe());
		// a page of five of the account's friends, each invited once
		Assert.Equal(coins + 5 * Remote.coins_for_invite, game.Me.Coins);
		var invited = AndroidDevice.Calls.Where(c => c.Method == "Recieve_VKInviteFriends").Select(c => (string)c.Args[0]).ToList();
		Assert.Equal(5, invited.Distinct().Count());
		Assert.Subset(AndroidDevice.VkFriends.Select(f => f.Id.ToString()).ToHashSet(), invited.ToHashSet());
	}

	[Fact]
	public void RoundEndVkInvitesAndRequestsSendAndTakeTheirRewards()
	{
		using var game = StartVk();
		// the free coins window counts the friends to invite and to ask, which the round end offers
		game.Click("_freeCoinsWindow");
		Assert.True(game.RunUntil(() => SocialManager.FriendsRequestCountRequest == AndroidDevice.VkFriends.Length));
		game.Click("_btnClose");
		var config = game.Server.State.Config;
		int need = config.Int("social.requestsForReward"), invite = config.Int("social.inviteReward.resources.coins");
		var (coins, diamonds, shields) = (game.Me.Coins, game.Me.Diamonds, game.Me.Items[27]);

		// first round end: invites, each friend with its reward
		EndRound();
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is SocialRequestWindow && game.Labels<SocialRequestWindow>().Contains("_textGiftCount='#" + invite + "'")), Player.UiView.Describe());
		game.Click("_buttonNext");
		Assert.True(game.RunUntil(() => game.Me.InvitedVkIds.Count == 1 && game.UI.curOpenedWindow is DoubleCoinsWindow), Player.UiView.Describe());
		Assert.Equal(coins + invite, game.Me.Coins);
		Assert.Equal(invite, Singleton<PlayerModelManager>.Instance.friendRequestPrizeModel.reward.resources.coins);
		game.Click("_btnClose");
		if (game.RunUntil(() => game.UI.curOpenedWindow is RateWindow, 30)) game.Click("_btnClose");
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is StartGameWindow), Player.UiView.Describe());

		// next round end: requests to the friends not invited, each a step towards their reward
		EndRound();
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is SocialRequestWindow && game.Labels<SocialRequestWindow>().Contains($"_textProgress='0/{need}'") && game.Labels<SocialRequestWindow>().Contains("_textName='Bob'")), Player.UiView.Describe());
		for (int i = 1; i <= need; i++)
		{
			game.Click("_buttonNext");
			Assert.True(game.RunUntil(() => game.Labels<SocialRequestWindow>().Contains($"_textProgress='{i}/{need}'") && game.Opened<LoadingWindow>() == null), Player.UiView.Describe());
		}
		Assert.Equal(need, game.Me.Requests);
		Assert.Contains("100003", PlayerProfile.GetVKRequestedFriend());
		game.Click("_buttonTakePrize");
		// the prize window shows the reward (the round's results window follows at once)
		Assert.True(game.RunUntil(() => game.Me.Requests == 0 && game.UI.curOpenedWindow is DoubleCoinsWindow), Player.UiView.Describe());
		Assert.Equal((coins + invite + config.Int("social.requestReward.resources.coins"), diamonds + config.Int("social.requestReward.resources.diamonds"),
			shields + config.Int("social.requestReward.boosters.27")), (game.Me.Coins, game.Me.Diamonds, game.Me.Items[27]));
		Assert.Equal(config.Int("social.requestReward.boosters.27"), Singleton<PlayerModelManager>.Instance.friendRequestPrizeModel.reward.boosters["27"]);
	}

	[Fact]
	public void FriendsGiftShowsInTheLobbyAndIsSentBack()
	{
		using var game = StartVk();
		var friend = FriendAsksMe(game);
		int coins = game.Me.Coins;
		game.Click("_socialButton");
		game.Click("_btnClose");
		Assert.True(game.RunUntil(() => game.Opened<FriendSendGiftWindow>() != null && game.Labels<FriendSendGiftWindow>().Contains("Alice")), Player.UiView.Describe());
		Assert.Equal(coins + game.Server.State.Config.Int("social.giftReward.resources.coins"), game.Me.Coins);
		game.Click("_btnSend");
		Assert.True(game.RunUntil(() => friend.Gifts.Count == 1 && game.Opened<FriendSendGiftWindow>() == null));
		Assert.Equal("100001", friend.Gifts[0].FromVkId);
	}

	[Fact]
	public void ConnectVkPromptFromTheRoundEndAndTheLobby()
	{
		using var game = GameHarness.Start();
		game.Click("skipButton");
		ToLobby(game);
		// not signed in: the round end's invite offer asks to connect first
		EndRound();
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is NoSocialWindow), Player.UiView.Describe());
		Assert.Contains("_lblCoinPrize='+" + Remote.coins_connect_vk + "'", game.Labels<NoSocialWindow>());
		game.Click("_btnClose");
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is DoubleCoinsWindow), Player.UiView.Describe());
		game.Click("_btnClose");
		if (game.RunUntil(() => game.UI.curOpenedWindow is RateWindow, 30)) game.Click("_btnClose");
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is StartGameWindow), Player.UiView.Describe());
		Assert.False(game.Me.GotVkBonus);

		// the lobby's social button: the same prompt, connecting signs in and pays the bonus
		int coins = game.Me.Coins;
		game.Click("_socialButton");
		Assert.True(game.UI.curOpenedWindow is NoSocialWindow);
		game.Click("_btnConnect");
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is StartGameWindow && game.Me.GotVkBonus), Player.UiView.Describe());
		Assert.Equal(coins + Remote.coins_connect_vk, game.Me.Coins);
	}

	[Fact]
	public void AchievementsReportTheRoundsLifetime()
	{
		using var game = StartVk();
		lock (Social.Reported) Social.Reported.Clear();
		game.Click("playButton");
		// frames at about real time, so the room's connect timeout (game time) is not outrun
		Assert.True(Player.SceneBuilder.RunUntil(() =>
		{
			if (game.UI.curOpenedWindow is TutorialWindow) game.Click("closeButton");
			else if (game.Opened<NotificationWindow>() != null) game.Click("_btnClose");
			return Singleton<LifeCycleManager>.Instance.State == LifeCycleManager.GameState.gameRound;
		}, 300, 1f / 30, 30), Player.UiView.Describe());
		// a round of a minute (frames of Time.maximumDeltaTime), stopped from its controls
		Player.SceneBuilder.RunUntil(() => false, 185, Time.maximumDeltaTime);
		game.Click("stopButton");
		game.Click("_btnYes");
		Assert.True(game.RunUntil(() => Social.Reported.Count > 0), Player.UiView.Describe());
		Assert.Equal(new[] { "ACHIEVEMENT_ID_LIFETIME_1M" }, Social.Reported.Select(r => r.Key));
		Assert.Equal(100, Social.Reported[0].Value);
	}

	// ---- the rules and error paths these features rest on ----

	[Fact]
	public void FailedVkSignInGoesOnToTheLobbyUnpaid()
	{
		using var game = GameHarness.Start();
		AndroidDevice.Online = false;
		game.Click("loginButton");
		Assert.True(game.RunUntil(() => Shows<InGameNotificationWindow>(game, "VK error")));
		Assert.True(game.RunUntil(() => game.UI.curOpenedScreen is BackGroundScreen));
		Assert.Null(game.Opened<LoadingWindow>());
		Assert.False(game.Me.GotVkBonus);
		Assert.Equal("", PlayerProfile.GetVKUserId());
	}

	[Fact]
	public void GiftForASignedOutPlayerSignsInBeforeSendingBack()
	{
		using var game = StartVk();
		var friend = FriendAsksMe(game);
		game.Click("_socialButton");
		game.Click("_btnExit");
		Assert.True(game.RunUntil(() => game.Opened<FriendSendGiftWindow>() != null), Player.UiView.Describe());
		var gift = game.Opened<FriendSendGiftWindow>();
		Assert.False(((UIButton)Field(gift, "_btnSend")).gameObject.activeSelf);
		game.Click("_btnSocial");
		Assert.True(game.RunUntil(() => friend.Gifts.Count == 1 && game.Opened<FriendSendGiftWindow>() == null && game.Opened<LoadingWindow>() == null), Player.UiView.Describe());
		Assert.True(AndroidDevice.VkSignedIn);
	}

	[Fact]
	public void FriendListFailureClosesTheRequestWindowWithANotice()
	{
		using var game = StartVk();
		game.Click("_freeCoinsWindow");
		Assert.True(game.RunUntil(() => SocialManager.FriendsRequestCountRequest == AndroidDevice.VkFriends.Length && ((UIButton)Field(game.UI.curOpenedWindow, "_buttonGifts")).isEnabled));
		AndroidDevice.Online = false;
		game.Click("_buttonGifts");
		Assert.True(game.RunUntil(() => Shows<InGameNotificationWindow>(game, "No internet")), Player.UiView.Describe());
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is StartGameWindow), Player.UiView.Describe());
	}

	[Fact]
	public void FriendsToInviteSkipTheInvitedAndStartOverWhenTooFewAreLeft()
	{
		using var game = GameHarness.Start();
		SocialManager.OnVKFriendsListGetted("{\"items\":[" + string.Join(",", Enumerable.Range(1, 7).Select(i =>
			"{\"id\":" + i + ",\"first_name\":\"F" + i + "\",\"last_name\":\"L\",\"photo_100\":\"\"}")) + "]}");
		PlayerProfile.SetInvitedFriendsIds("|1");
		var page = SocialManager.GetFriendsToInvite();
		Assert.Equal(5, page.Select(f => f._userID).Distinct().Count());
		Assert.DoesNotContain(page, f => f._userID == "1");
		Assert.Equal(6, SocialManager.GetFriendsToInvite(true).Length);
		// four left to invite: the invited record starts over and any five are offered
		PlayerProfile.SetInvitedFriendsIds("|1|2|3");
		Assert.Equal(5, SocialManager.GetFriendsToInvite().Length);
		Assert.Equal("", PlayerProfile.GetInvitedFriendsIds());
		SocialManager.OnVKFriendsListGetted("not json");
		Assert.Empty(SocialManager._invitableFriends);
	}

	/// <summary>A friend (VK 100002) playing on another device sends me (VK 100001) a request, which brings me a gift.</summary>
	static GameServer.Player FriendAsksMe(GameHarness game)
	{
		GameServer.Player friend;
		lock (game.Server.State.Lock)
		{
			friend = game.Server.State.Create("friend-device");
			friend.VkId = "100002";
		}
		Post(game, "mobile/request/after-sent", ("userId", friend.UserId), ("serverKey", friend.ServerKey), ("vkId", "100001"));
		return friend;
	}

	static void Post(GameHarness game, string path, params (string, string)[] form)
	{
		using var http = new System.Net.Http.HttpClient();
		var r = http.PostAsync(game.Server.BaseUrl + path, new System.Net.Http.FormUrlEncodedContent(form.Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)))).GetAwaiter().GetResult();
		Assert.Contains("\"success\":1", r.Content.ReadAsStringAsync().GetAwaiter().GetResult());
	}

	static object Field(object o, string name) => o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
	static Texture Texture(object o, string name) => ((UITexture)Field(o, name)).mainTexture;
}
