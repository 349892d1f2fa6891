// Stand-in for the game's lobby server: inventory (boosters, pockets), hats, ties and avatar packs.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static partial class Endpoints
	{
		static void MapShop(WebApplication app, LobbyState s)
		{
			Lobby(app, s, "api/inventory", c => Inventory(c));
			Lobby(app, s, "api/inventory/equip", c =>
			{
				if (c["itemType"] == "hat")
				{
					// "0" takes the hat off; any other hat must be owned.
					if (c["itemId"] != "0" && !c.P.Hats.ContainsKey(c["itemId"])) return Refused("hat not owned");
					c.P.Hat = c.Int("itemId");
					return Ok();
				}
				int item = c.Int("itemId"), pocket = c.Int("pocket") - 1;
				if (pocket < 0 || pocket >= c.P.OpenPockets || c.P.Items.GetValueOrDefault(item) <= 0) return Refused("can't equip");
				// A booster sits in one pocket only.
				foreach (var k in c.P.PocketItems.Where(kv => kv.Value == item).Select(kv => kv.Key).ToList()) c.P.PocketItems.Remove(k);
				c.P.PocketItems[pocket] = item;
				return Ok();
			});
			Lobby(app, s, "api/inventory/buyPocket", c =>
			{
				// Opens the next closed pocket, at its level and price.
				var pockets = (JArray)c.C["inventory.pockets"];
				if (c.P.OpenPockets >= pockets.Count) return Refused("all pockets open");
				var next = pockets[c.P.OpenPockets];
				if (s.Level(c.P) < (next.Value<int?>("level") ?? 0) || !Pay(c.P, PriceOf(next["price"]))) return Refused("can't buy pocket");
				c.P.OpenPockets++;
				return Ok(PlayerData(s, c.P));
			});
			Lobby(app, s, "api/shop/buyItem", c =>
			{
				int id = c.Int("itemId"), amount = c.Int("amount");
				var item = c.C["inventory.items"].FirstOrDefault(i => (int)i["id"] == id);
				if (item == null || amount <= 0 || (item.Value<int?>("soldOut") ?? 0) != 0) return Refused("not on sale");
				if (s.Level(c.P) < (item.Value<int?>("level") ?? 0) || !Pay(c.P, item["price"], amount)) return Refused("can't buy");
				c.P.Items[id] = c.P.Items.GetValueOrDefault(id) + amount;
				var o = Ok(new JObject { ["amount"] = c.P.Items[id] });
				o.Merge(PlayerData(s, c.P));
				return o;
			});
			Lobby(app, s, "api/shop/buyAvatarsPack", c =>
			{
				var pack = c.C["configurations.avatarPacks"][c["pack"]];
				if (pack == null || !int.TryParse(c["pack"], out var packId) || c.P.SkinPacks.Contains(c["pack"]) || (bool)pack["isVip"] || (bool)pack["isOpen"])
					return Refused("not for sale");
				if (!Pay(c.P, pack["price"])) return Refused("can't afford");
				c.P.SkinPacks.Add(c["pack"]);
				var o = Ok(new JObject { ["pack"] = packId });
				o.Merge(PlayerData(s, c.P));
				return o;
			});
			Lobby(app, s, "ties/upgrade", c =>
			{
				// With no tie worn tieId is the tie to take (the first of branch 1); else it is the worn tie, upgraded to its upgradeTo.
				var ties = (JObject)c.C["configurations.ties"];
				string id = c.P.Tie == 0 ? c["tieId"] : ties[c.P.Tie.ToString()]?["upgradeTo"]?.ToString();
				var fail = new JObject { ["success"] = false, ["tieId"] = c["tieId"] };
				bool chain = c.P.Tie == 0 ? id == FirstTieOfBranch(ties, 1) : c["tieId"] == c.P.Tie.ToString();
				var tie = id == null ? null : ties[id];
				if (!chain || tie == null) return fail;
				var price = tie["price"] is JObject pr && pr.Count > 0 ? pr : tie["upgradePrice"];
				if (!Pay(c.P, price)) return fail;
				if (!c.P.Ties.Contains(id)) c.P.Ties.Add(id);
				c.P.Tie = int.Parse(id);
				// "tie" here is the definition (JsonUtility reads it), not the worn id: the client marks tieId worn after the player data.
				var o = PlayerData(s, c.P);
				o["success"] = true;
				o["tieId"] = id;
				o["tie"] = tie.DeepClone();
				return o;
			});
		}

		static JObject Inventory(Call c)
		{
			var items = new JArray(c.C["inventory.items"].Select(i =>
			{
				var o = (JObject)i.DeepClone();
				o["amount"] = c.P.Items.GetValueOrDefault((int)i["id"]);
				return o;
			}));
			var pockets = new JArray(c.C["inventory.pockets"].Select((pk, n) =>
			{
				var o = (JObject)pk.DeepClone();
				if (c.P.PocketItems.TryGetValue(n, out var item)) o["item"] = new JObject { ["id"] = item };
				return o;
			}));
			return new JObject { ["items"] = items, ["maxPocket"] = c.P.OpenPockets, ["pockets"] = pockets };
		}

		/// <summary>Pocket prices are sent as strings (the client int.Parses them): back to numbers for paying.</summary>
		static JObject PriceOf(JToken price) =>
			price is JObject o ? new JObject(o.Properties().Select(p => new JProperty(p.Name, int.Parse(p.Value.ToString())))) : null;

		/// <summary>As the client's definitions read it: the tie of the branch no other tie upgrades to.</summary>
		static string FirstTieOfBranch(JObject ties, int branch) =>
			ties.Properties().FirstOrDefault(t => (int?)t.Value["branch"] == branch && !ties.Properties().Any(o => o.Value["upgradeTo"]?.ToString() == t.Name))?.Name;
	}
}
