/*
 * Buys an inventory pocket by posting only the base form to api/inventory/buyPocket.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class InventoryBuyPocketRequest : BaseServerRequest<ServerRequestArgs>
{
	public InventoryBuyPocketRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
	{
	}

	public void InventoryBuyPocket(Action<ServerRequestArgs> _callback)
	{
		WWWForm form = GetBaseForm ();

		SendRequest("api/inventory/buyPocket", form, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		Debug.Log(jsonResponce);
		JSONObject json = new JSONObject (jsonResponce);

		// Player data is refreshed before success is checked, so the refresh runs even when the
		// reply reports failure.
		serverApiManager.ParsePlayerData (json);

		bool success = json.HasField("success") && (int)json.GetField("success").n == 1;

		CallCallback (new ServerRequestArgs (success, jsonResponce));
	}
}
