/*
 * Fetches a salt through the encrypted mobile/getsalt call, sending only the identity fields the
 * base class adds.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GetSaltRequest : BaseServerRequest<GetSaltServerRequestArgs>
{
	public GetSaltRequest(ServerAPIMng manager) : base (manager)
	{
	}

	public void GetSalt(Action<GetSaltServerRequestArgs> _callback)
	{
		Dictionary<string, string> paramsDict = new Dictionary<string, string>();

		SendRequestEncode("mobile/getsalt", paramsDict, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		Debug.Log("GetSalt: " + jsonResponce);
		JSONObject json = new JSONObject (jsonResponce);

		// Success depends only on a salt field being present, not on any result code; otherwise
		// empty strings are reported.
		if(json.HasField("salt"))
		{
			CallCallback (new GetSaltServerRequestArgs (true, jsonResponce, json.GetField ("salt").str));
			return;
		}

		CallCallback (new GetSaltServerRequestArgs (false, string.Empty, string.Empty));
	}

}
