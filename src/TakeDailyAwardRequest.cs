/*
 * Claims the daily online reward from api/online/reward and, when the answer carries a user
 * object, hands that object to ServerAPIMng.ParsePlayerData.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class TakeDailyAwardRequest : BaseServerRequest<ServerRequestArgs> {

    public TakeDailyAwardRequest(ServerAPIMng serverApiManager) : base(serverApiManager) {

    }

    public void TakeDailyAward(Action<ServerRequestArgs> _callback) {
        SendRequest("api/online/reward", GetBaseForm(), _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce) {
        try {
            Debug.Log(jsonResponce);
            JSONObject responce = new JSONObject(jsonResponce);
            // Only the nested user object is parsed, not the whole answer. An answer without user
            // is still reported as success.
            if (responce.HasField("user"))
            {
                serverApiManager.ParsePlayerData(responce.GetField("user"));
            }
        }
        catch(Exception ex) {
            Debug.LogException(ex);
            CallCallback(new ServerRequestArgs());
        }

        CallCallback(new ServerRequestArgs(true, jsonResponce));
    }
}
