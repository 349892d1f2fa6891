/*
 * Posts a chest id to /chests/pending and reports success only when the reply's success field is
 * 1; nothing from the reply is applied locally.
 */
using System;
using UnityEngine;

public class PendingChestRequest: BaseServerRequest<ServerRequestArgs>
{
    public PendingChestRequest(ServerAPIMng serverApiManager) : base(serverApiManager) 
    {
    }

	public void PendingChest(string chestId,  Action<ServerRequestArgs> _callback=null)
    {
		WWWForm form = GetBaseForm();
		form.AddField("chestId", chestId);

		// The path begins with a slash and is appended as written to lobbyServerURL.
		SendRequest("/chests/pending", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        Debug.Log("PendingChestRequest: " + jsonResponce);
        JSONObject json = new JSONObject(jsonResponce);

		if (json.HasField("success") && (int)json.GetField("success").n == 1)
        {
            CallCallback(new ServerRequestArgs(true, jsonResponce));
            return;
        }

       CallCallback(new ServerRequestArgs());
    }
}
