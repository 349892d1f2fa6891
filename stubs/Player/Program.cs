// Stand-in for the engine's player: starts the lobby server stand-in when no lobby is given, builds the scene and runs frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		static volatile bool stop;

		/// <summary>
		/// Settings: --lobby URL or PLAYER_LOBBY_URL (none: a GameServer is started in-process on a free port,
		/// with the configuration file --server-config FILE or GAMESERVER_CONFIG, default its built-in one);
		/// --data DIR or PLAYER_DATA (Application.persistentDataPath, default ./playerdata);
		/// --lang ru|en or PLAYER_LANG (the device language, default en).
		/// Commands on stdin: click &lt;ObjectName&gt;, type &lt;ObjectName&gt; &lt;text&gt;, windows, labels, quit. Stops on quit, Ctrl+C or the end of stdin.
		/// </summary>
		public static int Main(string[] args)
		{
			string Arg(string name, string env, string def)
			{
				int i = Array.IndexOf(args, name);
				if (i >= 0 && i + 1 < args.Length) return args[i + 1];
				return Environment.GetEnvironmentVariable(env) ?? def;
			}
			GameServer.ServerHost server = null;
			string lobby = Arg("--lobby", "PLAYER_LOBBY_URL", null);
			if (lobby == null)
			{
				server = GameServer.ServerHost.StartAsync(0, Arg("--server-config", "GAMESERVER_CONFIG", null)).GetAwaiter().GetResult();
				lobby = server.BaseUrl;
				Console.WriteLine("[player] GameServer started on " + lobby);
			}
			Application.persistentDataPath = System.IO.Path.GetFullPath(Arg("--data", "PLAYER_DATA", "playerdata"));
			System.IO.Directory.CreateDirectory(Application.persistentDataPath);
			if (Arg("--lang", "PLAYER_LANG", "en") == "ru") Application.systemLanguage = SystemLanguage.Russian;

			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };
			var input = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
				{
					var cmd = line;
					if (cmd.Length > 0) Engine.Post(() => Command(cmd));
				}
				// after the commands already given
				Engine.Post(() => stop = true);
			}) { IsBackground = true };

			SceneBuilder.Build(new PlayerSettings { LobbyUrl = lobby });
			Console.WriteLine("[player] lobby " + lobby + ", data " + Application.persistentDataPath + "; commands: click <ObjectName>, type <ObjectName> <text>, windows, labels, quit");
			input.Start();
			var clock = Stopwatch.StartNew();
			string shown = null;
			const float dt = 1f / 30f;
			for (long frame = 1; !stop && !Engine.QuitRequested; frame++)
			{
				Engine.Frame(dt);
				var now = string.Join(" ", UiView.Open().Select(o => o.kind + "=" + o.view.GetType().Name));
				if (now != shown)
				{
					shown = now;
					Console.WriteLine("[screen] " + UiView.Describe());
				}
				int wait = (int)(frame * dt * 1000 - clock.ElapsedMilliseconds);
				if (wait > 0) Thread.Sleep(wait);
			}
			Engine.Reset();
			server?.StopAsync().GetAwaiter().GetResult();
			return 0;
		}

		static void Command(string line)
		{
			var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			switch (parts[0])
			{
				case "windows":
					foreach (var (kind, v) in UiView.Open())
						Console.WriteLine("[windows] " + kind + " " + v.GetType().Name + (v is BaseWindow w ? " (" + w.CurrentState + ")" : "") + ", buttons: "
							+ string.Join(" ", v.GetComponentsInChildren<UIButton>().Select(b => b.name)));
					break;
				case "labels":
					Console.WriteLine("[labels] " + UiView.Describe());
					break;
				case "click" when parts.Length == 2:
					var go = UiView.Find(parts[1].Trim());
					Console.WriteLine(go != null ? "[click] " + go.name : "[click] no active object " + parts[1].Trim());
					go?.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					break;
				case "type" when parts.Length == 2 && parts[1].Trim().Contains(' '):
					// as a keyboard does: the edit field's value is the text
					var at = parts[1].Trim().Split(new[] { ' ' }, 2);
					var field = UiView.Find(at[0])?.GetComponent<UIInput>();
					Console.WriteLine(field != null ? "[type] " + at[0] + " = " + at[1] : "[type] no active edit field " + at[0]);
					if (field != null) field.value = at[1];
					break;
				default:
					Console.WriteLine("[player] commands: click <ObjectName>, type <ObjectName> <text>, windows, labels, quit");
					break;
			}
		}
	}

	/// <summary>What the player shows: the open screen, window and popups of the UIManager (and in a round its
	/// on-screen controls), their labels, and taps.</summary>
	public static class UiView
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
		static readonly FieldInfo Popups = typeof(UIManager).GetField("opendedPopups", Private);
		static readonly FieldInfo RoundRoot = typeof(UIManager).GetField("roundRoot", Private);

		/// <summary>The screen, the window, the popups in the order they opened; in a round also the round's controls ("hud").</summary>
		public static List<(string kind, MonoBehaviour view)> Open()
		{
			var list = new List<(string, MonoBehaviour)>();
			var ui = Singleton<UIManager>.Instance;
			if (ui == null) return list;
			if (ui.curOpenedScreen != null) list.Add(("screen", ui.curOpenedScreen));
			if (ui.curOpenedWindow != null) list.Add(("window", ui.curOpenedWindow));
			foreach (var p in Popups.GetValue(ui) as List<BaseWindow> ?? new List<BaseWindow>())
				if (p != null) list.Add(("popup", p));
			if (Singleton<LifeCycleManager>.Instance?.State == LifeCycleManager.GameState.gameRound && RoundRoot.GetValue(ui) is GameObject round)
				foreach (Transform t in round.transform)
					if (t.gameObject.activeInHierarchy && t.GetComponent<BaseWindow>() == null && t.GetComponent<MonoBehaviour>() is MonoBehaviour hud)
						list.Add(("hud", hud));
			return list;
		}

		/// <summary>The visible labels under a view, as name='text'.</summary>
		public static IEnumerable<string> Labels(Component view) => view.GetComponentsInChildren<UILabel>()
			.Where(l => !string.IsNullOrEmpty(l.text)).Select(l => l.name + "='" + l.text.Replace("\n", " ") + "'");

		/// <summary>One line: each open view with its visible labels.</summary>
		public static string Describe()
		{
			var open = Open();
			return open.Count == 0 ? "(nothing open)"
				: string.Join(" | ", open.Select(o => o.kind + " " + o.view.GetType().Name + " [" + string.Join(", ", Labels(o.view)) + "]"));
		}

		/// <summary>The first active object of that name: in the topmost open view first, then anywhere.</summary>
		public static GameObject Find(string name)
			=> Enumerable.Reverse(Open()).Select(o => o.view.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name))
				.FirstOrDefault(t => t != null)?.gameObject ?? GameObject.Find(name);

		/// <summary>Sends "OnClick" to Find(name), as a tap; false when there is none.</summary>
		public static bool Click(string name)
		{
			var go = Find(name);
			go?.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return go != null;
		}
	}
}
