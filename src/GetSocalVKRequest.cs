/*
 * Handles a social connection. GetAndHandleSocalVK fills a form with platform, app, locale,
 * version, the social user id and the access token and secret from PlayerProfile, then calls the
 * callback at once with success and an empty string. ParceServerAnswer reads three lists from a
 * reply, like, repost and joingroups, and passes each entry to NativeManager before reporting
 * success.
 */
using System;
using UnityEngine;

public class GetSocalVKRequest : BaseServerRequest<ServerRequestArgs>
{
	public GetSocalVKRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
	{
	}

	public void GetAndHandleSocalVK(Action<ServerRequestArgs> _callback = null, bool joinGroup = false)
	{
		WWWForm form = new WWWForm();

		form.AddField("platform", NativeManager.GetPlatformStringIdentity());
		form.AddField("app", "yummy");
		form.AddField("locale", Singleton<AppConfigManager>.Instance.GetLocaleString());
		form.AddField("social", "vk");
		form.AddField("version", Singleton<AppConfigManager>.Instance.AppVersion);
		form.AddField("socialId", PlayerProfile.GetVKUserId());
		form.AddField("vkMobileAccessToken", PlayerProfile.GetVKToken());
		form.AddField("vkMobileAccessSecret", PlayerProfile.GetVKSecret());

		string URL = !joinGroup ? Singleton<AppConfigManager>.Instance.SocialRequestVKConnectURL : Singleton<AppConfigManager>.Instance.SocialRequestVKJoinGroupURL;
        if(_callback != null)
        {
            _callback(new ServerRequestArgs(true,String.Empty));
        }
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		JSONObject json = new JSONObject(jsonResponce);

		// Each like entry supplies item_id, type and owner_id as strings, passed to vkLikeItem in
		// that order.
		foreach (JSONObject j in json.GetField("like").list)
		{
			string type = j.GetField("type").str;
			string ownerId = j.GetField("owner_id").str;
			string itemId = j.GetField ("item_id").str;

			NativeManager.vkLikeItem(itemId, type, ownerId);

		}

		// Repost and join-group entries are plain strings.
		foreach (JSONObject j in json.GetField("repost").list)
		{
			NativeManager.vkRepostItem (j.str);
		}

		foreach (JSONObject j in json.GetField("joingroups").list)
		{
			NativeManager.vkJoinGroup(j.str);
		}

		CallCallback(new ServerRequestArgs(true, jsonResponce));
	}
}
