/*
 * Bridges the game to a native Android class through static JNI calls, and handles replies in
 * public instance methods that take one string. Outgoing calls are skipped, or return a fixed
 * fallback, while the class handle is null. Several requests park a callback in a static field
 * that the matching reply method later invokes. Reply strings pack several values joined by '&&&'
 * or '&'. VK actions record a numeric code, so an error reply can tell the UI which action failed.
 */
using System;
using UnityEngine;

public class NativeManager : Singleton<NativeManager> {
	/// <summary>
	/// Creates the class handle as soon as the singleton wakes, so static calls made afterward
	/// reach native code; also keeps the screen from sleeping.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		InitJavaClass();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// Shared static handle; while it is null every wrapper below falls back to string.Empty, a
	/// fixed bool, or no call at all.
	/// </summary>
	private static AndroidJavaClass androidNativeClass = null;
	void InitJavaClass() {
		if (androidNativeClass == null) {
			// Attaches the current thread to the JVM before the first JNI lookup; this runs once,
			// because the handle is cached afterward.
			AndroidJNI.AttachCurrentThread ();
			androidNativeClass = new AndroidJavaClass ("com.valdafen.yummywars.GameInterface");
		}
	}


	public static string GetPlatformStringIdentity() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return "ios";
		} else {
			return "android";
		}
	}


	/// <summary>
	/// Without a handle the result is string.Empty rather than the input.
	/// </summary>
	public static string GetAESDecode(string t) {
		if (androidNativeClass != null) {
			return androidNativeClass.CallStatic<string>("Recieve_AESDecode", t);
		} else {
			return string.Empty;
		}
	}

	public static string GetAESEncode(string t) {
		if (androidNativeClass != null) {
			return androidNativeClass.CallStatic<string>("Recieve_AESEncode", t);
		} else {
			return string.Empty;
		}
	}


	/// <summary>
	/// Reports online when no handle exists.
	/// </summary>
	public static bool GetIsOnline() {
		if (androidNativeClass != null) {
			return androidNativeClass.CallStatic<bool>("Recieve_IsOnline");
		} else {
			return true;
		}
	}


	public static void HideSpashScreen() {
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_HideSplashScreens");
		}
	}

	public static void WhatsAppShare(string desc) {
		Debug.Log ("Whazzup : " + desc);
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic ("Recieve_WhatsAppShare", desc);
		}
	}

	/// <summary>
	/// Codes 1 through 8 tag the last VK request (post, auth check, login, join, like, repost,
	/// friends list, invite); vkCallback passes the code along with the error notification.
	/// </summary>
	static int LastVkActionCode = -1;
	public static void VKPostWall(string msg, string attach, int fr_ = -1) {
		LastVkActionCode = 1;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic ("Recieve_VkPostWall", msg, attach, fr_);
		}
	}

	/// <summary>
	/// Re-runs InitJavaClass so the handle exists even if Awake has not run yet; reports true when
	/// no handle exists.
	/// </summary>
	public bool VKIsAuthed() {
		LastVkActionCode = 2;
		InitJavaClass();
		if (androidNativeClass != null) {
			return androidNativeClass.CallStatic<bool>("Recieve_VkIsAuth");
		} else {
			return true;
		}
	}

	public static void VKLogin() {
		LastVkActionCode = 3;
		// Goes through the singleton instance because InitJavaClass is an instance method.
		Singleton<NativeManager>.Instance.InitJavaClass();
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VkLogin");
		}
	}

	/// <summary>
	/// Unknown messages are ignored. An error hides the loading popup and reports failure both as
	/// auth false and as an error message, whichever request caused it.
	/// </summary>
	public void vkCallback(string msg) {
		Debug.Log ("vkCallback " + msg);
		switch (msg) {
		case "error":
			Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
			Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.vkError, new object[] { LastVkActionCode });

			SocialManager.OnSocialAuth(false);
			SocialManager.OnSocialMsg(SocialManager.SocialMsgType.error);
			break;
		case "post-ok": 
			Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.vkPostingOk, null);
			SocialManager.OnSocialMsg(SocialManager.SocialMsgType.postOk);
			break;
		case "auth-ok": 
			SocialManager.OnSocialAuth(true);
			SocialManager.OnSocialMsg(SocialManager.SocialMsgType.authOk);
			break;
		}
	}

	public void vkSetNickName(string nameAndCity) {
		// Expects exactly 'name&&&city'; e.g. 'A&&&B' gives name A and city B, while a value
		// containing a second '&&&' splits into three parts and is dropped.
		string[] ps = nameAndCity.Split (new string[]{ "&&&" }, StringSplitOptions.None);
		if (ps.Length != 2) {
			Debug.Log ("vkSetUserId.IncorrentString: " + nameAndCity);
			return;
		}
		string name = ps [0];
		string city = ps [1];
		Debug.Log ("vkSetNickName." + name);
		Debug.Log ("vkSetCity." + city);
			// The name is stored as both the social and the last player name and set on the user
			// model, then a server sync is started so the new values are sent.
			PlayerProfile.SetSocialPlayerName (name);
		PlayerProfile.SetLastPlayerName (name);
		PlayerProfile.SetVKCity (city);

			Singleton<PlayerModelManager>.Instance.userInfoModel.SetUserName (name);

			Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer ();
	}

	/// <summary>
	/// Expects 'id&amp;&amp;&amp;token&amp;&amp;&amp;secret'; all three are stored locally before
	/// the server requests are made, then SocialManager is notified of the login.
	/// </summary>
	public void vkSetUserId(string idAndToken) {
		string[] ps = idAndToken.Split (new string[]{ "&&&" }, StringSplitOptions.None);
		if (ps.Length != 3) {
			Debug.Log ("vkSetUserId.IncorrentString: " + idAndToken);
			return;
		}

		PlayerProfile.SetVKUserId (ps [0]);
		PlayerProfile.SetVKToken (ps [1]);
		PlayerProfile.SetVKSecret ( ps [2]);

		Singleton<ServerAPIMng>.Instance.userSocialInfoRequest.SendUserSocialUserIdAndToken (ps[0], ps[1], ps[2]);
		Singleton<ServerAPIMng>.Instance.socialBonusRequest.RequestSocialBonus ();
		Singleton<ServerAPIMng>.Instance.getSocalVKRequest.GetAndHandleSocalVK ();
		Singleton<SocialManager>.Instance.OnVkLoggined ();
	}

	public static void vkJoinGroup(string id_) {
		LastVkActionCode = 4;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VkJoinGroup", id_);
		}
	}

	public static void vkExit() {
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VkExit");
		}
	}

	private static Action<bool> _checkGroupResultCallback = null;

	/// <summary>
	/// Only one membership check can be pending; a new call replaces the stored callback.
	/// </summary>
	public static void vkCheckMemberGroup(string id_, Action<bool> call) {
		_checkGroupResultCallback = call;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic ("Recieve_VkCheckMemberGroup", id_);
		}
	}

	public void vkCheckGroupResult(string d) {
		// Only the exact string '1' counts as a member, and null or any other value gives false.
		// The callback is cleared after firing, so a duplicate reply is ignored.
		bool r = d != null && d.Equals ("1");
		if (_checkGroupResultCallback != null) {
			_checkGroupResultCallback (r);
			_checkGroupResultCallback = null;
		}
	}

	public static void vkLikeItem(string id_, string type_, string owner_) {
		LastVkActionCode = 5;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VkLikeItem", id_, type_, owner_);
		}
	}

	public static void vkRepostItem(string id_) {
		LastVkActionCode = 6;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VkRepostItem", id_);
		}
	}

	public static void vkGetFriendsList() {
		LastVkActionCode = 7;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VKGetFriendsList");
		}
	}


	public static void vkInviteFriends(string u_, string pt_, string pa_, string mt_, string ma_, int _wf, int _mf) {
		LastVkActionCode = 8;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VKInviteFriends", u_, pt_, pa_, mt_, ma_, _wf, _mf);
		}
	}


	public void vkInvitibleFriends(string json_) {
		SocialManager.OnVKFriendsListGetted(json_);
	}

	public static bool vkAppInstalledFromCatalog() {
		if (androidNativeClass != null) {
			return androidNativeClass.CallStatic<bool>("Recieve_VKAppInstalledFromCalatalog");
		} else {
			return false;
		}
	}

	/// <summary>
	/// Unlike the group-check and best-host callbacks, this one and _vkSendRequestCallback stay set
	/// after firing, so a repeated reply calls the same delegate again.
	/// </summary>
	static Action<bool, string> _vkGetRequestFriendsCallback = null;
	public void vkRequestFriendsListFail(string void_) {
		if (_vkGetRequestFriendsCallback != null) {
			_vkGetRequestFriendsCallback (false, string.Empty);
		}
	}


	static Action<bool, int> _vkSendRequestCallback = null;

	public void vkRequestFriend(string result) {
		Debug.Log ("vkRequestFriend " + result);
		// Reply format is 'flag&count', with flag '1' meaning success; e.g. '1&3' reports true and
		// 3. Any other part count reports only the flag, with 0.
		string[] allargs = result.Split(new char[]{'&'});
		if (_vkSendRequestCallback != null) {
			if (allargs.Length == 2) {
				Debug.Log ("vkRequestFriend _vkSendRequestCallback " + allargs [0] + "/" + allargs [1]);
				_vkSendRequestCallback (allargs [0] == "1", int.Parse(allargs [1]));
			} else {
				Debug.Log ("vkRequestFriend _vkSendRequestCallback " + allargs [0]);
				_vkSendRequestCallback (allargs [0] == "1", 0);
			}
		}
	}


	public void vkRequestFriendsList(string json_) {
		if (_vkGetRequestFriendsCallback != null) {
			_vkGetRequestFriendsCallback (true, json_);
		}
	}

	/// <summary>
	/// Stores the callback before the native call; with no handle it stays set and no reply
	/// arrives.
	/// </summary>
	public static void vkSendRequest(string friend_, string text_, string action_, Action<bool, int> callback_) {
		_vkSendRequestCallback = callback_;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VkSendRequest", friend_, text_, action_);
		}
	}

	public static void vkGetRequestFriends(string type_, Action<bool, string> callback_) {
		_vkGetRequestFriendsCallback = callback_;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_VkGetRequestFriends", type_);
		}
	}



	public static void ShowMarketPage() {
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic ("Recieve_ShowMarketPage");
		}
	}

	/// <summary>
	/// Sends the device id along with the product id to the native purchase call.
	/// </summary>
	public static void MakeInnap(string productId) {
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_InnapBuy", productId, DeviceId.GetId());
		}
	}

	public void InnapPurchaseSucceded(string id_) {
		InnapMng.OnPurchaseSucceded (id_);
	}

	/// <summary>
	/// Restored purchases go through the same success handler as new ones.
	/// </summary>
	public void InnapPurchaseRestored(string id_) {
		InnapMng.OnPurchaseSucceded (id_);
	}

	public void InnapPurchaseFailed(string id_) {
		InnapMng.OnPurchaseFailed (id_);
	}
	public void InnapPurchaseGettedPrice(string d_) {
		// Expects two parts joined by '&&&', passed on as the two price arguments; other shapes
		// are ignored.
		string[] dds = d_.Split (new string[] { "&&&" }, StringSplitOptions.None);
		if (dds.Length != 2) {
			return;
		}
		InnapMng.OnPurchaseGettedPrice (dds [0], dds [1]);
	}

	public static void InnapRestorePurchase() {
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_InnapRestorePurchases");
		}
	}

	public static void SheduleLocalNotification(string id_, string title_, string text_, string time_, bool important_ = false) {
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_LocalNotification", id_, title_, text_, time_, important_);
		}
	}
	/// <summary>
	/// Null or empty tokens are ignored; otherwise the token is saved before the server request
	/// starts.
	/// </summary>
	public void NotificationTokenRecieved(string t_) {
		Debug.Log ("NotificationTokenRecieved.token: " + t_);
		if (!string.IsNullOrEmpty (t_)) {
			PlayerProfile.SetPushToken(t_);
			Singleton<ServerAPIMng>.Instance.pushTokenRequest.RequestSendPushToken();
		}
	}

	public void NotificationOpenedId(string id_) {
		Singleton<NotificationHandler>.Instance.HandleNotificationOpenedId (id_);
	}


	/// <summary>
	/// Registration does nothing here, and IsNotificationRegistered always reports true.
	/// </summary>
	public static void NotificationRegister() {
	}

	public static bool IsNotificationRegistered() {
		return true;
	}

	public void DebugT1() {
		// Schedules a test notification at the current profile time plus 10, passed as a string.
		int t = (int)PlayerProfile.GetCurrentTime () + 10;
		SheduleLocalNotification ("aa", "фывфвы", "jkla;dsf", t.ToString(), false);
	}

	public void DebugT2() {
		MakeInnap ("com.LanviTec.yummywars.sub_vip");
	}

	private static System.Action<string> _bestHostCallback = null;
	/// <summary>
	/// Host choice is asynchronous: the callback waits in a static field until SetBestHost fires it
	/// once and clears it.
	/// </summary>
	public static void HandleChooseBestHost(string hosts, System.Action<string> _callback) {
		_bestHostCallback = _callback;
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("Recieve_HandleChooseBestHost", hosts);
		}
	}

	public void SetBestHost(string host) {
		if (_bestHostCallback != null) {
			_bestHostCallback (host);
			_bestHostCallback = null;
		}
	}

	public static void HandleOpenSupportEmail(string mail, string title, string msg, string file1, string file2) {
		if (androidNativeClass != null) {
			androidNativeClass.CallStatic("CallNative_Email", mail, title, msg, file1, file2);
		}
	}

	/// <summary>
	/// RequestICloudID feeds string.Empty into iCloudIdRecieved, and SaveICloudID stores nothing.
	/// </summary>
	static string _iCloudId = string.Empty;
	public static string GetICloudID() {
		return _iCloudId;
	}

	public static void SaveICloudID(string id_) {
	}

	static System.Action _callbackICloudId = null;

	/// <summary>
	/// Answers synchronously: the callback runs before this method returns, and GetICloudID then
	/// returns an empty string.
	/// </summary>
	public static void RequestICloudID(System.Action callback) {
		_callbackICloudId = callback;
		Singleton<NativeManager>.Instance.iCloudIdRecieved(string.Empty);
	}


	/// <summary>
	/// The callback is kept after firing, so a later call runs it again.
	/// </summary>
	public void iCloudIdRecieved(string iCloudId)
	{
		_iCloudId = iCloudId;
		if (_callbackICloudId != null) {
			_callbackICloudId ();
		}
	}

	/// <summary>
	/// A non-empty old id is passed to DeviceId.SetOldAppDeviceId, and a restart window is shown.
	/// </summary>
	public void OldUUIDRecieved(string oldUUID_)
	{
		if (!string.IsNullOrEmpty(oldUUID_))
		{
			DeviceId.SetOldAppDeviceId(oldUUID_);
			Singleton<UIManager>.Instance.ShowWindow<NeedRestartWindow>();
		}
	}
}
