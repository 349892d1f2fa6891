// Stand-in for the Facebook SDK 6.x entry points (FB, FacebookDelegate): no Facebook app on this device, so nobody signs in.
using System.Collections.Generic;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	public static bool IsLoggedIn { get { return false; } }
	public static string UserId { get { return string.Empty; } }

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Answer(callback);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Answer(callback);
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Answer(callback);
	}

	static void Answer(FacebookDelegate callback)
	{
		if (callback != null) Engine.Post(() => callback(new FBResult(string.Empty)));
	}
}
