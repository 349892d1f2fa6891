/*
 * Asks the server to spin the roulette and reports the winning slot index and the reward id
 * through RouletteSpinServerRequestArgs.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class RouletteSpinRequest : BaseServerRequest<RouletteSpinServerRequestArgs>
{

    public RouletteSpinRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {
    }

    public void RequestWheelSpin(Action<RouletteSpinServerRequestArgs> _callback)
    {
        SendRequest("api/roulette/spin", GetBaseForm(), _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        JSONObject spinResult = new JSONObject(jsonResponce);
        // The presence of rewardIndex alone decides success. Without it, the answer is logged as
        // an error and reported with slot -1 and id -2.
        if (spinResult.HasField("rewardIndex"))
        {
            int slot = (int)spinResult.GetField("rewardIndex").n;
            // -2 stands for a reward id the answer did not give, either because reward is absent
            // or because it lacks an id. For example, {rewardIndex:3} yields slot 3 and id -2 with
            // isSuccess true.
            int id = -2;
            if (spinResult.HasField("reward"))
            {
                var reward = spinResult.GetField("reward");
                id = reward.HasField("id") ? (int)reward.GetField("id").n : -2;
            }
            CallCallback(new RouletteSpinServerRequestArgs(true, jsonResponce, slot, id));
        }
        else
        {
            Debug.LogError("#ERROR " + jsonResponce);
            CallCallback(new RouletteSpinServerRequestArgs(false, jsonResponce, -1, -2));
        }
    }
}
