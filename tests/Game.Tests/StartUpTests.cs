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
	}
}
