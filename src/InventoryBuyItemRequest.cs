/*
 * Buys an inventory item through api/shop/buyItem, sending the bonus id cast to int and an amount.
 * The answer fails only when a success field is present and not 1; otherwise any returned amount
 * is stored in BonusAmounts under the bonus id, and then player data is refreshed.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

public class InventoryBuyItemRequest : BaseServerRequest<ServerRequestArgs>
{
	/// <summary>
	/// Remembered so the answer can key BonusAmounts by it; a later call before the answer replaces
	/// it.
	/// </summary>
	private long bonus;

	public InventoryBuyItemRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
	{
	}

	public void InventoryBuyItem(Action<ServerRequestArgs> _callback, long bonus, int amount)
	{
        this.bonus = bonus;
		WWWForm form = GetBaseForm ();
		form.AddField ("itemId", string.Format("{0}", (int)bonus));
		form.AddField ("amount", amount);

		SendRequest("api/shop/buyItem", form, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		Debug.Log("InventoryBuyItemRequest " + jsonResponce);
		JSONObject json = new JSONObject (jsonResponce);

		if (json.HasField ("success") && (int)json.GetField ("success").n != 1) 
		{
			Debug.LogError ("InventoryBuyItemRequest Fail");
			CallCallback (new ServerRequestArgs ());
			return;
		}

		if(json.HasField("amount"))
		{
			int amount = (int)json.GetField ("amount").n;
			if (Singleton<BonusConfigMng>.Instance.BonusAmounts.ContainsKey (bonus)) {
                Singleton<BonusConfigMng>.Instance.BonusAmounts [bonus] = amount;
			} else {
                Singleton<BonusConfigMng>.Instance.BonusAmounts.Add (bonus, amount);
			}
		}

		serverApiManager.ParsePlayerData (json);
		CallCallback (new ServerRequestArgs (true, jsonResponce));
	}
}
