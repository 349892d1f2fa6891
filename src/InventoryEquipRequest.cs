/*
 * Equips a bonus item into a pocket slot through api/inventory/equip, sending the id cast to int,
 * itemType item and the slot.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

public class InventoryEquipRequest : BaseServerRequest<ServerRequestArgs>
{
	public InventoryEquipRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
	{
	}

	public void InventoryEquip(Action<ServerRequestArgs> _callback, int slot, long bonus)
	{
		WWWForm form = GetBaseForm ();
		form.AddField ("itemId", string.Format("{0}", (int)bonus));
		form.AddField ("itemType", "item");
		form.AddField ("pocket", slot);

		SendRequest("api/inventory/equip", form, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		Debug.Log(jsonResponce);
		JSONObject json = new JSONObject (jsonResponce);

		// A missing success field counts as failure, as does any value other than 1; nothing else
		// in the reply is applied.
		bool success = json.HasField("success") && (int)json.GetField("success").n == 1;

		CallCallback (new ServerRequestArgs (success, jsonResponce));
	}
}
