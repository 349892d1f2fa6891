/*
 * Asks the server whether a friend gift is waiting and, if one is, stores it and may pop up the
 * gift window. The request has no callback, so all its effects happen in ParceServerAnswer.
 */
using System.Collections.Generic;
using UnityEngine;
using SDictionary = System.Collections.Generic.Dictionary<string, string>;

public class VKSocialOnCheckGiftRequest : BaseServerRequest<ServerRequestArgs>
{
    public VKSocialOnCheckGiftRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {
    }

    public void RequestVKSocialOnCheckGift()
    {
        SDictionary extraData = new SDictionary();
        extraData.Add("userId", Singleton<AppConfigManager>.Instance.serverUserId);
        extraData.Add("serverKey", Singleton<AppConfigManager>.Instance.serverKey);
        SendRequestEncode("mobile/request/gift/notify", extraData, null);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        Debug.Log("VKSocialOnCheckGiftRequest v_data " + jsonResponce);

        JSONObject responce = new JSONObject(jsonResponce);
        // Only success exactly 1 counts. Anything else, including a missing field, leaves
        // friendGiftModel unchanged and shows nothing.
        if (responce.HasField("success") && (int) responce.GetField("success").n == 1)
        {
            SocialFriendRequestPrizeModel requestPrizeModelmodel =
                Newtonsoft.Json.JsonConvert.DeserializeObject<SocialFriendRequestPrizeModel>(jsonResponce);
            Singleton<PlayerModelManager>.Instance.friendGiftModel = requestPrizeModelmodel;
            // The popup appears only when no window is open or the open one is StartGameWindow. A
            // gift that arrives on any other screen is stored without being shown.
            if (Singleton<UIManager>.Instance.curOpenedWindow == null ||
                Singleton<UIManager>.Instance.curOpenedWindow.GetType() == typeof(StartGameWindow))
            {
                Singleton<UIManager>.Instance.ShowPopup<FriendSendGiftWindow>();
            }
        }
    }
}
