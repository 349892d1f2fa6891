using System;
using System.Collections.Generic;
using System.Linq;
using GameServer.Room;
using UnityEngine;
using Xunit;

/// <summary>The round's end: slow-connection notice, stop, death, pause and lost connection, results and rewards.</summary>
public class RoundEndTests
{
	static LifeCycleManager Life => Singleton<LifeCycleManager>.Instance;
	static BaseWindow Current => Singleton<UIManager>.Instance.curOpenedWindow;
	static bool InLobbyState => Life.State == LifeCycleManager.GameState.gameLobby;

	/// <summary>
	/// From the splash: VK sign-in (which names the player) or skip and a stored nickname; then Play, closing the
	/// push window and the tutorial, until the hero's cell is in the round. arrange runs on the server's player first.
	/// </summary>
	static GameHarness StartRound(bool vk = false, Action<GameHarness> arrange = null, bool relaunch = false, bool room = false)
	{
		var game = GameHarness.Start();
		if (arrange != null) lock (game.Server.State.Lock) arrange(game);
		if (relaunch)
		{
			// the app started again on this device: a new login brings what the server holds now
			Engine.Reset();
			Player.SceneBuilder.Build(new Player.PlayerSettings { LobbyUrl = game.Server.BaseUrl });
			Assert.True(game.RunUntil(() => Singleton<UIManager>.Instance.curOpenedScreen is SplashWindow && Current == null));
		}
		game.Click(vk ? "loginButton" : "skipButton");
		if (!vk) Singleton<PlayerModelManager>.Instance.userInfoModel.SetUserName("Tester");
		CloseUntil<StartGameWindow>(game);
		if (room)
		{
			// a room chosen from the list starts at once, without the push window
			game.Click("selectRoomButton");
			Assert.True(game.RunUntil(() => Current is ChooseServerRoomWindow && Current.CurrentState == BaseWindow.State.showed));
			game.Click("playButton");
		}
		else
		{
			game.Click("playButton");
			Assert.True(game.RunUntil(() => game.Opened<NotificationWindow>() != null));
			game.Click("_btnClose");
		}
		// the tutorial comes on level 1 at most once in 180 s (its cooldown outlives a test)
		if (RealTime(() => game.Opened<TutorialWindow>() != null || !InLobbyState) && InLobbyState) game.Click("closeButton");
		Assert.True(RealTime(InRound), Player.UiView.Describe());
		return game;
	}

	static bool InRound() => !InLobbyState && Singleton<GameObjectFactory>.Instance.PlayerMicrobes.Count > 0;

	// frames at the pace of real time: the room connection's timeout counts frame time
	static bool RealTime(Func<bool> done, int frames = 300) => Player.SceneBuilder.RunUntil(done, frames, 1f / 30f, 33);

	/// <summary>Closes what the round's end shows, as a user would, until a T opens; returns the windows closed.</summary>
	static List<string> CloseUntil<T>(GameHarness game) where T : BaseWindow
	{
		var closed = new List<string>();
		string Close(BaseWindow w) => w is InviteFriendsWindow ? "_closeButton"
			: w is NoSocialWindow || w is EndRoundChestWindow || w is DoubleCoinsWindow || w is RateWindow || w is GamesAwardWindow || w is DailyAwardWindow || w is FreePromoWindow ? "_btnClose" : null;
		while (true)
		{
			Assert.True(game.RunUntil(() => game.Opened<LoadingWindow>() == null && Current != null && Current.CurrentState == BaseWindow.State.showed
				&& (Current is T || Close(Current) != null)), Player.UiView.Describe());
			if (Current is T) return closed;
			closed.Add(Current.GetType().Name);
			game.Click(Close(Current));
		}
	}

	static void Stop(GameHarness game)
	{
		game.Click("stopButton");
		Assert.True(game.RunUntil(() => Current is StopRoundWindow));
		game.Click("_btnYes");
	}

	static void PlayAgain(GameHarness game)
	{
		game.Click("playButton");
		Assert.True(RealTime(InRound));
	}

	// the in-game notice while it shows (a hidden one may stay listed as an open popup)
	static string Notice(GameHarness game) => game.Opened<InGameNotificationWindow>() is BaseWindow w && w.CurrentState >= BaseWindow.State.showed
		? game.Labels<InGameNotificationWindow>() : null;

	[Fact]
	public void SlowConnectionNoticeShowsWhileRoomUpdatesStallAndHidesWhenTheyFlow()
	{
		using var game = StartRound();
		game.Frames(160);   // the connection is judged after 5 s: updates flow
		Stop(game);
		CloseUntil<StartGameWindow>(game);
		System.Threading.Thread.Sleep(1000);   // a while in the lobby
		PlayAgain(game);   // a new connection, judged afresh after 5 s
		game.Frames(160);
		Assert.Null(Notice(game));
		Assert.False(Singleton<AppConfigManager>.Instance.rateWinDisabled);
		RoomServer.Stalled = true;
		try { Assert.True(game.RunUntil(() => Notice(game) != null)); }
		finally { RoomServer.Stalled = false; }
		Assert.Contains("slow", Notice(game), StringComparison.OrdinalIgnoreCase);
		Assert.True(game.RunUntil(() => Notice(game) == null));
		Assert.True(Singleton<AppConfigManager>.Instance.rateWinDisabled);
	}

	[Fact]
	public void StopRoundYesEndsTheRoundThroughTheResultsToTheLobby()
	{
		using var game = StartRound();
		Stop(game);
		Assert.Equal(new[] { "NoSocialWindow", "EndRoundChestWindow" }, CloseUntil<StartGameWindow>(game).Take(2));
		Assert.Equal(1, game.Me.GamesPlayed);
		Assert.Single(game.Me.Chests);
	}

	[Fact]
	public void StopRoundNoGoesOnWithTheRound()
	{
		using var game = StartRound();
		game.Click("stopButton");
		Assert.True(game.RunUntil(() => Current is StopRoundWindow && Current.CurrentState == BaseWindow.State.showed));
		Assert.True(InLobbyState);
		game.Click("_btnNo");
		Assert.True(game.RunUntil(() => Current == null && !InLobbyState));
		game.Frames(30);
		Assert.Equal(0, game.Me.GamesPlayed);
		Assert.Equal(0, PlayerProfile.GetTotalRoundGamesPlayed());
	}

	[Fact]
	public void BeingEatenEndsTheRoundThroughTheResultsToTheLobby()
	{
		using var game = StartRound();
		Assert.True(RealTime(() => InLobbyState, 1800), Player.UiView.Describe() + " hero at " + Singleton<GameObjectFactory>.Instance.PlayerMicrobes.FirstOrDefault()?.Model.Position);   // the room's bot hunts the hero down (growing on food until it can)
		CloseUntil<StartGameWindow>(game);
		Assert.Equal(1, game.Me.GamesPlayed);
		Assert.Equal(1, PlayerProfile.GetTotalRoundGamesPlayed());
	}

	[Theory, InlineData(false), InlineData(true)]
	public void PauseOrALostConnectionEndsTheRoundOnce(bool lost)
	{
		using var game = StartRound();
		if (lost) RoomServer.Drop();
		else { Engine.Pause(true); Engine.Pause(false); }
		Assert.True(game.RunUntil(() => InLobbyState));
		game.Frames(2);
		Assert.Equal(lost ? "_labelText='Connection lost'" : null, Notice(game));
		CloseUntil<StartGameWindow>(game);
		Assert.Equal(1, PlayerProfile.GetTotalRoundGamesPlayed());
		Assert.True(game.RunUntil(() => game.Me.GamesPlayed == 1));
		if (!lost) return;
		// the client reconnects in the lobby (3 s), and that connection is judged 5 s after it opens
		RealTime(() => false, 300);
		Assert.Equal(ConnectionState.Connected, Singleton<ServerRoomConnectionManager>.Instance.currentConnectionState);
		Assert.Null(Notice(game));
	}

	/// <summary>A lost connection ends the round; the client is connected to the first room again in the lobby, where it sends nothing.</summary>
	static ServerRoomConnectionManager ConnectedInTheLobby(GameHarness game)
	{
		var room = Singleton<ServerRoomConnectionManager>.Instance;
		RoomServer.Drop();
		CloseUntil<StartGameWindow>(game);
		Assert.True(RealTime(() => room.currentConnectionState == ConnectionState.Connected));
		return room;
	}

	[Fact]
	public void TheRoomServerClosingTheConnectionIsALostOneAndIsRetried()
	{
		using var game = StartRound();
		var room = ConnectedInTheLobby(game);
		RoomServer.Close();
		Assert.True(RealTime(() => room.currentConnectionState == ConnectionState.ConnectionLost, 60));
		Assert.True(RealTime(() => room.currentConnectionState == ConnectionState.Connected));
	}

	[Fact]
	public void EachLostRoomConnectionGetsAllItsRetriesAgain()
	{
		using var game = StartRound();
		var room = Singleton<ServerRoomConnectionManager>.Instance;
		// more drops than a loss has retries, each back at its first retry (3 s)
		for (int drop = 1; drop <= 10; drop++)
		{
			RoomServer.Drop();
			Assert.True(game.RunUntil(() => room.currentConnectionState == ConnectionState.ConnectionLost, 60));
			// the socket opens in real time, however long a loaded machine takes; a lost count ends Disconnected
			game.RunUntil(() => room.currentConnectionState == ConnectionState.Connected || room.currentConnectionState == ConnectionState.Disconnected, 3000);
			Assert.True(room.currentConnectionState == ConnectionState.Connected, "drop " + drop + ": " + room.currentConnectionState);
		}
	}

	[Fact]
	public void ARoundInAnotherRoomThanTheConnectedOneStopsWithoutAConnectFailure()
	{
		using var game = StartRound();
		var room = ConnectedInTheLobby(game);
		game.Click("selectRoomButton");
		Assert.True(game.RunUntil(() => Current is ChooseServerRoomWindow && Current.CurrentState == BaseWindow.State.showed));
		game.Click("playButton", 2);
		if (RealTime(() => game.Opened<TutorialWindow>() != null || !InLobbyState) && InLobbyState) game.Click("closeButton");
		Assert.True(RealTime(InRound), Player.UiView.Describe());
		Assert.Equal("2", room.latestRoomId);
		var errors = new List<string>();
		Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
		Application.logMessageReceivedThreaded += log;
		try
		{
			Stop(game);
			Assert.True(game.RunUntil(() => room.currentConnectionState == ConnectionState.Disconnected));
		}
		finally { Application.logMessageReceivedThreaded -= log; }
		Assert.DoesNotContain(errors, e => e.Contains("StartRoundRoomConnectTask"));
	}

	[Theory, InlineData(true), InlineData(false)]
	public void DoubleCoinsTakeSharesOnTheWallAndOnlyAPostedShareAddsTheRoundCoinsAgain(bool posted)
	{
		// four chests, the most a player holds: the round brings no new chest, so the double-coins window shows
		using var game = StartRound(true, g => { for (int i = 0; i < 4; i++) g.Server.State.GiveChest(g.Me, "chests_wood"); });
		lock (game.Server.State.Lock) game.Me.Coins += 20;   // the round's earnings as the server counts them
		Stop(game);
		CloseUntil<DoubleCoinsWindow>(game);
		int coins = game.Me.Coins, round = Singleton<Hero>.Instance.RoundMoney.GetValue();
		Assert.True(round >= 20, "round coins " + round);
		Assert.Contains("_textDoubleCoins='+" + round + "'", game.Labels<DoubleCoinsWindow>());
		AndroidDevice.VkSignedIn = posted;   // a signed-out device answers the post with an error
		game.Click("_btnTake");
		CloseUntil<StartGameWindow>(game);
		Assert.True(game.RunUntil(() => game.Me.Coins == coins + (posted ? round : 0), 300), "coins " + game.Me.Coins);
		Assert.Equal(posted ? 1 : 0, PlayerProfile.GetSocialDoubleCoinsShowdTime());
	}

	[Fact]
	public void AtTheTenthNormalLengthRoundTheGamesAwardClaimsItsTier()
	{
		// a returning player: ten rounds counted by the server before this launch, ten of normal length on this device
		using var game = StartRound(arrange: g => g.Me.GamesPlayed = 10, relaunch: true);
		PlayerProfile.SetNormalLenghtRoundGamesPlayed(10);
		Stop(game);
		Assert.Empty(CloseUntil<GamesAwardWindow>(game));
		Assert.True(game.RunUntil(() => game.Labels<GamesAwardWindow>().Contains("_textProgress='Games: 10'")), game.Labels<GamesAwardWindow>());
		int coins = game.Me.Coins;   // with what the round ate, reported when it stopped
		game.Click("_btnTake");
		CloseUntil<StartGameWindow>(game);
		Assert.Equal(10, game.Me.GamesRewarded);
		Assert.Equal(coins + 100, game.Me.Coins);
	}

	[Fact]
	public void AfterTheResultsTheRateWindowOpensTheStorePageAndPaysItsCoins()
	{
		using var game = StartRound(room: true);
		Stop(game);
		Assert.Equal(new[] { "NoSocialWindow", "EndRoundChestWindow" }, CloseUntil<RateWindow>(game));
		int coins = game.Me.Coins;   // with what the round ate, reported when it stopped
		game.Click("_btnRate");
		CloseUntil<StartGameWindow>(game);
		Assert.Equal(coins + 50, game.Me.Coins);
		Assert.True(PlayerProfile.GetRateAppWindowShown());
	}

	[Fact]
	public void SigningInFromTheRoundEndsSignInWindowGoesOnToTheResults()
	{
		using var game = StartRound();
		Stop(game);
		Assert.Equal("NoSocialWindow", CloseUntil<StartGameWindow>(game)[0]);   // invite for coins: sign in first
		PlayAgain(game);
		Stop(game);
		Assert.Equal("FreePromoWindow", CloseUntil<StartGameWindow>(game)[0]);
		PlayerPrefs.SetString("KEY_NOSOCIALWIN_NORMINTENVAL", "0");   // the no-social window's interval has passed
		PlayAgain(game);
		Stop(game);
		Assert.Empty(CloseUntil<NoSocialWindow>(game));
		game.Click("_btnConnect");
		Assert.True(game.RunUntil(() => SocialManager.GetIsSocialAuthed() && !(Current is NoSocialWindow)));
		Assert.Equal("EndRoundChestWindow", CloseUntil<StartGameWindow>(game)[0]);
		Assert.Equal(3, game.Me.GamesPlayed);
	}
}
