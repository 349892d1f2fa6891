/*
 * Reports VK invite or request progress for a list of VK ids and stores the answer as the matching
 * friend model in PlayerModelManager. The request type picks the endpoint and is kept in _type, so
 * that ParceServerAnswer knows which model to fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SDictionary = System.Collections.Generic.Dictionary<string, string>;

public class VKSocialInviteRequest : BaseServerRequest<ServerRequestArgs>
{
	/// <summary>
	/// Holds the type given to the most recent RequestVKSocialInvite call; ParceServerAnswer reads
	/// it.
	/// </summary>
	private SocialRequestWindow.RequestType _type;
	public VKSocialInviteRequest(ServerAPIMng serverApiManager) : base(serverApiManager)
	{

	}
	public void RequestVKSocialInvite(SocialRequestWindow.RequestType type, String ids, Action<ServerRequestArgs> _callback)
	{
		_type = type;
		SDictionary extraData = new SDictionary();
		extraData.Add("userId", Singleton<AppConfigManager>.Instance.serverUserId);
		extraData.Add("serverKey", Singleton<AppConfigManager>.Instance.serverKey);
		extraData.Add("vkIds", ids);
		// invite goes to mobile/invite/progress, and every other type goes to
		// mobile/request/progress.
		SendRequestEncode(type == SocialRequestWindow.RequestType.invite ? "mobile/invite/progress" : "mobile/request/progress", extraData, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
        Debug.Log("RequestVKSocialInvite v_data " + jsonResponce);
	    // The success rules differ by type. An invite answer succeeds whenever it deserializes,
	    // while a request answer also needs success equal to 1. If _type is neither value, no
	    // callback is made.
	    if (_type == SocialRequestWindow.RequestType.invite)
	    {
		    Singleton<PlayerModelManager>.Instance.friendInviteModel =
			    Newtonsoft.Json.JsonConvert.DeserializeObject<FriendInviteModel>(jsonResponce);
		    var success = (Singleton<PlayerModelManager>.Instance.friendInviteModel != null);
			CallCallback(new ServerRequestArgs(success, jsonResponce));
	    }
	    if (_type == SocialRequestWindow.RequestType.request)
	    {
		    Singleton<PlayerModelManager>.Instance.friendRequestModel =
			    Newtonsoft.Json.JsonConvert.DeserializeObject<FriendRequestModel>(jsonResponce);
		    var success = Singleton<PlayerModelManager>.Instance.friendRequestModel != null && Singleton<PlayerModelManager>.Instance.friendRequestModel.success == 1;
			CallCallback(new ServerRequestArgs(success, jsonResponce));
	    }

	}

	
}
