// Stand-in for the game's lobby server storage: every player's state in memory, and the round hand-over for the room server.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Chest
	{
		public int Id;
		public string ChestId;        // its type, an InnapSKUType name such as "chests_wood"
		public long UnlockedTime;     // 0 = not unlocking; else Unix seconds when it can be opened
	}

	public class Quest
	{
		public string Id, Type;
		public int Goal, Progress;
	}

	public class Gift
	{
		public string FromVkId;
		public JObject Reward;
	}

	public class Player
	{
		public string UserId, DeviceId, ServerKey, VkId = "", Locale = "", PushToken = "";
		public int Coins, Diamonds, Exp, Tickets;
		public long VipTill;
		public Dictionary<string, int> Hats = new Dictionary<string, int>();
		public int Hat;
		public List<string> Ties = new List<string>();
		public int Tie;
		public List<string> SkinPacks = new List<string>();
		public Dictionary<string, int> Wallet = new Dictionary<string, int>();
		public Dictionary<int, int> Items = new Dictionary<int, int>();    // booster id -> amount owned
		public int OpenPockets;
		public Dictionary<int, int> PocketItems = new Dictionary<int, int>(); // pocket index (0-based) -> booster id
		public List<Chest> Chests = new List<Chest>();
		public List<string> PendingChestPurchases = new List<string>();
		public Dictionary<int, int> SuperPrizeCounters = new Dictionary<int, int>(); // super prize id -> progress 0..100
		public Dictionary<int, int> SuperPrizeStages = new Dictionary<int, int>();   // super prize id -> stages taken
		public Dictionary<string, Quest> Quests = new Dictionary<string, Quest>();
		public long LastOnlineAwardDay = -1;
		public int OnlineStreak;
		public int GamesPlayed, GamesRewarded;
		public bool GotVkBonus, GotVkJoinGroup, GotRateCoins;
		public string Salt;
		public HashSet<string> InvitedVkIds = new HashSet<string>();
		public HashSet<string> RequestedVkIds = new HashSet<string>();
		public int Requests;
		public List<Gift> Gifts = new List<Gift>();
	}

	/// <summary>What /api/start handed out: the room server reads it by the spawn packet's key.</summary>
	public class RoundTicket
	{
		public string Key, RoomId, RoomType;
		public Player Player;
		public int Avatar;
		public bool Big, VeryBig;
		public Dictionary<string, Quest> Quests;   // the player's battle quests, keyed by quest id (numeric string)
		public bool Reported;
	}

	/// <summary>A finished round as the room server saw it.</summary>
	public class RoundResult
	{
		public int Score, Coins, Diamonds, Exp;
		public Dictionary<string, int> QuestProgress = new Dictionary<string, int>(); // quest id -> progress reached
	}

	public class LobbyState
	{
		public readonly LobbyConfig Config;
		public readonly string BaseUrl;
		public readonly object Lock = new object();
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();    // by UserId
		public readonly Dictionary<string, RoundTicket> Tickets = new Dictionary<string, RoundTicket>(); // by key
		public Func<DateTimeOffset> Clock = () => DateTimeOffset.UtcNow;   // tests may move time on
		public Func<IEnumerable<object>> Rooms = () => Array.Empty<object>();
		public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();   // tests: a path's next answer, as given
		public readonly Random Random = new Random();
		int nextUserId = 1000, nextChestId = 1;

		public LobbyState(LobbyConfig config, string baseUrl)
		{
			Config = config;
			BaseUrl = baseUrl;
		}

		public long Now => Clock().ToUnixTimeSeconds();

		public Player FindByDevice(string deviceId) => Players.Values.FirstOrDefault(p => p.DeviceId == deviceId);

		public Player Find(string userId)
		{
			lock (Lock) return userId != null && Players.TryGetValue(userId, out var p) ? p : null;
		}

		public Player Create(string deviceId)
		{
			var n = Config["newPlayer"];
			var p = new Player
			{
				UserId = (nextUserId++).ToString(),
				DeviceId = deviceId,
				ServerKey = Guid.NewGuid().ToString("N"),
				Coins = (int)n["coins"], Diamonds = (int)n["diamonds"], Exp = (int)n["exp"],
				Tickets = (int)n["tickets"], OpenPockets = (int)n["openPockets"],
				Wallet = n["wallet"].ToObject<Dictionary<string, int>>(),
				Items = n["items"].ToObject<Dictionary<int, int>>(),
			};
			Players[p.UserId] = p;
			return p;
		}

		public int Level(Player p) => Config.LevelOf(p.Exp);

		public bool IsVip(Player p) => p.VipTill > Now;

		public void AddVipDays(Player p, int days) => p.VipTill = Math.Max(p.VipTill, Now) + days * 86400L;

		/// <summary>locked, canUnlock, unlocking or canOpen, from the timers: one chest unlocks at a time.</summary>
		public string ChestState(Player p, Chest c)
		{
			if (c.UnlockedTime > 0) return c.UnlockedTime <= Now ? "canOpen" : "unlocking";
			return p.Chests.Any(o => o.UnlockedTime > Now) ? "locked" : "canUnlock";
		}

		public Chest GiveChest(Player p, string chestId)
		{
			var c = new Chest { Id = nextChestId++, ChestId = chestId };
			p.Chests.Add(c);
			return c;
		}

		/// <summary>Adds a reward {coins, diamonds, tickets, wallet{id:n}, items{id:n}, hats{id:n}, vipDays} to the player.</summary>
		public void Grant(Player p, JToken reward)
		{
			if (reward == null) return;
			p.Coins += reward.Value<int?>("coins") ?? 0;
			p.Diamonds += reward.Value<int?>("diamonds") ?? 0;
			p.Tickets += reward.Value<int?>("tickets") ?? 0;
			if (reward["vipDays"] != null) AddVipDays(p, (int)reward["vipDays"]);
			foreach (var w in (reward["wallet"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
				p.Wallet[w.Name] = p.Wallet.GetValueOrDefault(w.Name) + (int)w.Value;
			foreach (var i in (reward["items"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
				p.Items[int.Parse(i.Name)] = p.Items.GetValueOrDefault(int.Parse(i.Name)) + (int)i.Value;
			foreach (var h in (reward["hats"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
				p.Hats[h.Name] = (int)h.Value;
		}

		/// <summary>A store purchase confirmed for the player (the billing stand-in answers unpaid, so only a test calls this).</summary>
		public void CompletePurchase(Player p, string sku)
		{
			lock (Lock)
			{
				var effect = Config["purchases." + sku];
				if (effect != null) Grant(p, effect);
				if (sku.StartsWith("chests_"))
				{
					p.PendingChestPurchases.Remove(sku);
					var c = p.Chests.FirstOrDefault(o => o.ChestId == sku && ChestState(p, o) != "canOpen");
					if (c != null) c.UnlockedTime = Now;
				}
			}
		}

		/// <summary>The player's battle quests: kept until done, topped up from the configured list.</summary>
		public Dictionary<string, Quest> QuestsFor(Player p)
		{
			int perRound = Config.Int("quests.perRound", 1);
			foreach (var q in Config["quests.list"])
			{
				if (p.Quests.Count >= perRound) break;
				string id = (string)q["id"];
				if (!p.Quests.ContainsKey(id) && Level(p) >= (q.Value<int?>("level") ?? 0))
					p.Quests[id] = new Quest { Id = id, Type = (string)q["type"], Goal = (int)q["goal"] };
			}
			return p.Quests;
		}

		/// <summary>For the room server: the start a spawn packet's key refers to, or null.</summary>
		public RoundTicket FindTicket(string key)
		{
			lock (Lock) return key != null && Tickets.TryGetValue(key, out var t) ? t : null;
		}

		/// <summary>For the room server, once per round when the player's cells are all gone or it left: the
		/// round's coins, diamonds and exp are added, games counted, quests advanced, and a chest may be given.</summary>
		public void ReportRound(string key, RoundResult r)
		{
			lock (Lock)
			{
				if (!Tickets.TryGetValue(key, out var t) || t.Reported) return;
				t.Reported = true;
				var p = t.Player;
				p.Coins += r.Coins;
				p.Diamonds += r.Diamonds;
				p.Exp += r.Exp;
				p.GamesPlayed++;
				foreach (var qp in r.QuestProgress)
				{
					if (!p.Quests.TryGetValue(qp.Key, out var q)) continue;
					q.Progress = Math.Max(q.Progress, qp.Value);
					if (q.Progress < q.Goal) continue;
					p.Quests.Remove(q.Id);
					Grant(p, Config["quests.list"].First(c => (string)c["id"] == q.Id)["reward"]);
				}
				var chests = Config["chests"];
				if (p.GamesPlayed % (int)chests["everyGames"] == 0 && p.Chests.Count < (int)chests["max"] && r.Score >= (int)chests["minScore"])
				{
					var types = chests["types"].ToArray();
					GiveChest(p, (string)types[Random.Next(types.Length)]["chestId"]);
				}
			}
		}
	}
}
