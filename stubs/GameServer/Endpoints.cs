// Stand-in for the game's lobby server: request plumbing (form, encrypted "data" field, player lookup), player data block, plain web URLs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>One lobby request: its fields (the decrypted "data" ones merged in) and the player they name.</summary>
	public class Call
	{
		public LobbyState S;
		public Dictionary<string, string> F = new Dictionary<string, string>();
		public Player P;
		public LobbyConfig C => S.Config;
		public string this[string key] => F.TryGetValue(key, out var v) ? v : "";
		public int Int(string key) => int.TryParse(this[key], out var v) ? v : 0;
	}

	public static partial class Endpoints
	{
		static readonly byte[] BlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		public static void Map(WebApplication app, LobbyState s)
		{
			MapLogin(app, s);
			MapShop(app, s);
			MapRewards(app, s);
			MapSocial(app, s);
			MapVkApi(app, s);
			// Images under serverStaticURL (configurations.staticServer): a blank PNG for any name.
			app.MapGet("/static/{**name}", () => Results.Bytes(BlankPng, "image/png"));
			// Core.Debug.ServerLog: fire and forget.
			app.MapPost("/mobile/debug", async (HttpRequest r) =>
			{
				var f = await r.ReadFormAsync();
				Console.WriteLine("[client " + f["type"] + "] " + f["support_id"] + ": " + f["msg"]);
				return Results.Text("{\"result\":1}", "application/json");
			});
		}

		/// <summary>A lobby path: the player is looked up by userId/player_id (and serverKey when sent) unless anonymous.</summary>
		static void Lobby(WebApplication app, LobbyState s, string path, Func<Call, object> handler, bool anonymous = false)
		{
			app.MapPost("/" + path, async (HttpRequest r) =>
			{
				var call = new Call { S = s };
				if (r.HasFormContentType)
					foreach (var kv in await r.ReadFormAsync()) call.F[kv.Key] = kv.Value.ToString();
				// "data": the client's AES.Encrypt output, read back with the game's own AES.Decrypt
				if (call.F.TryGetValue("data", out var data))
					foreach (var kv in JObject.Parse(AES.Decrypt(data))) call.F[kv.Key] = kv.Value.ToString();
				object answer;
				lock (s.Lock)
				{
					string id = call.F.TryGetValue("userId", out var u) && u != "" ? u : call["player_id"];
					call.P = s.Players.TryGetValue(id, out var p) && (call["serverKey"] == "" || call["serverKey"] == p.ServerKey) ? p : null;
					answer = call.P == null && !anonymous ? new JObject { ["success"] = 0, ["result"] = 0, ["error"] = "unknown player" } : handler(call);
					if (s.Answers.Remove(path, out var given)) answer = given;
				}
				return Results.Text(answer as string ?? JsonConvert.SerializeObject(answer), "application/json");
			});
		}

		static JObject Ok(JObject more = null)
		{
			var o = new JObject { ["success"] = 1 };
			if (more != null) o.Merge(more);
			return o;
		}

		static JObject Refused(string why) => new JObject { ["success"] = 0, ["result"] = 0, ["error"] = why };

		/// <summary>The block ServerAPIMng.ParsePlayerData reads.</summary>
		public static JObject PlayerData(LobbyState s, Player p) => new JObject
		{
			["servertime_str"] = s.Now.ToString(),
			["coins"] = p.Coins,
			["diamonds"] = p.Diamonds,
			["exp"] = p.Exp,
			["vip_till_str"] = (s.IsVip(p) ? p.VipTill : 0).ToString(),
			["skin_packs"] = new JArray(p.SkinPacks),
			["hats"] = JObject.FromObject(p.Hats),
			["hat"] = p.Hat,
			["ties"] = new JArray(p.Ties),
			["tie"] = p.Tie,
			["chests"] = new JArray(p.Chests.Select(c => ChestJson(s, p, c))),
			["wallet"] = JObject.FromObject(p.Wallet),
		};

		static JObject ChestJson(LobbyState s, Player p, Chest c)
		{
			var type = s.Config["chests.types"].First(t => (string)t["chestId"] == c.ChestId);
			return new JObject
			{
				["id"] = c.Id,
				["chestId"] = c.ChestId,
				["t"] = type["t"], ["i"] = type["i"], ["p"] = type["p"],
				["duration"] = type["duration"].ToString(),
				["unlockedTime"] = c.UnlockedTime.ToString(),
				["state"] = s.ChestState(p, c),
				["content"] = type["content"],
			};
		}

		/// <summary>Spends a price {coins, diamonds, or wallet ids: amount}; false (nothing spent) when the player can't afford it.</summary>
		static bool Pay(Player p, JToken price, int times = 1)
		{
			var need = (price as JObject)?.Properties().ToDictionary(x => x.Name, x => (int)x.Value * times) ?? new Dictionary<string, int>();
			int Have(string k) => k == "coins" ? p.Coins : k == "diamonds" ? p.Diamonds : p.Wallet.GetValueOrDefault(k);
			if (need.Any(n => Have(n.Key) < n.Value)) return false;
			foreach (var n in need)
			{
				if (n.Key == "coins") p.Coins -= n.Value;
				else if (n.Key == "diamonds") p.Diamonds -= n.Value;
				else p.Wallet[n.Key] -= n.Value;
			}
			return true;
		}
	}
}
