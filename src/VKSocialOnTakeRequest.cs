/*
 * Collects the outcome of one VK invite or request for a single VK id. The type is stored in _type
 * when sending and selects both the endpoint and how the answer is read. An invite answer with a
 * reward becomes friendRequestPrizeModel, while other answers with success 1 update the player
 * data instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SDictionary = System.Collections.Generic.Dictionary<string, string>;

public class VKSocialOnTakeRequest : BaseServerRequest<ServerRequestArgs>
{
    private SocialRequestWindow.RequestType _type;
    public VKSocialOnTakeRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {
    }

    public void RequestVKSocialOnTake(SocialRequestWindow.RequestType type, String id, Action<ServerRequestArgs> _callback = null)
    {
        _type = type;
        Debug.Log("RequestVKSocialOnTakeId: " + id);

        SDictionary extraData = new SDictionary();
        extraData.Add("userId",  Singleton<AppConfigManager>.Instance.serverUserId);
        extraData.Add("serverKey", Singleton<AppConfigManager>.Instance.serverKey);
        extraData.Add("vkId", id);

        // invite goes to mobile/invite/reward, and every other type goes to
        // mobile/request/after-sent.
        SendRequestEncode(type == SocialRequestWindow.RequestType.invite ? "mobile/invite/reward" : "mobile/request/after-sent", extraData, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        Debug.Log("RequestVKSocialOnTake v_data " + jsonResponce);
        JSONObject responce = new JSONObject(jsonResponce);
        // The checks run in order. An invite answer with reward takes the first branch even if
        // success is 1, so its player data is not parsed. For any other type only success matters:
        // a request answer {reward:..., success:1} goes to ParsePlayerData.
        if (_type == SocialRequestWindow.RequestType.invite && responce.HasField("reward"))
        {
            SocialFriendRequestPrizeModel requestPrizeModelmodel = Newtonsoft.Json.JsonConvert.DeserializeObject<SocialFriendRequestPrizeModel>(jsonResponce);
            Singleton<PlayerModelManager>.Instance.friendRequestPrizeModel = requestPrizeModelmodel;
            CallCallback(new ServerRequestArgs(true, jsonResponce));
        }
        else if (responce.HasField("success") && (int)responce.GetField("success").n == 1)
        {
            serverApiManager.ParsePlayerData(responce);
            CallCallback(new ServerRequestArgs(true, jsonResponce));
        }
        else
        {
            // Anything else gets a default failed result, including an invite answer with neither
            // reward nor success 1.
            CallCallback(new ServerRequestArgs());
        }
    }
}
