// Stand-in for the game's lobby server configuration: prices, rewards and definitions, read from config.json.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>The one configuration object: the login sends its "login" and "configurations" parts, the rest drives the answers.</summary>
	public class LobbyConfig
	{
		public JObject Root { get; private set; }

		public static LobbyConfig Load(string path = null)
		{
			string text;
			if (path != null) text = File.ReadAllText(path);
			else
			{
				using var s = typeof(LobbyConfig).Assembly.GetManifestResourceStream("GameServer.config.json");
				using var r = new StreamReader(s);
				text = r.ReadToEnd();
			}
			return new LobbyConfig { Root = JObject.Parse(text) };
		}

		public JToken this[string path] => Root.SelectToken(path);

		public int Int(string path, int def = 0) => Root.SelectToken(path)?.Value<int?>() ?? def;

		/// <summary>Level of an exp amount by configurations.expRules ({level: exp at which it starts}).</summary>
		public int LevelOf(int exp)
		{
			int level = 1;
			foreach (var p in ((JObject)this["configurations.expRules"]).Properties().OrderBy(p => (int)p.Value))
				if (exp >= (int)p.Value) level = int.Parse(p.Name);
			return level;
		}
	}
}
