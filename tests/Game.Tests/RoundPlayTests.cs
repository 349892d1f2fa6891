/*
 * Takes the game from the lobby into a live room round and checks what the client does there:
 * which room it joins, how it builds and syncs the world, tap and joystick steering, split, eject,
 * turbo, boosters, diamonds, smiles, leaderboard rows and the battle quest. Most tests enter
 * through StartRound, which walks the lobby's windows and runs real-time frames until the hero's
 * cell exists. Run, Drag and Chase then feed touches into Input.touches and poll a condition under
 * a frame cap. Assertions read singletons and GameObjectFactory's static dictionaries, and a few
 * tests push room messages straight into ServerSyncManager.OnMessage.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle round from the lobby's Play: start, world sync, controls, boosters, eating, smiles, leaderboard, quests.</summary>
public class RoundPlayTests
{
	static GameObjectFactory F => Singleton<GameObjectFactory>.Instance;
	static bool InRound => Singleton<LifeCycleManager>.Instance.State == LifeCycleManager.GameState.gameRound;
	/// <summary>
	/// Reads the first player cell, so it only makes sense once StartRound has seen at least one.
	/// </summary>
	static float MyX => F.PlayerMicrobes[0].Model.Position.x;

	// the room server's world runs in real time: these frames do too
	static bool Run(Func<bool> done, int frames) => Player.SceneBuilder.RunUntil(done, frames, 1f / 30f, 30);

	/// <summary>From the lobby: a stored name, the player's server state set up, Play, the notification and tutorial closed, until the round runs.</summary>
	static GameHarness StartRound(Action<GameHarness> lobby = null, bool big = false, Action<string> beforeBuild = null, Action<GameHarness> play = null)
	{
		// beforeBuild is handed to StartToLobby, so a test can change a room's address before the
		// scene is built.
		var game = GameHarness.StartToLobby(beforeBuild);
		// The daily award shows only on some logins; it is closed so the Play click reaches the
		// start window.
		if (game.UI.curOpenedWindow is DailyAwardWindow) game.Click("_btnClose");
		// With a stored name, Play goes straight on; without one it opens UserNameWindow, as
		// ClosingTheNameWindowWithoutANameCallsTheStartOff shows.
		Singleton<PlayerModelManager>.Instance.userInfoModel.SetUserName("Tester");
		// Runs at the lobby, before Play, so server-side setup (hats, VIP days, pocket items,
		// forced answers) is in place when the round is asked for.
		lobby?.Invoke(game);
		game.RunUntil(() => game.Opened<StartGameWindow>() != null);
		// a "come back" notification's gift: the next round starts with mass 400
		PlayerProfile.CanStartWithMass400 = big;
		(play ?? (g => g.Click("playButton")))(game);
		// Three frames give a notification time to open before checking for it.
		game.Frames(3);
		if (game.Opened<NotificationWindow>() != null) game.Click("_btnClose");
		game.RunUntil(() => game.Opened<TutorialWindow>() != null || game.Opened<LoadingWindow>() != null, 300);
		if (game.Opened<TutorialWindow>() != null) game.Click("closeButton");
		// At 1/30 s per frame, 400 frames give the room about 13 s of game time to put the hero's
		// cell into the world.
		bool started = Run(() => InRound && F.PlayerMicrobes.Count > 0, 400);
		// The flag is cleared before the failure check, so a round that never started still leaves
		// it off for later tests.
		PlayerProfile.CanStartWithMass400 = false;
		if (!started) throw new InvalidOperationException("the round did not start: " + Player.UiView.Describe());
		return game;
	}

	/// <summary>Another player, on a socket of its own, plays in the first room under that name.</summary>
	static System.Net.WebSockets.ClientWebSocket Join(GameHarness game, string name)
	{
		var socket = new System.Net.WebSockets.ClientWebSocket();
		// The ticket is registered under the server's lock, keyed by the name, and the name
		// doubles as the key the socket sends.
		lock (game.Server.State.Lock) game.Server.State.Tickets[name] = new GameServer.RoundTicket { Key = name, Player = game.Server.State.Create(name) };
		socket.ConnectAsync(new Uri(GameServer.Room.RoomServer.Rooms[0].address), default).GetAwaiter().GetResult();
		// The first message is a zero byte followed by the name twice around a separator, in
		// UTF-16; both calls block the test thread until they finish.
		socket.SendAsync(new byte[] { 0 }.Concat(System.Text.Encoding.Unicode.GetBytes(name + "\uFFFF" + name)).ToArray(),
			System.Net.WebSockets.WebSocketMessageType.Binary, true, default).GetAwaiter().GetResult();
		return socket;
	}

	/// <summary>
	/// Holds a touch at from for two frames so the press registers, then leaves a Moved touch at
	/// to, which stays in Input.touches for every later frame until replaced. From (640,360) to
	/// (740,360) is a 100 px pull to the right.
	/// </summary>
	static void Drag(Vector2 from, Vector2 to)
	{
		Input.touches = new[] { new Touch { position = from, phase = TouchPhase.Began } };
		Run(() => false, 2);
		Input.touches = new[] { new Touch { position = to, phase = TouchPhase.Moved } };
	}

	[Fact]
	public void PlayFromTheLobbyStartsARoundWithTheHeroCellInTheFirstRoom()
	{
		using var game = StartRound();
		Assert.Null(game.Opened<StartGameWindow>());
		// Room ids are strings; "1" is the first room.
		Assert.Equal("1", Singleton<ServerRoomConnectionManager>.Instance.latestRoomId);
		Assert.Equal(ServerSyncManager.StartStatus.gameRunning, Singleton<ServerSyncManager>.Instance.StartState);
		Assert.Equal("Tester", F.PlayerMicrobes.Single().Owner.name);
	}

	[Fact]
	public void WhenTheChosenRoomCannotBeReachedTheNextRoomIsTried()
	{
		// Room 2's address points at port 1 on the loopback address, where nothing listens;
		// picking its row must leave the client in room "1".
		using var game = StartRound(beforeBuild: _ => GameServer.Room.RoomServer.Rooms[1].address = "ws://127.0.0.1:1/room/2", play: g =>
		{
			g.Click("selectRoomButton");
			g.RunUntil(() => g.Opened<ChooseServerRoomWindow>() != null);
			// the rows: room 1, room 2
			g.Click("playButton", 2);
		});
		Assert.Equal("1", Singleton<ServerRoomConnectionManager>.Instance.latestRoomId);
	}

	[Fact]
	public void WhenTheRoomsStartAnswerReadsAsNothingTheNextRoomIsTried()
	{
		// A start answer of "null" makes the client give up on room 1 and join room "2".
		using var game = StartRound(g => { lock (g.Server.State.Lock) g.Server.State.Answers["api/start"] = "null"; });
		Assert.Equal("2", Singleton<ServerRoomConnectionManager>.Instance.latestRoomId);
	}

	[Fact]
	public void ClosingTheNameWindowWithoutANameCallsTheStartOff()
	{
		// No name is stored here, so Play opens the name window instead of starting.
		using var game = GameHarness.StartToLobby();
		if (game.UI.curOpenedWindow is DailyAwardWindow) game.Click("_btnClose");
		game.RunUntil(() => game.Opened<StartGameWindow>() != null);
		game.Click("playButton");
		game.Frames(3);
		if (game.Opened<NotificationWindow>() != null) game.Click("_btnClose");
		Assert.True(game.RunUntil(() => game.Opened<UserNameWindow>() != null));
		game.Click("_btnClose");
		Assert.True(game.RunUntil(() => game.Opened<InGameNotificationWindow>() != null));
		// 150 frames let any start still pending run out before checking that no round began.
		game.Frames(150);
		Assert.False(InRound);
		Assert.Null(game.Opened<TutorialWindow>());
		// Calling the start off also closes the room connection.
		Assert.Equal(ConnectionState.Disconnected, Singleton<ServerRoomConnectionManager>.Instance.currentConnectionState);
	}

	[Fact]
	public void TheRoomsWorldIsBuiltAndEatenFoodIsRemoved()
	{
		// big starts with mass 400, enough for the cell to eat what it drives over.
		using var game = StartRound(big: true);
		Assert.True(Run(() => GameObjectFactory._foodBehaviours.Count > 100 && GameObjectFactory._bonusBehaviours.Count > 0, 200));
		Assert.Contains(GameObjectFactory._microbeBehaviours.Values, m => m.Owner?.name == "Bot");
		// The ids are copied now, so any one that later vanishes proves food was removed after
		// eating.
		var food = GameObjectFactory._foodBehaviours.Keys.ToList();
		Drag(new Vector2(640, 360), new Vector2(740, 360));
		Assert.True(Run(() => food.Any(id => !GameObjectFactory._foodBehaviours.ContainsKey(id)), 150));
	}

	// taps where the target shows on screen, frame by frame, until done
	static bool Chase(Func<Vector2> target, Func<bool> done, int frames) => Run(() =>
	{
		// The target is turned into a screen point again each frame, so a moving target is
		// followed.
		Input.touches = new[] { new Touch { position = Camera.main.WorldToScreenPoint(target()), phase = TouchPhase.Stationary } };
		return done();
	}, frames);

	[Fact]
	public void EatingACoinAndEjectedMassCountsInTheRoundsCoinsAndScore()
	{
		using var game = StartRound(big: true);
		// Without the joystick a touch steers toward where it is held, which is what Chase relies
		// on.
		PlayerProfile.UseJoystick = false;
		var hero = Singleton<Hero>.Instance;
		Run(() => GameObjectFactory._bonusBehaviours.Values.Any(b => b.Type == BonusConfigMng.CoinType), 100);
		// The nearest coin is picked again on every frame, so if the first coin is taken the chase
		// moves on to the next one.
		Assert.True(Chase(() => GameObjectFactory._bonusBehaviours.Values.Where(b => b.Type == BonusConfigMng.CoinType)
			.OrderBy(b => (b.Model.Position - F.PlayerMicrobes[0].Model.Position).sqrMagnitude).First().Model.Position, () => hero.RoundMoney.GetValue() > 0, 300));
		// Two frames let ScoreController refresh its label before it is compared with the model.
		Run(() => false, 2);
		Assert.Contains($"_textCoins='{hero.RoundMoney.GetValue()}'", game.Labels<ScoreController>());
		Run(() => RoundControls.CanEject, 30);
		game.Click("_btnEject");
		// Ejected mass shows as a microbe with no owner.
		Assert.True(Run(() => GameObjectFactory._microbeBehaviours.Values.Any(m => m.Owner == null), 30));
		var pellet = GameObjectFactory._microbeBehaviours.Values.First(m => m.Owner == null);
		// the hero eats its own ejected mass back: it flies to the eater and goes
		Assert.True(Chase(() => pellet.Model.Position, () => pellet.IsDead, 300));
		// IsDead comes first; deactivating the object can take up to 60 more frames.
		Assert.True(Run(() => !pellet.gameObject.activeSelf, 60));
		Assert.True(Run(() => hero.GameRoundExperience.GetValue() > 0, 60));
		Assert.Contains($"_textExp='{hero.GameRoundExperience.GetValue()}'", game.Labels<ScoreController>());
	}

	[Theory, InlineData(false), InlineData(true)]
	public void OnlyACellInAHatEatsADiamond(bool hat)
	{
		using var game = StartRound(g =>
		{
			if (!hat) return;
			// Server state gets hat 1 owned and worn; the client's hats model is told separately
			// so both sides agree before Play.
			lock (g.Server.State.Lock) { g.Me.Hats["1"] = 1; g.Me.Hat = 1; }
			Singleton<PlayerModelManager>.Instance.hatsModel.UserWearedHat("1");
		}, big: true);
		PlayerProfile.UseJoystick = false;
		var hero = Singleton<Hero>.Instance;
		Assert.True(Run(() => GameObjectFactory._bonusBehaviours.Values.Any(b => b.IsDiamond()), 100));
		// Chosen once at the start; later diamonds closer to the cell are not chased.
		var diamond = GameObjectFactory._bonusBehaviours.Values.Where(b => b.IsDiamond())
			.OrderBy(b => (b.Model.Position - F.PlayerMicrobes[0].Model.Position).sqrMagnitude).First();
		// on the diamond, which the room eats under a cell: without a hat the client says it is not available and the room keeps it
		var me = F.PlayerMicrobes[0].Model;
		// The dictionary key is found by reference so Gone can test removal by id.
		uint id = GameObjectFactory._bonusBehaviours.First(b => b.Value == diamond).Key;
		bool Gone() => !GameObjectFactory._bonusBehaviours.ContainsKey(id);
		// (with a hat another diamond may be eaten on the way, one that spawns under the cell)
		Assert.True(Chase(() => diamond.Model.Position, () => Gone() || (me.Position - diamond.Model.Position).magnitude < me.Size / 2, 900));
		// Sixty more frames on top of it: the diamond goes only when the cell wears a hat.
		Assert.Equal(hat, Chase(() => diamond.Model.Position, Gone, 60));
		Assert.Equal(hat, Run(() => hero.RoundDiamonds.GetValue() > 0, 30));
		Run(() => false, 2);
		Assert.Contains($"_textDiamonds='{hero.RoundDiamonds.GetValue()}'", game.Labels<ScoreController>());
		if (!hat) Assert.Contains("Booster not available", game.Labels<InGameNotificationWindow>());
	}

	[Fact]
	public void TheJoystickSteersTheCellAndTappingSteersItWithoutTheJoystick()
	{
		using var game = StartRound(big: true);
		float x = MyX;
		Drag(new Vector2(640, 360), new Vector2(740, 360));
		Assert.True(Run(() => MyX > x + 20, 90));
		PlayerProfile.UseJoystick = false;
		x = MyX;
		// x = 100 lies left of the 640 px centre, so holding there must carry the cell more than
		// 20 units left within 90 frames.
		Input.touches = new[] { new Touch { position = new Vector2(100, 360), phase = TouchPhase.Stationary } };
		Assert.True(Run(() => MyX < x - 20, 90));
	}

	[Fact]
	public void WithoutTheJoystickTheCellStaysStillUntilTheFirstTouch()
	{
		// The joystick is turned off in the lobby, before the round's controls are built.
		using var game = StartRound(_ => PlayerProfile.UseJoystick = false, big: true);
		var start = F.PlayerMicrobes[0].Model.Position;
		Run(() => false, 60);
		// A drift of under 5 units over 60 frames still counts as standing still.
		Assert.True((F.PlayerMicrobes[0].Model.Position - start).magnitude < 5, "moved to " + F.PlayerMicrobes[0].Model.Position + " from " + start);
	}

	[Fact]
	public void ABigCellSplitsAndEjectsMass()
	{
		using var game = StartRound(big: true);
		// Only the mass-400 start makes CanDevide true; after the split, Eject must add an
		// ownerless microbe.
		Assert.True(Run(() => RoundControls.CanDevide, 30));
		game.Click("_btnSplit");
		Assert.True(Run(() => F.PlayerMicrobes.Count == 2, 60));
		game.Click("_btnEject");
		Assert.True(Run(() => GameObjectFactory._microbeBehaviours.Values.Any(m => m.Owner == null), 60));
	}

	[Fact]
	public void ASmallCellNeitherSplitsNorEjectsAndTurboNeedsVip()
	{
		// Without big the cell starts small, and without VIP turbo stays off; the 30 frames give
		// any wrong reaction time to show.
		using var game = StartRound();
		Run(() => false, 15);
		Assert.False(RoundControls.CanDevide || RoundControls.CanEject);
		game.Click("_btnSplit");
		game.Click("_btnEject");
		game.Click("turboButton");
		Run(() => false, 30);
		Assert.True(F.PlayerMicrobes.Count <= 1);
		Assert.DoesNotContain(GameObjectFactory._microbeBehaviours.Values, m => m.Owner == null);
		Assert.False(Singleton<TurboButtonController>.Instance.IsActive);
	}

	[Fact]
	public void TurboRunsForVip()
	{
		using var game = StartRound(g =>
		{
			// VIP is added on the server and then synced, and the test waits until the client
			// model reports it before Play.
			g.Server.State.AddVipDays(g.Me, 1);
			Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(null);
			g.RunUntil(() => Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive());
		}, big: true);
		game.Click("turboButton");
		Assert.True(Run(() => Singleton<TurboButtonController>.Instance.IsActive, 30));
	}

	[Fact]
	public void ABoosterFromASlotTurnsOnShowsItsEffectAndRunsOut()
	{
		// Slot 0 holds item 27, which the later checks treat as the shield.
		using var game = StartRound(g => g.Me.PocketItems[0] = 27);
		var slot = Singleton<BonusSlotController>.Instance.Slots[0];
		Assert.True(Run(() => slot._textCount.text == "#1", 30));
		game.Click(slot.name);
		var panel = Singleton<BoosterPanelController>.Instance;
		Assert.True(Run(() => panel.GetComponentsInChildren<BoosterVisualItem>().Any(b => b.Type == BonusConfigMng.ShildType), 30));
		// Using the slot drops its count to 0 on screen and on the server.
		Assert.Equal("#0", slot._textCount.text);
		Assert.Equal(0, game.Me.Items[27]);
		Assert.True(Run(() => F.PlayerMicrobes[0].Model.Boosts.Contains(27), 30));
		// the shield lasts 10 s (inventory config): its icon goes when the count-down ends
		Assert.True(game.RunUntil(() => !panel.GetComponentsInChildren<BoosterVisualItem>().Any(b => b.Type == BonusConfigMng.ShildType), 400));
	}

	[Fact]
	public void ABoosterPartlyRunOutCountsDownOnlyTheTimeItHasLeft()
	{
		using var game = StartRound();
		// 70: the shield, 200 ticks (10 s) long with 20 (1 s) left, as the room tells it to one joining late
		Singleton<ServerSyncManager>.Instance.OnMessage(GameServer.Room.Arena.Frame(70, w => { w.Write(27u); w.Write(200u); w.Write(20u); }));
		var item = Singleton<BoosterPanelController>.Instance.GetComponentsInChildren<BoosterVisualItem>().Single(b => b.Type == BonusConfigMng.ShildType);
		// 20 ticks is 1 s; the bound allows for time already counted down and rules out the full
		// 10 s.
		Assert.InRange(item._time, 0.5, 1.0);
	}

	[Fact]
	public void ARegionUpdateNamingAFoodStillQueuedStillRemovesWhatItsRemoveListSays()
	{
		using var game = StartRound();
		Assert.True(Run(() => GameObjectFactory._foodBehaviours.Count > 0, 100));
		var eaten = GameObjectFactory._foodBehaviours.Keys.First();
		// An id that matches no spawned food, used for the queued food both updates carry.
		const uint queued = 0xFFFF0001;
		// 16: no score, nothing eaten, one food, then the remove list
		byte[] Region(params uint[] removed) => GameServer.Room.Arena.Frame(16, w =>
		{
			// Nine zero bytes: the no-score, nothing-eaten part.
			w.Write(new byte[9]);
			w.Write(queued); w.Write((short)0); w.Write((short)0); w.Write((short)10); w.Write(new byte[5]); w.Write((ushort)0);
			w.Write(0u);
			w.Write((uint)removed.Length);
			foreach (var id in removed) w.Write(id);
		});
		// two updates before a frame spawns the queued food: the second names it again
		var sync = Singleton<ServerSyncManager>.Instance;
		// The first update queues the food; the second carries it again together with a remove
		// list naming a real food.
		sync.OnMessage(Region());
		sync.OnMessage(Region(eaten));
		// Passes only if that remove list is applied despite the repeated queued id.
		Assert.True(Run(() => !GameObjectFactory._foodBehaviours.ContainsKey(eaten), 30));
	}

	[Fact]
	public void AShieldsOverlayShowsOnEachOfTheHerosCells()
	{
		using var game = StartRound(g => g.Me.PocketItems[0] = 27, big: true);
		Assert.True(Run(() => RoundControls.CanDevide, 30));
		game.Click("_btnSplit");
		Assert.True(Run(() => F.PlayerMicrobes.Count == 2, 60));
		// both cells get the shield in the same update: two asks for its overlay while the image loads
		game.Click(Singleton<BonusSlotController>.Instance.Slots[0].name);
		// Every cell's _shieldObject child must become active, not only the one whose overlay
		// request finished first.
		Assert.True(Run(() => F.PlayerMicrobes.All(m => m.Model.Visual.transform.Find("_shieldObject").gameObject.activeSelf), 60));
	}

	[Fact]
	public void ASmileChosenInTheTalkMenuShowsOnTheHeroCell()
	{
		using var game = StartRound();
		// smiles are throttled to one per 4 s, counted from the start of the game time
		Run(() => Time.time > 4, 150);
		game.Click("talkButton");
		game.Click("smile3");
		// The cast gives access to the smile object and renderer.
		var cell = (VisualCircle)F.PlayerMicrobes[0].Model.Visual;
		Assert.True(Run(() => cell._smileObject.activeSelf, 30));
		// The third smile button maps to sprite 3.
		Assert.Equal(Singleton<MicrobeSkinManager>.Instance.GetSmileSprite(3), cell._smileRenderer.sprite);
	}

	[Fact]
	public void TheLeaderboardListsTheRoomsPlayersWithTheHeroMarked()
	{
		using var game = StartRound(big: true);
		// With mass 400 the hero leads as "Tester [1]" and the bot shows third.
		Assert.True(Run(() => game.Labels<LeaderboardWindow>().Contains("Bot [3]"), 60));
		var rows = Singleton<LeaderboardWindow>.Instance._leaderItems;
		Assert.Equal("Tester [1]", rows[0].Name.text);
		Assert.Equal(1, Singleton<ServerSyncManager>.Instance.HeroPlaceMng.HeroPlace);
		// another player joins the room and leaves: his row goes with him
		using var bob = Join(game, "Bob");
		Assert.True(Run(() => game.Labels<LeaderboardWindow>().Contains("Bob ["), 60));
		// Abort drops the socket without a close handshake; the row must still go.
		bob.Abort();
		Assert.True(Run(() => !game.Labels<LeaderboardWindow>().Contains("Bob ["), 60));
	}

	[Fact]
	public void TheBattleQuestFromTheStartShowsAndFollowsTheFoodEaten()
	{
		using var game = StartRound(big: true);
		Assert.True(Run(() => game.Labels<BoosterPanelController>().Contains("chestInfo='Eat 50 food'"), 30));
		// Progress for quest "1", the one shown at the start.
		var progress = Singleton<Hero>.Instance.battleQuestsProgressModel["1"];
		Drag(new Vector2(640, 360), new Vector2(740, 360));
		Assert.True(Run(() => progress.GetValue() > 0, 150));
	}
}
