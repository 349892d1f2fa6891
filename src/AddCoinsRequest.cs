/*
 * Credits coins on the lobby server: the amount, type and salt go through the base class's
 * encrypted send to mobile/addcoins, and a reply whose result is 1 refreshes player data before
 * the callback gets a success.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class AddCoinsRequest : BaseServerRequest<ServerRequestArgs>
{
	public AddCoinsRequest(ServerAPIMng manager) : base (manager)
	{
	}

	public void RequestAddCoins(int coins, string type, string salt, Action<ServerRequestArgs> _callback=null)
	{
		Dictionary<string, string> paramsDict = new Dictionary<string, string>()
		{
			{"type", type},
			{"salt", salt},
			{"coins", string.Format("{0}", coins)},
		};
			
		SendRequestEncode("mobile/addcoins", paramsDict, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		Debug.Log("RequestAddCoins: " + jsonResponce);
		JSONObject json = new JSONObject (jsonResponce);

		// Any other result, 0 included, reports a default-constructed ServerRequestArgs and
		// applies nothing.
		if((int)json.GetField ("result").n != 1)
		{
			CallCallback (new ServerRequestArgs ());
			return;
		}

		serverApiManager.ParsePlayerData (json);

		CallCallback (new ServerRequestArgs (true, jsonResponce));
	}

}
