/*
 * Sends the device's push token to the server once both a token and a server user id exist, and
 * reports any answer as success.
 */
using System;
using UnityEngine;

public class PushTokenRequest : BaseServerRequest<ServerRequestArgs> {

    public PushTokenRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {

    }

    public void RequestSendPushToken(Action<ServerRequestArgs> _callback = null, bool force = false) {
        // If either value is empty, nothing is sent and the callback is never called, not even
        // with a failed result.
        if (string.IsNullOrEmpty(PlayerProfile.GetPushToken()) || string.IsNullOrEmpty(Singleton<AppConfigManager>.Instance.serverUserId))
        {
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("deviceId", DeviceId.GetId());
        form.AddField("platform", NativeManager.GetPlatformStringIdentity());
        form.AddField("token", PlayerProfile.GetPushToken());
        form.AddField("serverKey", Singleton<AppConfigManager>.Instance.serverKey);
        form.AddField("userId", Singleton<AppConfigManager>.Instance.serverUserId);
        SendRequest("/mobile/device/token", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        // The answer is logged and passed on as success without any parsing.
        Debug.Log(" Login  " + jsonResponce);
        CallCallback(new ServerRequestArgs(true, jsonResponce));
    }
}
