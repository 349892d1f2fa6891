/*
 * Drives the game through GameHarness from start to the lobby, clicks buttons by name and checks
 * the opened windows, their labels, saved profile values, the server's player (game.Me) and the
 * native calls recorded on AndroidDevice. Lobby() is the common entry: it closes the daily award
 * if it opened and waits for StartGameWindow, so each test begins with the lobby on top. Native
 * callbacks are simulated by sending messages to the NativeManager object. The log rotation test
 * runs without the harness, pointing Application.persistentDataPath at a temporary folder and
 * resetting Engine before and after.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The lobby's own features, as a user reaches them from the lobby screen.</summary>
public class LobbyTests
{
	// the lobby screen with the daily award closed
	static GameHarness Lobby()
	{
		var game = GameHarness.StartToLobby();
		// The daily award opens only on some starts, so it is closed only when present; the wait
		// below holds either way.
		if (game.Opened<DailyAwardWindow>() != null) game.Click("_btnClose");
		// The result of RunUntil is asserted so that a lobby that never shows fails here rather
		// than at a later click.
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is StartGameWindow));
		return game;
	}

	/// <summary>
	/// Enumerable.Last throws when no recorded call matches, so a native call that was never made
	/// fails the test here.
	/// </summary>
	static object[] LastCall(string method) => AndroidDevice.Calls.Last(c => c.Method == method).Args;

	[Fact]
	public void LobbyShowsThePlayersDataAndItsButtonsOpenTheirWindows()
	{
		using var game = Lobby();
		var labels = game.Labels<StartGameWindow>();
		// Labels comes back as one string of name='value' pairs, so each check is a substring
		// match.
		Assert.Contains("coinsLabel='" + game.Me.Coins + "'", labels);
		Assert.Contains("diamondsLabel='" + game.Me.Diamonds + "'", labels);
		Assert.Contains("curLevelLabel='1'", labels);
		Assert.Null(Player.UiView.Find("vipSprite"));
		// the avatar's picture from the image server, the "no hat" and "no tie" pictures
		Assert.True(game.RunUntil(() => Player.UiView.Find("avatarImage").GetComponent<UITexture>().mainTexture != null, 120));
		Assert.Same(Singleton<ResourcesManager>.Instance.noHatTexture, Player.UiView.Find("hatTexture").GetComponent<UITexture>().mainTexture);
		Assert.Same(Singleton<ResourcesManager>.Instance.noTieTexture, Player.UiView.Find("tieTexture").GetComponent<UITexture>().mainTexture);
		// the booster slots: the first closed one shows its price, those after it wait for it
		var slots = game.Opened<StartGameWindow>().GetComponentsInChildren<InventoryWindowSlotItem>(true);
		// Includes inactive slots; only index 1 shows its price, so slot 0 is open, slot 1 is the
		// first closed one and slots 2 and 3 wait.
		Assert.Equal(new[] { false, true, false, false }, slots.Select(s => s._priceDiv.activeSelf));
		game.Click("openBuyCoinsButton");
		Assert.NotNull(game.Opened<ShopWindow>());
	}

	[Fact]
	public void NicknameIsCensoredSavedAndShownInTheLobby()
	{
		using var game = Lobby();
		game.Click("openEditNameButton");
		// The input's value is set directly instead of typing it.
		Player.UiView.Find("_input").GetComponent<UIInput>().value = "Big Idiot";
		game.Click("_btnSave");
		Assert.True(game.RunUntil(() => game.UI.curOpenedWindow is StartGameWindow));
		// Only the censored word is masked, letter for letter: "Idiot" has five letters and
		// becomes "*****", while "Big" stays.
		Assert.Contains("nameLabel='Big *****'", game.Labels<StartGameWindow>());
		Assert.Equal("Big *****", PlayerProfile.GetLastPlayerName());
	}

	[Fact]
	public void AnEmptyNicknameIsRefusedAndTheWindowStaysOpen()
	{
		using var game = Lobby();
		game.Click("openEditNameButton");
		Player.UiView.Find("_input").GetComponent<UIInput>().value = "";
		game.Click("_btnSave");
		// Two frames let the save handler run; the window must still be open afterwards.
		game.Frames(2);
		Assert.NotNull(game.Opened<UserNameWindow>());
		// The expected text ends at the opening quote, so only the error label's presence is
		// checked, whatever its text.
		Assert.Contains("_labelError='", game.Labels<UserNameWindow>());
		Assert.Equal("", PlayerProfile.GetLastPlayerName());
	}

	[Fact]
	public void RoomListShowsTheLoginsRoomsUnderTheirCity()
	{
		using var game = Lobby();
		game.Click("selectRoomButton");
		var rooms = Singleton<PlayerModelManager>.Instance.serverRoomsModel.rooms;
		Assert.NotEmpty(rooms);
		var labels = game.Labels<ChooseServerRoomWindow>();
		Assert.Contains("cityNameLabel='" + rooms[0].geoCity + "'", labels);
		// Splitting on the field name yields one piece more than its occurrences: three rooms give
		// four pieces, so subtracting one counts the room rows.
		Assert.Equal(rooms.Count, labels.Split("roomNameTextField=").Length - 1);
		game.Click("closeButton");
		Assert.True(game.UI.curOpenedWindow is StartGameWindow);
	}

	[Fact]
	public void JoiningARoomOfflineSaysSoAndKeepsTheLobby()
	{
		using var game = Lobby();
		game.Click("selectRoomButton");
		// Going offline only after the list opened means the list is filled while online and only
		// the join runs offline.
		AndroidDevice.Online = false;
		game.Click("playButton");
		Assert.NotNull(game.Opened<InGameNotificationWindow>());
		Assert.True(game.UI.curOpenedWindow is StartGameWindow && game.UI.curOpenedScreen is BackGroundScreen);
		// a second try while the notice shows: the same notice again, which hides once
		game.Click("selectRoomButton");
		game.Click("playButton");
		// The second failed join must not stack a second notice.
		Assert.Single(Player.UiView.Open(), o => o.view is InGameNotificationWindow);
		Assert.True(game.RunUntil(() => game.Opened<InGameNotificationWindow>() == null));
	}

	[Fact]
	public void OpenWindowSubscribersHearTheWindowsShown()
	{
		using var game = Lobby();
		var shown = new List<string>();
		// The list itself is passed as the subscriber key, and the callback records the name of
		// each window type shown.
		game.UI.SubscribeToOpenWindowEvent(shown, w => shown.Add(w.GetType().Name));
		game.Click("settingsButton");
		game.Click("_btnClose");
		// Closing settings brings the lobby back, and that reopening is reported as well, after
		// the settings window.
		Assert.Equal(new[] { "SettingWindow", "StartGameWindow" }, shown);
	}

	[Fact]
	public void TheServerRestartNoticeShowsItsSeconds()
	{
		using var game = Lobby();
		// The controller is built by hand with the text fields, animator and image set it uses;
		// the image set is left empty.
		var notice = new GameObject("notice").AddComponent<InGameNotificationWindowController>();
		notice._topText = new GameObject("top").AddComponent<UnityEngine.UI.Text>();
		notice._botText = new GameObject("bot").AddComponent<UnityEngine.UI.Text>();
		notice._animator = notice.gameObject.AddComponent<Animator>();
		notice._imageSet = new InGameNotificationWindowController.ImageSet[0];
		// Only the second short shows in the text, so 30 becomes "Server restarts in 30 s".
		notice.ShowServerRestartMsg(new object[] { (short)1, (short)30 });
		Assert.Equal("Server restarts in 30 s", notice._botText.text);
	}

	[Fact]
	public void TutorialSlidesShowTheirTextAndTheLastSwipeCloses()
	{
		using var game = Lobby();
		game.Click("tutorialButton");
		Assert.NotNull(Player.UiView.Find("_desc0"));
		// Three swipes reach slides 1 to 3; the fourth swipe, on the last slide, closes the
		// tutorial.
		for (int slide = 1; slide < 4; slide++)
		{
			game.Click("rightSwipeButton");
			// The previous slide's text must be gone as well, so the swipe has finished and not
			// only started.
			Assert.True(game.RunUntil(() => Player.UiView.Find("_desc" + slide) != null && Player.UiView.Find("_desc" + (slide - 1)) == null, 60));
			// Twenty more frames let the transition settle before the next click.
			game.Frames(20);
		}
		game.Click("rightSwipeButton");
		Assert.True(game.UI.curOpenedWindow is StartGameWindow);
	}

	[Fact]
	public void SettingsMuteTheSoundsAndMailSupportWithTheLog()
	{
		using var game = Lobby();
		game.Click("settingsButton");
		var sound = Singleton<SoundMng>.Instance;
		// Waits for the menu music to be playing so the toggles act on a running background
		// source.
		Assert.True(game.RunUntil(() => sound._auidoSourceBackground.clip == sound._bgMenu, 60));
		game.Click("_btnSound");
		// The sound button mutes every effect source but leaves the background alone; the music
		// has its own button.
		Assert.All(sound._auidoSourceQuoue, s => Assert.True(s.mute));
		Assert.False(sound._auidoSourceBackground.mute);
		game.Click("_btnMusic");
		Assert.True(sound._auidoSourceBackground.mute);
		game.Click("_btnSupport");
		// The mail's arguments are the recipient at 0, a body naming the user at 2 and a log file
		// path at 3.
		var mail = LastCall("CallNative_Email");
		Assert.Equal("support@127.0.0.1", mail[0]);
		Assert.Contains("user " + game.Me.UserId, (string)mail[2]);
		Assert.True(File.Exists((string)mail[3]));
	}

	[Fact]
	public void StartBigNeedsVipAndRestoringPurchasesGivesNothing()
	{
		using var game = Lobby();
		game.Click("settingsButton");
		game.Click("_checboxStartBig");
		// Without VIP the checkbox leaves the flag off and opens the VIP window instead.
		Assert.False(PlayerProfile.StartWithBigMass);
		Assert.NotNull(game.Opened<VipWindow>());
		game.Click("_btnClose");
		int coins = game.Me.Coins;
		game.Click("_btnRestorePurcases");
		// The restore shows a loading window until it is answered.
		Assert.True(game.RunUntil(() => game.Opened<LoadingWindow>() == null));
		Assert.Contains(AndroidDevice.Calls, c => c.Method == "Recieve_InnapRestorePurchases");
		Assert.Equal(coins, game.Me.Coins);
		Assert.False(Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive());
	}

	[Fact]
	public void PlayAsksForPushOnceAndStartsWhenItCloses()
	{
		using var game = Lobby();
		AndroidDevice.Online = false;
		// The first Play asks for push permission before starting.
		game.Click("playButton");
		Assert.NotNull(game.Opened<NotificationWindow>());
		game.Click("_btnAllow");
		Assert.Null(game.Opened<NotificationWindow>());
		// the start came next: offline, it says so
		Assert.NotNull(game.Opened<InGameNotificationWindow>());
		// Once answered, the push window is not offered again.
		Assert.False(AppConfigManager.Instance.NotificationWindowCanShow());
		// The native side delivering a token; it must reach the server's player.
		GameObject.Find("NativeManager").SendMessage("NotificationTokenRecieved", "push-1");
		Assert.True(game.RunUntil(() => game.Me.PushToken == "push-1"));
	}

	[Fact]
	public void ReturnNotificationsAreScheduledWithTheirTextsAndOpeningOneGrantsTheBigStart()
	{
		using var game = Lobby();
		// Local notifications are scheduled on reaching the lobby.
		var scheduled = AndroidDevice.Calls.Where(c => c.Method == "Recieve_LocalNotification").ToList();
		// titled and worded from the language's texts (in whichever language this process first loaded)
		Assert.Contains(scheduled, c => (string)c.Args[0] == "Id_UserReturn5");
		Assert.All(scheduled, c => Assert.False(string.IsNullOrEmpty((string)c.Args[1]) || string.IsNullOrEmpty((string)c.Args[2]) || ((string)c.Args[2]).StartsWith("[")));
		Assert.False(PlayerProfile.StartWithBigMass);
		// Opening the return notification with id Id_UserReturn3 turns on the big start.
		GameObject.Find("NativeManager").SendMessage("NotificationOpenedId", "Id_UserReturn3");
		Assert.True(PlayerProfile.StartWithBigMass);
	}

	[Fact]
	public void ARussianDeviceGetsRussianTexts()
	{
		// The language is set in the start callback so the texts load in Russian from the first
		// window.
		using var game = GameHarness.Start(_ => Application.systemLanguage = SystemLanguage.Russian);
		Assert.Contains("textLogin='Войти через ВК'", game.Labels<SplashWindow>());
		Assert.Equal("ru", AppConfigManager.Instance.GetLocaleString());
	}

	[Fact]
	public void LogsRotateIntoTwoFilesKeepingTheNewest()
	{
		// A fresh temporary folder keeps the file count exact.
		var dir = Directory.CreateTempSubdirectory().FullName;
		Engine.Reset();
		Application.persistentDataPath = dir;
		try
		{
			var log = new Logger.LogToFileWriter("test.log", 2000, 2, dir, 10);
			// Each entry carries 100 dots, so the hundred entries add up to over 10,000
			// characters, enough for the rotation that the checks below expect.
			for (int i = 0; i < 100; i++) log.LogHandler("entry " + i + new string('.', 100), false);
			// The writer is disposed before its files are read.
			log.SafeDispose();
			// Exactly two log files remain, named with the prefixes 0_ and 1_.
			Assert.Equal(new[] { "0_test.log", "1_test.log" }, Directory.GetFiles(dir, "*.log").Select(Path.GetFileName).OrderBy(n => n));
			Assert.Equal(2, log.GetLogFilePaths().Count);
			Assert.Contains("entry 99", File.ReadAllText(Path.Combine(dir, "1_test.log")));
			// The oldest entry is gone from the older file, so rotation dropped it.
			Assert.DoesNotContain("entry 0.", File.ReadAllText(Path.Combine(dir, "0_test.log")));
		}
		finally { Engine.Reset(); Directory.Delete(dir, true); }
	}

	[Fact]
	public void TheLogFileManagerStopsListeningWhenTheAppIsDestroyed()
	{
		using var game = GameHarness.Start();
		var logs = Singleton<ApplicationManager>.Instance.logsToFileManager;
		Engine.Reset();   // the app's objects are destroyed
		// Reads the private static event field by reflection; it is null when nobody listens,
		// hence the empty fallback below.
		var listeners = (System.Delegate)typeof(Application).GetField("logMessageReceivedThreaded", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		// No listener may still target the log file manager after the reset.
		Assert.DoesNotContain(listeners?.GetInvocationList() ?? new System.Delegate[0], d => d.Target == logs);
	}

	[Fact]
	public void AnOldAppIdAsksForARestartThatCannotBeClosed()
	{
		using var game = Lobby();
		GameObject.Find("NativeManager").SendMessage("OldUUIDRecieved", "old-device");
		var restart = game.Opened<NeedRestartWindow>();
		Assert.NotNull(restart);
		// Hiding the window is ignored: the same instance stays open a frame later.
		restart.HideWindow();
		game.Frames(1);
		Assert.Same(restart, game.Opened<NeedRestartWindow>());
		game.Click("_btnOk");
		// OK quits the app and stores the old device id.
		Assert.True(Engine.QuitRequested);
		Assert.Equal("old-device", DeviceId.GetOldAppDeviceId());
	}
}
