/*
 * Claims the reward from api/noob/reward and updates the player from the user object nested in the
 * answer.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class TakeRoundAwardRequest : BaseServerRequest<ServerRequestArgs> {

    public TakeRoundAwardRequest(ServerAPIMng serverApiManager) : base(serverApiManager) {

    }

    public void TakeRoundAward(Action<ServerRequestArgs> _callback) {
        SendRequest("api/noob/reward", GetBaseForm(), _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce) {
        try {
            Debug.Log(jsonResponce);
            JSONObject responce = new JSONObject(jsonResponce);
            // ParsePlayerData gets the user object rather than the top-level answer. When user is
            // missing, nothing is parsed but success is still reported.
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
