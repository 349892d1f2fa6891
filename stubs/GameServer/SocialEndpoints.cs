// Stand-in for the game's lobby server: VK friend invites, requests with progress reward, gifts between players; and for the VK web API's getProfiles.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static partial class Endpoints
	{
		static void MapSocial(WebApplication app, LobbyState s)
		{
			Lobby(app, s, "mobile/invite/progress", c =>
			{
				// The reward each friend not invited yet would bring.
				var reward = new JObject();
				foreach (var id in VkIds(c).Where(id => !c.P.InvitedVkIds.Contains(id))) reward[id] = c.C["social.inviteReward"].DeepClone();
				return new JObject { ["reward"] = reward };
			});
			Lobby(app, s, "mobile/request/progress", c =>
			{
				var ids = new JObject();
				foreach (var id in VkIds(c))
				{
					var friend = s.Players.Values.FirstOrDefault(p => p.VkId == id);
					ids[id] = new JObject { ["level"] = friend == null ? 1 : s.Level(friend), ["balloon"] = c.P.RequestedVkIds.Contains(id) ? 0 : 1 };
				}
				return Ok(new JObject
				{
					["requests"] = c.P.Requests, ["requestsForReward"] = c.C["social.requestsForReward"],
					["reward"] = c.C["social.requestReward"].DeepClone(), ["vkIds"] = ids,
				});
			});
			Lobby(app, s, "mobile/invite/reward", c =>
			{
				string id = c["vkId"];
				if (id == "" || !c.P.InvitedVkIds.Add(id)) return Refused("already invited");
				var reward = c.C["social.inviteReward"];
				GrantSocial(s, c.P, reward);
				return new JObject { ["balloon"] = 1, ["vkId"] = id, ["reward"] = reward.DeepClone() };
			});
			Lobby(app, s, "mobile/request/after-sent", c =>
			{
				// A request sent to a friend: counts towards the progress reward, and a friend who plays gets a gift.
				string id = c["vkId"];
				if (id == "" || !c.P.RequestedVkIds.Add(id)) return Refused("already requested");
				c.P.Requests++;
				foreach (var friend in s.Players.Values.Where(p => p.VkId == id && p != c.P))
					friend.Gifts.Add(new Gift { FromVkId = c.P.VkId, Reward = (JObject)c.C["social.giftReward"] });
				return Ok(PlayerData(s, c.P));
			});
			Lobby(app, s, "mobile/request/reward", c =>
			{
				int need = c.C.Int("social.requestsForReward");
				if (c.P.Requests < need) return Refused("not enough requests");
				c.P.Requests -= need;
				c.P.RequestedVkIds.Clear();
				var reward = c.C["social.requestReward"];
				GrantSocial(s, c.P, reward);
				return Ok(new JObject { ["balloon"] = 1, ["vkId"] = "", ["reward"] = reward.DeepClone() });
			});
			Lobby(app, s, "mobile/request/gift/notify", c =>
			{
				if (c.P.Gifts.Count == 0) return Refused("no gift");
				var gift = c.P.Gifts[0];
				c.P.Gifts.RemoveAt(0);
				GrantSocial(s, c.P, gift.Reward);
				return Ok(new JObject { ["balloon"] = 1, ["vkId"] = gift.FromVkId, ["reward"] = gift.Reward.DeepClone() });
			});
		}

		/// <summary>
		/// The VK web API's getProfiles (the client GETs it by a fixed host, which the Player points here):
		/// {"response":[{uid, first_name, last_name, photo_medium, photo_100}]} for the profiles of config vk.users.
		/// </summary>
		static void MapVkApi(WebApplication app, LobbyState s)
		{
			app.MapGet("/api.vkontakte.ru/method/getProfiles", (HttpRequest r) =>
			{
				var list = new JArray();
				foreach (var uid in r.Query["uid"].ToString().Split(',').Where(u => s.Config["vk.users." + u] != null))
				{
					var u = (JObject)s.Config["vk.users." + uid].DeepClone();
					u["uid"] = long.Parse(uid);
					u["photo_medium"] = s.BaseUrl + "static/vk/" + uid + "_medium.jpg";
					u["photo_100"] = s.BaseUrl + "static/vk/" + uid + "_100.jpg";
					list.Add(u);
				}
				var o = list.Count > 0 ? new JObject { ["response"] = list } : new JObject { ["error"] = new JObject { ["error_code"] = 113, ["error_msg"] = "Invalid user id" } };
				return Results.Text(o.ToString(Newtonsoft.Json.Formatting.None), "application/json");
			});
		}

		static string[] VkIds(Call c) => c["vkIds"] == "" ? new string[0] : JArray.Parse(c["vkIds"]).Select(t => t.ToString()).ToArray();

		/// <summary>A social reward {resources: {coins, diamonds}, boosters: {id: n}} added to the player.</summary>
		static void GrantSocial(LobbyState s, Player p, JToken reward) => s.Grant(p, new JObject
		{
			["coins"] = reward.SelectToken("resources.coins") ?? 0,
			["diamonds"] = reward.SelectToken("resources.diamonds") ?? 0,
			["items"] = reward["boosters"]?.DeepClone() ?? new JObject(),
		});
	}
}
