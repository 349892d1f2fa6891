/*
 * Checks startup against the local server: login reaches the lobby with the daily award and the
 * push token, a login answer missing a field counts as a failed login, and a server IP asked for
 * again from inside a failed answer gets its own answer.
 */
using System.Collections.Generic;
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
	public void ALoginAnswerThatCannotBeReadIsReportedAsAFailedLogin()
	{
		using var game = GameHarness.Start();
		// Removing adv_offset leaves a login answer the client cannot read.
		lock (game.Server.State.Lock) ((Newtonsoft.Json.Linq.JObject)game.Server.State.Config["login"]).Remove("adv_offset");
		ServerRequestArgs answer = null;
		Singleton<ServerAPIMng>.Instance.loginRequest.RequestLoginInfo(a => answer = a);
		Assert.True(game.RunUntil(() => answer != null));
		Assert.False(answer.isSuccess);
	}

	[Fact]
	public void AServerIpAskedForAgainFromAFailedAnswerIsAnsweredByANewRun()
	{
		using var game = GameHarness.Start();
		// The static address list is set for this test and cleared again in finally.
		ServerIPMng.SettupIpAddresses(new List<string> { "127.0.0.1" });
		try
		{
			// ServerIPMng runs as a component, so it needs an object in the scene.
			new GameObject("ServerIPMng").AddComponent<ServerIPMng>();
			// no host answers the stand-in's ping: each run answers with an error
			var answers = new List<bool>();
			ServerIPMng.GetServerIp((ip, error) =>
			{
				answers.Add(error);
				// The second request is made from inside the first callback and must still be
				// answered.
				if (answers.Count == 1) ServerIPMng.GetServerIp((again, stillError) => answers.Add(stillError));
			});
			Assert.True(game.RunUntil(() => answers.Count == 2, 60));
			Assert.Equal(new[] { true, true }, answers);
		}
		finally { ServerIPMng.SettupIpAddresses(new List<string>()); }
	}
}
