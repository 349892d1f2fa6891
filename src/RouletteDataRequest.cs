/*
 * Loads the roulette wheel data from api/roulette and stores it as the player's rouletteModel in
 * PlayerModelManager.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class RouletteDataRequest : BaseServerRequest<RouletteServerRequestArgs>
{

    public RouletteDataRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {
    }

    public void RequestWheelData(Action<RouletteServerRequestArgs> _callback)
    {
        SendRequest("api/roulette", GetBaseForm(), _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        // A null result is reported as a default failure and leaves the stored model untouched.
        // Malformed JSON throws instead, since nothing here catches it.
        var rouletteModel = JsonConvert.DeserializeObject<RouletteModel>(jsonResponce);
        if (rouletteModel != null)
        {
            Singleton<PlayerModelManager>.Instance.rouletteModel = rouletteModel;
            CallCallback(new RouletteServerRequestArgs(true, jsonResponce));
        }
        else
        {
            CallCallback(new RouletteServerRequestArgs());
        }
    }
}
