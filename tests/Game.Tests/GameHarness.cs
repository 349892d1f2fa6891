using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game as the Player starts it, against an in-process GameServer: each test gets its own server, device
/// data folder and scene; Dispose tears them down.
/// </summary>
public sealed class GameHarness : IDisposable
{
	public readonly GameServer.ServerHost Server;
	public readonly Player.Scene Scene;
	public readonly string DataPath;

	GameHarness(Action<string> beforeBuild)
	{
		Engine.Reset();
		FreshProcess();
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Application.persistentDataPath = DataPath;
		Application.systemLanguage = SystemLanguage.English;
		AndroidDevice.Reset();
		Server = GameServer.ServerHost.StartAsync(0).GetAwaiter().GetResult();
		beforeBuild?.Invoke(DataPath);
		Scene = Player.SceneBuilder.Build(new Player.PlayerSettings { LobbyUrl = Server.BaseUrl });
	}

	/// <summary>Starts the game and runs it until the splash offers its login and skip buttons.</summary>
	public static GameHarness Start(Action<string> beforeBuild = null)
	{
		var game = new GameHarness(beforeBuild);
		if (!game.RunUntil(() => game.UI.curOpenedScreen is SplashWindow && game.UI.curOpenedWindow == null))
			throw new InvalidOperationException("the start did not reach the splash: " + Player.UiView.Describe());
		return game;
	}

	/// <summary>Starts the game, skips the social login and runs until the lobby (StartGameWindow) is open.</summary>
	public static GameHarness StartToLobby(Action<string> beforeBuild = null)
	{
		var game = Start(beforeBuild);
		game.Click("skipButton");
		if (!game.RunUntil(() => game.UI.curOpenedWindow != null && game.Opened<StartGameWindow>() != null || game.UI.curOpenedWindow is DailyAwardWindow))
			throw new InvalidOperationException("the lobby did not open: " + Player.UiView.Describe());
		return game;
	}

	/// <summary>As in a new process: the game's static text table, image downloads, booster definitions, bonus notice, cell registries and the profile's settings are empty.</summary>
	public static void FreshProcess()
	{
		var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
		foreach (var (type, field) in new[] { (typeof(LangStorage), "TranslateData"), (typeof(SpriteRemoteManager), "_cachedSprites"), (typeof(SpriteRemoteManager), "_loadingPendings") })
			((System.Collections.IDictionary)type.GetField(field, flags).GetValue(null)).Clear();
		typeof(LangStorage).GetField("_inited", flags).SetValue(null, false);
		BonusConfigMng.BonusConfigSetted = false;
		typeof(CollisionMng).GetField("bonusCollidingMsgShowed", flags).SetValue(null, false);
		foreach (var f in typeof(PlayerProfile).GetFields(flags | System.Reflection.BindingFlags.Public))
			if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
		foreach (var d in new System.Collections.IDictionary[] { GameObjectFactory._microbeBehaviours, GameObjectFactory._foodBehaviours,
			GameObjectFactory._bonusBehaviours, GameObjectFactory._bulletBehaviours, GameObjectFactory._spikeBehaviours }) d.Clear();
	}

	public UIManager UI => Scene.UI;

	/// <summary>The player's state on the lobby server.</summary>
	public GameServer.Player Me => Server.State.Find(Singleton<AppConfigManager>.Instance.serverUserId);

	public bool RunUntil(Func<bool> done, int maxFrames = 900) => Player.SceneBuilder.RunUntil(done, maxFrames);

	public void Frames(int n) => Player.SceneBuilder.RunUntil(() => false, n);

	/// <summary>Taps the n-th active object of that name, as the Player's click command does.</summary>
	public void Click(string name, int n = 1)
	{
		if (!Player.UiView.Click(name, n))
			throw new InvalidOperationException("nothing to click named " + name + ": " + Player.UiView.Describe());
	}

	/// <summary>The open view (screen, window or popup) of type T, or null.</summary>
	public T Opened<T>() where T : MonoBehaviour => Player.UiView.Open().Select(o => o.view).OfType<T>().FirstOrDefault();

	public string Labels<T>() where T : MonoBehaviour => string.Join(", ", Player.UiView.Labels(Opened<T>()));

	public void Dispose()
	{
		Engine.Reset();
		Server.StopAsync().GetAwaiter().GetResult();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
