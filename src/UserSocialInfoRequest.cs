/*
 * Posts a VK user id, access token, secret and platform to the separate USER_SOCIAL_INFO_URL
 * through SendRequestCustomServer. There is no callback, and the answer is dropped.
 */
using UnityEngine;
using UnityEngine.Networking;

public class UserSocialInfoRequest : BaseServerRequest<ServerRequestArgs> {
    public UserSocialInfoRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
    {
    }

    public void SendUserSocialUserIdAndToken(string userId_, string token_, string secret_)
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("vkId", userId_);
        wwwForm.AddField("accessToken", token_);
        wwwForm.AddField("accessSecret", secret_);
        wwwForm.AddField("platform", NativeManager.GetPlatformStringIdentity());
        SendRequestCustomServer(Singleton<AppConfigManager>.Instance.USER_SOCIAL_INFO_URL, wwwForm, null);
    }

    protected override void ParceServerAnswer(string jsonResponce) {}
}
