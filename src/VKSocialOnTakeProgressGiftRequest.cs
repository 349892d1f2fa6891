/*
 * Claims the reward for friend-request progress from mobile/request/reward and stores the prize in
 * the friendRequestPrizeModel of PlayerModelManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SDictionary = System.Collections.Generic.Dictionary<string, string>;

public class VKSocialOnTakeProgressGiftRequest : BaseServerRequest<ServerRequestArgs>
{
    public VKSocialOnTakeProgressGiftRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {

    }
    public void RequestVKSocialOnTakeProgressGift(Action<ServerRequestArgs> _callback)
    {
        SDictionary extraData = new SDictionary();
        extraData.Add("userId",  Singleton<AppConfigManager>.Instance.serverUserId);
        extraData.Add("serverKey", Singleton<AppConfigManager>.Instance.serverKey);
        SendRequestEncode("mobile/request/reward", extraData, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        Debug.Log("VKSocialOnTakeProgressGiftRequest v_data " + jsonResponce);
        JSONObject responce = new JSONObject(jsonResponce);
        // Either a reward field or success equal to 1 counts as success. For example, {success:0,
        // reward:{...}} still succeeds because reward is present. Otherwise a default failed
        // result is sent and the stored prize model is left as it was.
        if (responce.HasField("reward") || (responce.HasField("success") && (int)responce.GetField("success").n == 1))
        {
            SocialFriendRequestPrizeModel requestPrizeModelmodel = Newtonsoft.Json.JsonConvert.DeserializeObject<SocialFriendRequestPrizeModel>(jsonResponce);
            Singleton<PlayerModelManager>.Instance.friendRequestPrizeModel = requestPrizeModelmodel;
            CallCallback(new ServerRequestArgs(true, jsonResponce));
        }
        else
        {
            CallCallback(new ServerRequestArgs());
        }
    }
}
