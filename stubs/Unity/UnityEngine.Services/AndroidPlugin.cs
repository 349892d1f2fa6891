// Stand-in for UnityEngine.AndroidJavaClass/AndroidJNI and the game's Android plugin behind them: answers as a device would, through UnitySendMessage-style calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className) { ClassName = className; }

		public string ClassName { get; }

		public void CallStatic(string methodName, params object[] args) { AndroidDevice.Receive(methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args)
		{
			object result = AndroidDevice.Receive(methodName, args);
			return result is T t ? t : default(T);
		}
	}

	// Stand-in addition: the device behind the plugin, with switches and records for tests.
	public static class AndroidDevice
	{
		// The GameObject whose methods receive the plugin's answers (UnitySendMessage's target).
		public static string ReceiverName = "NativeManager";
		public static bool Online = true;
		// Billing answers "failed" unless a test sets this.
		public static bool PurchasesPaid;
		// The VK session, kept in the app's data folder as the VK SDK keeps it: a next start is signed in.
		public static bool VkSignedIn
		{
			get { return File.Exists(VkSessionFile); }
			set { if (value) File.WriteAllText(VkSessionFile, VkToken); else File.Delete(VkSessionFile); }
		}
		static string VkSessionFile => Path.Combine(Application.persistentDataPath, "vk_session");
		public const string PushToken = "test-push-token";
		// The store's products (the game's product ids) with the prices it reports.
		public static readonly (string Id, string Price)[] StoreProducts = {
			("coin_pack_200", "75,00 ₽"), ("coin_pack_1100", "299,00 ₽"), ("coin_pack_2500", "599,00 ₽"), ("coin_pack_7500", "1490,00 ₽"),
			("coin_pack_20000", "2990,00 ₽"), ("coin_pack_99999", "7490,00 ₽"), ("coin_pack_promo_1100", "149,00 ₽"), ("coin_pack_promo_2500", "299,00 ₽"),
			("vip_forever", "999,00 ₽"), ("tickets_4", "75,00 ₽"), ("tickets_22", "299,00 ₽"), ("tickets_120", "1490,00 ₽"),
			("chests_boss1", "149,00 ₽"), ("chests_boss2", "299,00 ₽"), ("chests_gold", "229,00 ₽"), ("chests_metal", "119,00 ₽"), ("chests_wood", "59,00 ₽") };
		static bool started;
		public static string PhotoBaseUrl = "http://127.0.0.1/photos/";
		// Every call received: method name and arguments, in order.
		public static readonly List<(string Method, object[] Args)> Calls = new List<(string, object[])>();
		public static readonly HashSet<string> VkGroups = new HashSet<string>();
		public static readonly List<string> Purchased = new List<string>();

		// The VK account signed in on this device, and its friends.
		public const long VkUserId = 100001;
		public const string VkFirstName = "Test", VkLastName = "User", VkCity = "Testville";
		public const string VkToken = "test-token", VkSecret = "test-secret";
		public static readonly (long Id, string FirstName, string LastName)[] VkFriends = { (100002, "Alice", "Tester"), (100003, "Bob", "Tester"),
			(100004, "Carol", "Tester"), (100005, "Dave", "Tester"), (100006, "Eve", "Tester"), (100007, "Frank", "Tester"), (100008, "Grace", "Tester") };

		public static string PhotoUrl(long vkId) { return PhotoBaseUrl + vkId + "_100.jpg"; }

		// As the device's next process: what it keeps in the data folder (the VK session) stays.
		public static void Reset()
		{
			lock (Calls) Calls.Clear();
			Online = true;
			PurchasesPaid = false;
			started = false;
			VkGroups.Clear();
			Purchased.Clear();
		}

		internal static object Receive(string method, object[] args)
		{
			args = args ?? new object[0];
			lock (Calls) Calls.Add((method, args));
			if (!started)
			{
				// the plugin's start: push registration sends the token, the store once connected its prices
				started = true;
				Answer("NotificationTokenRecieved", PushToken);
				foreach (var p in StoreProducts) Answer("InnapPurchaseGettedPrice", p.Id + "&&&" + p.Price);
			}
			string a0 = args.Length > 0 ? Convert.ToString(args[0]) : null;
			switch (method)
			{
				case "Recieve_IsOnline": return Online;
				case "Recieve_VkIsAuth": return VkSignedIn;
				case "Recieve_VKAppInstalledFromCalatalog": return false;
				case "Recieve_VkLogin":
					// offline the VK sign-in fails as the plugin reports it
					if (!Online)
					{
						Answer("vkCallback", "error");
						break;
					}
					VkSignedIn = true;
					Answer("vkSetUserId", VkUserId + "&&&" + VkToken + "&&&" + VkSecret);
					Answer("vkSetNickName", VkFirstName + " " + VkLastName + "&&&" + VkCity);
					Answer("vkCallback", "auth-ok");
					break;
				case "Recieve_VkExit":
					VkSignedIn = false;
					break;
				case "Recieve_VkPostWall":
					Answer("vkCallback", VkSignedIn ? "post-ok" : "error");
					break;
				case "Recieve_VkJoinGroup":
					if (VkSignedIn) VkGroups.Add(a0);
					break;
				case "Recieve_VkCheckMemberGroup":
					Answer("vkCheckGroupResult", VkSignedIn && VkGroups.Contains(a0) ? "1" : "0");
					break;
				case "Recieve_VKGetFriendsList":
					if (VkSignedIn) Answer("vkInvitibleFriends", FriendsJson());
					break;
				case "Recieve_VkGetRequestFriends":
					if (VkSignedIn && Online) Answer("vkRequestFriendsList", FriendsJson());
					else Answer("vkRequestFriendsListFail", string.Empty);
					break;
				case "Recieve_VkSendRequest":
					Answer("vkRequestFriend", VkSignedIn ? "1" : "0");
					break;
				case "Recieve_InnapBuy":
					if (PurchasesPaid)
					{
						Purchased.Add(a0);
						Answer("InnapPurchaseSucceded", a0);
					}
					else Answer("InnapPurchaseFailed", a0);
					break;
				case "Recieve_InnapRestorePurchases":
					if (PurchasesPaid && Purchased.Count > 0) foreach (var id in Purchased) Answer("InnapPurchaseRestored", id);
					else Answer("InnapPurchaseFailed", string.Empty);
					break;
				case "Recieve_HideSplashScreens":
				case "Recieve_WhatsAppShare":
				case "Recieve_VkLikeItem":
				case "Recieve_VkRepostItem":
				case "Recieve_VKInviteFriends":
				case "Recieve_ShowMarketPage":
				case "Recieve_LocalNotification":
				case "Recieve_HandleChooseBestHost":
				case "CallNative_Email":
					break;
				default:
					Debug.LogWarning("Android plugin: no method " + method);
					break;
			}
			return null;
		}

		// VK API user objects, as the plugin passes them on: {"count":n,"items":[{"id","first_name","last_name","photo_100"}]}
		static string FriendsJson()
		{
			var items = new JArray();
			foreach (var f in VkFriends)
				items.Add(new JObject { ["id"] = f.Id, ["first_name"] = f.FirstName, ["last_name"] = f.LastName, ["photo_100"] = PhotoUrl(f.Id) });
			return new JObject { ["count"] = items.Count, ["items"] = items }.ToString(Newtonsoft.Json.Formatting.None);
		}

		// As UnitySendMessage: the named object's method gets the text on the frame thread.
		static void Answer(string callback, string arg)
		{
			Engine.Post(() =>
			{
				GameObject receiver = GameObject.Find(ReceiverName);
				if (receiver != null) receiver.SendMessage(callback, arg);
			});
		}
	}
}
