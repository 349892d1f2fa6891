// Stand-in for the game's lobby server: login, sync, push token, VK bonus, salt + coins, VIP for coins, and the social web URLs.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static partial class Endpoints
	{
		static void MapLogin(WebApplication app, LobbyState s)
		{
			Lobby(app, s, "mobile/login", Login, anonymous: true);
			Lobby(app, s, "mobile/sync", c =>
			{
				if (c["vkId"] != "") c.P.VkId = c["vkId"];
				var o = new JObject { ["gotvkbonus"] = c.P.GotVkBonus ? 1 : 0, ["gotvkjoingroup"] = c.P.GotVkJoinGroup ? 1 : 0 };
				o["servers"] = JArray.FromObject(s.Rooms());
				o["packages"] = c.C["packages"].DeepClone();
				o.Merge(PlayerData(s, c.P));
				return o;
			});
			Lobby(app, s, "mobile/device/token", c =>
			{
				c.P.PushToken = c["token"];
				return new JObject { ["result"] = 1 };
			});
			Lobby(app, s, "mobile/gotvkbonus", c =>
			{
				// The VK sign-in bonus: once per player, only with a VK id.
				if (c["vkId"] != "") c.P.VkId = c["vkId"];
				if (c.P.VkId == "" || c.P.GotVkBonus) return Refused("no bonus");
				c.P.GotVkBonus = true;
				c.P.Coins += c.C.Int("login.coins_connect_vk");
				return new JObject { ["result"] = 1, ["gotvkbonus"] = 1 };
			});
			Lobby(app, s, "mobile/getsalt", c =>
			{
				c.P.Salt = Guid.NewGuid().ToString("N").Substring(0, 12);
				return new JObject { ["salt"] = c.P.Salt };
			});
			Lobby(app, s, "mobile/addcoins", AddCoins);
			Lobby(app, s, "mobile/buy", c =>
			{
				// VIP for coins: item = days, price from the remote config's prices.vip.vip_<days>.
				var price = c.C["login.prices.vip.vip_" + c["item"]];
				if (c["type"] != "vip" || price == null || !Pay(c.P, new JObject { ["coins"] = price })) return Refused("can't buy");
				s.AddVipDays(c.P, int.Parse(c["item"]));
				var o = new JObject { ["result"] = 1 };
				o.Merge(PlayerData(s, c.P));
				return o;
			});
			// Plain web services the client posts to by full URL (AppConfigManager settings).
			Lobby(app, s, "mobile/social/info", c => new JObject { ["result"] = 1 }, anonymous: true);
			Lobby(app, s, "mobile/social/vk/connect", c => new JObject { ["like"] = new JArray(), ["repost"] = new JArray(), ["joingroups"] = new JArray() }, anonymous: true);
			Lobby(app, s, "mobile/social/vk/joingroup", c => new JObject { ["like"] = new JArray(), ["repost"] = new JArray(), ["joingroups"] = new JArray() }, anonymous: true);
		}

		static object Login(Call c)
		{
			var s = c.S;
			if (c["deviceId"] == "") return Refused("no device id");
			var p = s.FindByDevice(c["deviceId"]) ?? (c["oldDeviceId"] != "" ? s.FindByDevice(c["oldDeviceId"]) : null) ?? s.Create(c["deviceId"]);
			p.DeviceId = c["deviceId"];
			if (c["vkId"] != "") p.VkId = c["vkId"];
			p.Locale = c["locale"];
			var o = (JObject)c.C["login"].DeepClone();
			o["serverKey"] = p.ServerKey;
			o["support_id"] = p.UserId;
			o["gotvkbonus"] = p.GotVkBonus ? 1 : 0;
			o["gotvkjoingroup"] = p.GotVkJoinGroup ? 1 : 0;
			o["servers"] = JArray.FromObject(s.Rooms());
			o["packages"] = c.C["packages"].DeepClone();
			var defs = (JObject)c.C["configurations"].DeepClone();
			defs["staticServer"] = s.BaseUrl + "static/";
			o["configurations"] = defs;
			o["onlineStep"] = OnlineStep(s, p);
			o["noobAssist"]["games"] = p.GamesPlayed;
			o["noobAssist"]["reward"] = p.GamesRewarded;
			o.Merge(PlayerData(s, p));
			return o;
		}

		static object AddCoins(Call c)
		{
			// Each grant spends the salt of the getsalt just before it.
			if (c.P.Salt == null || c["salt"] != c.P.Salt) return Refused("bad salt");
			c.P.Salt = null;
			int coins;
			switch (c["type"])
			{
				case "group_join_vk":
					if (c.P.GotVkJoinGroup) return Refused("already joined");
					c.P.GotVkJoinGroup = true;
					coins = c.C.Int("login.coins_join_group_vk");
					break;
				case "rate":
					if (c.P.GotRateCoins) return Refused("already rated");
					c.P.GotRateCoins = true;
					coins = c.C.Int("login.coins_for_rate");
					break;
				case "adv": case "invite": case "double_coins":
					coins = Math.Max(0, c.Int("coins"));
					break;
				default:
					return Refused("unknown type");
			}
			c.P.Coins += coins;
			var o = new JObject { ["result"] = 1 };
			o.Merge(PlayerData(c.S, c.P));
			return o;
		}
	}
}
