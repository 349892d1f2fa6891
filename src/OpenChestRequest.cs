/*
 * Opens a chest by id through chests/open and, on success, turns the reply's alert object into a
 * ChestPrizeResultModel for the callback.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class OpenChestRequest : BaseServerRequest<OpenChestServerRequestArgs>
{
    public OpenChestRequest(ServerAPIMng serverApiManager) : base(serverApiManager) 
    {
    }

	public void OpenChest(string chestId,  Action<OpenChestServerRequestArgs> _callback=null)
    {
		WWWForm form = GetBaseForm();
		form.AddField("chestId", chestId);
		SendRequest("chests/open", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        Debug.Log("OpenChestRequest: " + jsonResponce);
        JSONObject json = new JSONObject(jsonResponce);

		// Both alert and success must be present and success must equal 1; otherwise a default
		// args object is returned.
		if (json.HasField("alert") && json.HasField("success") && (int)json.GetField("success").n == 1)
		{
			// alert is printed back to JSON text so Json.NET can deserialize it.
			ChestPrizeResultModel chestPrizeResult = JsonConvert.DeserializeObject<ChestPrizeResultModel>(json.GetField("alert").Print());
            CallCallback(new OpenChestServerRequestArgs(true, jsonResponce, chestPrizeResult));
			return;
		}

       CallCallback(new OpenChestServerRequestArgs());
    }
}
