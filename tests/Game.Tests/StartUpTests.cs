using System.Linq;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	[Fact]
	public void StartLogsInAndOpensTheLobbyWithTheDailyAward()
	{
		using var game = GameHarness.StartToLobby();
		Assert.True(game.RunUntil(() => game.Opened<DailyAwardWindow>() != null));
		Assert.NotNull(game.Me);
		Assert.Equal(game.Me.ServerKey, Singleton<AppConfigManager>.Instance.serverKey);
		// the device's push token reaches the lobby
		Assert.True(game.RunUntil(() => game.Me.PushToken == AndroidDevice.PushToken));
	}

	[Fact]
	public void VkLoginOnTheSplashSignsInAndOpensTheLobby()
	{
		using var game = GameHarness.Start();
		int coins = game.Me.Coins;
		game.Click("loginButton");
		Assert.True(game.RunUntil(() => game.Opened<StartGameWindow>() != null || game.Opened<DailyAwardWindow>() != null));
		Assert.True(SocialManager.GetIsSocialAuthed());
		// the splash's promised bonus, on the VK account
		Assert.True(game.RunUntil(() => game.Me.Coins == coins + AppConfigManager.Instance.remoteConfig.coins_connect_vk));
		Assert.Equal(AndroidDevice.VkUserId.ToString(), game.Me.VkId);
		// the next start on this device is signed in: straight to the lobby
		Engine.Reset();
		AndroidDevice.Reset();
		Player.SceneBuilder.Build(new Player.PlayerSettings { LobbyUrl = game.Server.BaseUrl });
		Assert.True(game.RunUntil(() => game.Opened<StartGameWindow>() != null || game.Opened<DailyAwardWindow>() != null), Player.UiView.Describe());
	}

	[Fact]
	public void AfterGamesPlayedTheNextStartShowsTheGamesAward()
	{
		using var game = GameHarness.StartToLobby();
		game.Me.GamesPlayed = 12;
		// the next start of the app on this device
		Engine.Reset();
		Player.SceneBuilder.Build(new Player.PlayerSettings { LobbyUrl = game.Server.BaseUrl });
		Assert.True(game.RunUntil(() => Singleton<UIManager>.Instance?.curOpenedScreen is SplashWindow && game.Opened<InitializeWindow>() == null));
		game.Click("skipButton");
		Assert.True(game.RunUntil(() => game.Opened<DailyAwardWindow>() != null));
		game.Click("_btnClose");
		Assert.True(game.RunUntil(() => game.Opened<GamesAwardWindow>() != null));
		Assert.True(game.RunUntil(() => game.Labels<GamesAwardWindow>().Contains("'Games: 12'"), 120));
		Assert.Contains("_textBtnTake='Take'", game.Labels<GamesAwardWindow>());
	}
}
