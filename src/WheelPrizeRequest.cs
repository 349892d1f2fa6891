/*
 * Collects a roulette prize by sending its type and id to api/roulette/collect, and reports any
 * answer as success without reading it.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class WheelPrizeRequest : BaseServerRequest<ServerRequestArgs>
{

    public WheelPrizeRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {
    }

    public void RequestWheelPrize(string type,string id, Action<ServerRequestArgs> _callback)
    {
        WWWForm form = GetBaseForm();
        form.AddField("type", type);
        form.AddField("id", id);
        SendRequest("api/roulette/collect", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        CallCallback(new ServerRequestArgs(true, jsonResponce));

    }
}
