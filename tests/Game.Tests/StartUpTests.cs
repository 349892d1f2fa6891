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
}
