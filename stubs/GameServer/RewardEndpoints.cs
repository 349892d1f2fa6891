// Stand-in for the game's lobby server: round start, daily and games-played awards, chests and the roulette.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static partial class Endpoints
	{
		static void MapRewards(WebApplication app, LobbyState s)
		{
			Lobby(app, s, "api/start", StartRound);
			Lobby(app, s, "api/online/reward", c =>
			{
				int step = OnlineStep(s, c.P);
				if (step == 0) return Refused("already taken today");
				// Coins = multiplier x day; the last day gives VIP instead.
				if (step == c.C.Int("dailyAward.days")) s.AddVipDays(c.P, c.C.Int("dailyAward.vipDays"));
				else c.P.Coins += c.C.Int("dailyAward.coinsPerDayMult") * step;
				c.P.OnlineStreak = step;
				c.P.LastOnlineAwardDay = s.Now / 86400;
				return Ok(new JObject { ["user"] = PlayerData(s, c.P) });
			});
			Lobby(app, s, "api/noob/reward", c =>
			{
				// Every games-played tier reached and not yet rewarded.
				var tiers = ((JObject)c.C["login.noobAssist.rewards"]).Properties()
					.Where(t => int.Parse(t.Name) > c.P.GamesRewarded && int.Parse(t.Name) <= c.P.GamesPlayed).ToList();
				if (tiers.Count == 0) return Refused("no tier reached");
				foreach (var t in tiers) s.Grant(c.P, t.Value.SelectToken("reward.resources"));
				c.P.GamesRewarded = tiers.Max(t => int.Parse(t.Name));
				return Ok(new JObject { ["user"] = PlayerData(s, c.P) });
			});
			Lobby(app, s, "chests/unlock", c =>
			{
				var chest = c.P.Chests.FirstOrDefault(x => x.Id.ToString() == c["chestId"]);
				if (chest == null || s.ChestState(c.P, chest) != "canUnlock") return Refused("can't unlock");
				chest.UnlockedTime = s.Now + (long)c.C["chests.types"].First(t => (string)t["chestId"] == chest.ChestId)["duration"];
				return Ok(new JObject { ["chest"] = ChestJson(s, c.P, chest) });
			});
			Lobby(app, s, "chests/open", OpenChest);
			Lobby(app, s, "chests/pending", c =>
			{
				// "Open now" is bought in the store: the purchase is noted until the store confirms it.
				var chest = c.P.Chests.FirstOrDefault(x => x.Id.ToString() == c["chestId"]);
				if (chest == null || s.ChestState(c.P, chest) == "canOpen") return Refused("nothing to buy");
				c.P.PendingChestPurchases.Add(chest.ChestId);
				return Ok();
			});
			Lobby(app, s, "api/roulette", c => Roulette(c));
			Lobby(app, s, "api/roulette/spin", Spin);
			Lobby(app, s, "api/roulette/collect", c =>
			{
				var prize = c.C["roulette.superPrizes"].FirstOrDefault(x => x["id"].ToString() == c["id"]);
				if (prize == null) return Refused("no such prize");
				int id = (int)prize["id"], taken = c.P.SuperPrizeStages.GetValueOrDefault(id);
				var stages = (JArray)prize["stages"];
				if (c.P.SuperPrizeCounters.GetValueOrDefault(id) < 100 || taken >= stages.Count) return Refused("not ready");
				s.Grant(c.P, stages[taken]["reward"]);
				c.P.SuperPrizeStages[id] = taken + 1;
				c.P.SuperPrizeCounters[id] = 0;
				return Ok(PlayerData(s, c.P));
			});
		}

		/// <summary>Today's day of the daily award (1..days), 0 when taken today; a missed day starts again at 1.</summary>
		static int OnlineStep(LobbyState s, Player p)
		{
			long today = s.Now / 86400;
			if (p.LastOnlineAwardDay == today) return 0;
			int streak = p.LastOnlineAwardDay == today - 1 ? p.OnlineStreak : 0;
			return streak % s.Config.Int("dailyAward.days") + 1;
		}

		static object StartRound(Call c)
		{
			var s = c.S;
			var room = s.Rooms().Select(JToken.FromObject).FirstOrDefault(r => (string)r["id"] == c["roomId"]);
			if (room == null) return "";
			var t = new RoundTicket
			{
				Key = Guid.NewGuid().ToString("N"), Player = c.P, RoomId = c["roomId"], RoomType = c["roomType"],
				Avatar = AllowedAvatar(c), Big = c["big"] == "1" && s.IsVip(c.P), VeryBig = c["veryBig"] == "1",
				Quests = new Dictionary<string, Quest>(s.QuestsFor(c.P)),
			};
			s.Tickets[t.Key] = t;
			var tasks = new JObject();
			foreach (var q in t.Quests.Values)
			{
				var def = c.C["quests.list"].First(x => (string)x["id"] == q.Id);
				tasks[q.Id] = new JObject
				{
					["id"] = q.Id, ["type"] = q.Type, ["t"] = def["t"], ["i"] = def["i"], ["goal"] = q.Goal,
					["userId"] = c.P.UserId, ["level"] = def.Value<int?>("level") ?? 0, ["progress"] = q.Progress,
				};
			}
			return new JObject { ["key"] = t.Key, ["tasks"] = tasks, ["coins"] = c.P.Coins, ["room"] = room };
		}

		/// <summary>The avatar asked for if the player may use it (its pack open, bought, or VIP with VIP; level reached), else the first free one.</summary>
		static int AllowedAvatar(Call c)
		{
			var packs = (JObject)c.C["configurations.avatarPacks"];
			string avatar = c["avatar"];
			var pack = packs.Properties().FirstOrDefault(p => p.Value["avatars"].Any(a => (string)a == avatar));
			var def = c.C["configurations.avatars"][avatar];
			bool mayUse = pack != null && def != null && c.S.Level(c.P) >= (int)def["needLevel"] &&
				((bool)pack.Value["isOpen"] || ((bool)pack.Value["isVip"] ? c.S.IsVip(c.P) : c.P.SkinPacks.Contains(pack.Name)));
			return int.Parse(mayUse ? avatar : (string)packs["open"]["avatars"][0]);
		}

		static object OpenChest(Call c)
		{
			var s = c.S;
			var chest = c.P.Chests.FirstOrDefault(x => x.Id.ToString() == c["chestId"]);
			if (chest == null || s.ChestState(c.P, chest) != "canOpen") return Refused("can't open");
			var type = c.C["chests.types"].First(t => (string)t["chestId"] == chest.ChestId);
			// Each prize line is [min, max]; the roll is what the player gets.
			int Roll(JToken range) => range == null ? 0 : s.Random.Next((int)range[0], (int)range[1] + 1);
			var reward = new JObject { ["coins"] = Roll(type["prize"]["coins"]), ["diamonds"] = Roll(type["prize"]["diamonds"]) };
			var wallet = new JObject();
			foreach (var w in ((JObject)type["prize"]["wallet"] ?? new JObject()).Properties()) wallet[w.Name] = Roll(w.Value);
			var items = new JObject();
			foreach (var i in ((JObject)type["prize"]["items"] ?? new JObject()).Properties()) items[i.Name] = Roll(i.Value);
			reward["wallet"] = wallet;
			reward["items"] = items;
			s.Grant(c.P, reward);
			c.P.Chests.Remove(chest);
			var itemList = new JArray(items.Properties().Where(i => (int)i.Value > 0).Select(i => new JObject
			{
				["i"] = c.C["inventory.items"].First(x => x["id"].ToString() == i.Name)["i"], ["amount"] = i.Value, ["itemId"] = i.Name,
			}));
			var alert = new JObject
			{
				["id"] = chest.Id.ToString(), ["title"] = type["i"], ["message"] = type["message"],
				["params"] = new JObject { ["items"] = itemList, ["resources"] = new JObject { ["coins"] = reward["coins"], ["diamonds"] = reward["diamonds"] }, ["wallet"] = wallet },
			};
			var o = Ok(new JObject { ["alert"] = alert });
			o.Merge(PlayerData(s, c.P));
			return o;
		}

		static JObject Roulette(Call c)
		{
			var s = c.S;
			var supers = new JArray();
			foreach (var sp in c.C["roulette.superPrizes"])
			{
				int id = (int)sp["id"], taken = c.P.SuperPrizeStages.GetValueOrDefault(id), period = (int)sp["timer"];
				var stages = new JObject();
				int n = 0, prevHat = 0;
				foreach (var st in sp["stages"])
				{
					stages[(++n).ToString()] = new JObject { ["i"] = st["i"], ["t"] = st["t"], ["l"] = st["l"], ["have"] = n <= taken ? 1 : 0, ["prevHat"] = prevHat };
					prevHat = st.SelectToken("reward.hats")?.Children<JProperty>().Select(h => int.Parse(h.Name)).FirstOrDefault() ?? 0;
				}
				// A prize runs in periods of "timer" seconds; one whose stages are all taken is over (timer 0).
				supers.Add(new JObject
				{
					["stages"] = stages, ["counter"] = c.P.SuperPrizeCounters.GetValueOrDefault(id), ["id"] = id,
					["timer"] = taken >= n ? 0 : period - (int)(s.Now % period), ["type"] = sp["type"],
				});
			}
			var slots = new JArray(c.C["roulette.prizes"].Select(p => new JObject { ["i"] = p["i"], ["t"] = p["t"], ["c"] = p["c"] }));
			return new JObject { ["tickets"] = c.P.Tickets, ["prizes"] = slots, ["superPrizes"] = supers };
		}

		static object Spin(Call c)
		{
			var s = c.S;
			if (c.P.Tickets <= 0) return Refused("no tickets");
			c.P.Tickets--;
			// A segment is drawn by its weight "w".
			var prizes = (JArray)c.C["roulette.prizes"];
			int roll = s.Random.Next(prizes.Sum(p => (int)p["w"])), index = 0;
			while (roll >= (int)prizes[index]["w"]) roll -= (int)prizes[index++]["w"];
			var prize = prizes[index];
			var reward = new JObject();
			if (prize["superPrize"] != null)
			{
				int id = (int)prize["superPrize"];
				c.P.SuperPrizeCounters[id] = Math.Min(100, c.P.SuperPrizeCounters.GetValueOrDefault(id) + (int)prize["progress"]);
				reward["id"] = id;
			}
			else s.Grant(c.P, prize["reward"]);
			var o = new JObject { ["rewardIndex"] = index, ["reward"] = reward };
			o.Merge(PlayerData(s, c.P));
			return o;
		}
	}
}
