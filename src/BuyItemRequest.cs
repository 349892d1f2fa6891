/*
 * Buys an item through the encrypted mobile/buy call, sending the enum member's name as type along
 * with the item string. A reply with result 1 refreshes player data and reports its hat field as
 * an int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuyItemRequest : BaseServerRequest<BuyItemServerRequestArgs>
{
	/// <summary>
	/// The member name, here vip, is the type string sent.
	/// </summary>
	public enum BuyItemTypes
	{
		vip,
	}

	public BuyItemRequest(ServerAPIMng manager) : base (manager)
	{
	}

	public void RequestBuyItem(BuyItemTypes type_, string item_, Action<BuyItemServerRequestArgs> _callback=null)
	{
		Dictionary<string, string> paramsDict = new Dictionary<string, string>()
		{
			{"type", type_.ToString()},
			{"item", item_},
		};

		SendRequestEncode("mobile/buy", paramsDict, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		Debug.Log("RequestBuyItem: " + jsonResponce);
		JSONObject json = new JSONObject (jsonResponce);
		if((int)json.GetField ("result").n != 1)
		{
			CallCallback (new BuyItemServerRequestArgs ());
			return;
		}

		serverApiManager.ParsePlayerData (json);

		// Stays 0 when the reply has no hat field.
		int hat = 0;
		if (json.HasField ("hat")) {
			hat = (int)json.GetField ("hat").n;
		}
		CallCallback (new BuyItemServerRequestArgs (true, jsonResponce, hat));
	}

}
