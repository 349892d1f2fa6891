/*
 * Unlocks a chest by posting its id to chests/unlock. On success, a returned chest object updates
 * the chests model, and its numeric id goes to the callback as a string.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class UnlockChestRequest : BaseServerRequest<UnlockChestServerRequestArgs>
{
    public UnlockChestRequest(ServerAPIMng serverApiManager) : base(serverApiManager) {}

	public void UnlockChest( string _chestId, Action<UnlockChestServerRequestArgs> _callback = null)
    {
		WWWForm form = GetBaseForm();
		form.AddField("chestId", _chestId);

		SendRequest("chests/unlock", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        Debug.Log("UnlockChestRequest: " + jsonResponce);
        JSONObject json = new JSONObject(jsonResponce);

		bool isSuccess = json.HasField("success") && (int)json.GetField("success").n == 1;
		if (isSuccess)
		{
			if (json.HasField("chest"))
				Singleton<PlayerModelManager>.Instance.chestsModel.UpdateUserChest(json.GetField("chest").Print ());
			
			// The id is read as a number and formatted with ToString, so 12 gives "12"; with no
			// chest field the id is null.
			CallCallback(new UnlockChestServerRequestArgs(isSuccess, jsonResponce, json.HasField("chest") ? json.GetField("chest").GetField("id").n.ToString() : null));
		} else {
			CallCallback(new UnlockChestServerRequestArgs());
		}
    }
}
