/*
 * Claims the VK social bonus by sending the stored VK credentials through SendRequestEncode with
 * no callback. On any answer it starts a full sync, so the refreshed player state arrives through
 * SyncServerRequest rather than through this request.
 */
using System.Collections.Generic;
using UnityEngine;
using SDictionary = System.Collections.Generic.Dictionary<string, string>;

public class SocialBonusRequest : BaseServerRequest<ServerRequestArgs>
{
    public SocialBonusRequest(ServerAPIMng serverAPIMng) : base(serverAPIMng)
    {
    }

    public void RequestSocialBonus()
    {
        SDictionary extraData = new SDictionary();
        extraData.Add("vkId", PlayerProfile.GetVKUserId());
        extraData.Add("vkMobileAccessToken", PlayerProfile.GetVKToken());
        extraData.Add("vkMobileAccessSecret", PlayerProfile.GetVKSecret());
        extraData.Add("vkCityId", PlayerProfile.GetVKCity());
        SendRequestEncode("mobile/gotvkbonus", extraData, null);
    }

    protected override void ParceServerAnswer(string jsonResponce)
    {
        // The answer body is not read; whatever it contains, a sync is started through the
        // ServerAPIMng singleton.
        Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer();
    }
}
