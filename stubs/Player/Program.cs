// Stand-in for the engine's player: starts the lobby server stand-in when no lobby is given, builds the scene and runs frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		static volatile bool stop;
		const string Help = "commands: click <ObjectName> [n], type <ObjectName> <text>, touch down|move <x> <y>, touch up, key <KeyCode>, windows, labels, quit";

		/// <summary>
		/// Settings: --lobby URL or PLAYER_LOBBY_URL (none: a GameServer is started in-process on a free port,
		/// with the configuration file --server-config FILE or GAMESERVER_CONFIG, default its built-in one);
		/// --data DIR or PLAYER_DATA (Application.persistentDataPath, default ./playerdata);
		/// --lang ru|en or PLAYER_LANG (the device language, default en).
		/// Commands on stdin: Help's. Stops on quit, Ctrl+C or the end of stdin.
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
			Console.WriteLine("[player] lobby " + lobby + ", data " + Application.persistentDataPath + "; " + Help);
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
							+ string.Join(" ", UiView.Buttons(v)));
					if (Singleton<LifeCycleManager>.Instance?.State == LifeCycleManager.GameState.gameRound)
						Console.WriteLine("[windows] touch screen " + Screen.width + "x" + Screen.height + ", joystick " + (PlayerProfile.UseJoystick ? "on" : "off") + ", your cells: "
							+ string.Join(" ", Singleton<GameObjectFactory>.Instance.PlayerMicrobes.Select(m => "mass " + Mathf.RoundToInt(m.Model.Mass) + " at " + (Vector2)m.Model.Position)));
					break;
				case "labels":
					Console.WriteLine("[labels] " + UiView.Describe());
					break;
				case "click" when parts.Length == 2:
					// click <ObjectName> [n]: the n-th of that name, as `windows` numbers them
					var name = parts[1].Trim();
					int n = 1, sp = name.LastIndexOf(' ');
					if (sp > 0 && int.TryParse(name.Substring(sp + 1), out n)) name = name.Substring(0, sp).Trim();
					else n = 1;
					Console.WriteLine(UiView.Click(name, n) ? "[click] " + name + (n > 1 ? " #" + n : "") : "[click] no active object " + parts[1].Trim());
					break;
				case "touch" when parts.Length == 2:
					// one finger, at screen coordinates: down, moved, lifted
					var t = parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					var phase = t[0] == "down" ? TouchPhase.Began : t[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
					if (t.Length == 3 && float.TryParse(t[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
					    && float.TryParse(t[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
						Input.touches = new[] { new Touch { position = new Vector2(x, y), phase = phase } };
					else if (t[0] == "up" && Input.touchCount > 0)
						Input.touches = new[] { new Touch { position = Input.touches[0].position, phase = phase } };
					else
					{
						Console.WriteLine("[player] " + Help);
						break;
					}
					Console.WriteLine("[touch] " + parts[1].Trim());
					break;
				case "key" when parts.Length == 2 && Enum.TryParse<KeyCode>(parts[1].Trim(), out var key):
					// pressed for one frame
					Input.keysDown.Add(key);
					Console.WriteLine("[key] " + key);
					break;
				case "type" when parts.Length == 2 && parts[1].Trim().Contains(' '):
					// as a keyboard does: the edit field's value is the text
					var at = parts[1].Trim().Split(new[] { ' ' }, 2);
					var field = UiView.Find(at[0])?.GetComponent<UIInput>();
					Console.WriteLine(field != null ? "[type] " + at[0] + " = " + at[1] : "[type] no active edit field " + at[0]);
					if (field != null) field.value = at[1];
					break;
				default:
					Console.WriteLine("[player] " + Help);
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

		/// <summary>The n-th active object of that name: in the topmost open view that has one, else (the first) anywhere.</summary>
		public static GameObject Find(string name, int n = 1)
			=> Enumerable.Reverse(Open()).Select(o => o.view.GetComponentsInChildren<Transform>().Where(t => t.name == name).ElementAtOrDefault(n - 1))
				.FirstOrDefault(t => t != null)?.gameObject ?? (n == 1 ? GameObject.Find(name) : null);

		/// <summary>The objects under a view that a tap reaches (a script of theirs takes "OnClick"): a repeated name as name#n,
		/// as Find counts them, and a game script's tap target with its script's name.</summary>
		public static IEnumerable<string> Buttons(Component view)
		{
			var all = view.GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToList();
			return view.GetComponentsInChildren<MonoBehaviour>()
				.Where(c => c.GetType().GetMethod("OnClick", Private | BindingFlags.Public, null, Type.EmptyTypes, null) != null)
				.GroupBy(c => c.gameObject).Select(g =>
				{
					var same = all.Where(o => o.name == g.Key.name).ToList();
					return g.Key.name + (same.Count > 1 ? "#" + (same.IndexOf(g.Key) + 1) : "") + (g.Any(c => c is UIButton) ? "" : "(" + g.First().GetType().Name + ")");
				});
		}

		/// <summary>Taps Find(name, n) (pressed, released, clicked); false when there is none.</summary>
		public static bool Click(string name, int n = 1)
		{
			var go = Find(name, n);
			if (go != null) UICamera.Click(go);
			return go != null;
		}
	}
}
