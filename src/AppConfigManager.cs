using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// App settings: server addresses and ids a scene sets, values the login answer brings (server
/// key, support id, ad timing, remote config), the in-app products, and the rules deciding when
/// the promo windows may show.
/// </summary>
public class AppConfigManager : Singleton<AppConfigManager>
{
	private const int DAY = 24 * 60 * 60;

	#region Settings
	public string AppVersion = string.Empty;
	public string lobbyServerURL = string.Empty;
	public string serverStaticURL = string.Empty;
	public string USER_SOCIAL_INFO_URL = string.Empty;
	public string SocialRequestVKConnectURL = string.Empty;
	public string SocialRequestVKJoinGroupURL = string.Empty;
	public string serverLogURL = string.Empty;
	public string VKGroupId = string.Empty;
	public string VKGroupIdExtra = string.Empty;
	public string _twitterShareIntent = string.Empty;
	public string _unityAdsIdAndroid = string.Empty;
	public string _androidMarketPage = string.Empty;

	/// <summary>
	/// Daily award coins per day number: day 3 gives three times this.
	/// </summary>
	public int dailyAwatdWinCoinsPerDayMult = 50;

	/// <summary>
	/// Counts of normal-length games after which the games award promo is offered, once each.
	/// </summary>
	public int[] gamesAwardWinShowOn = new int[] { 10, 30, 50 };

	/// <summary>
	/// Tickets of the roulette ticket packs, by shop slot: tickets_4, tickets_22, tickets_120.
	/// </summary>
	public int[] rouletteShopTicketsAmount = new int[] { 4, 22, 120 };

	/// <summary>
	/// Coins for watching an ad: the usual prize for the first ads of the day, then the lower one.
	/// </summary>
	public int freeCoinsAdsUsualPrize = 3;
	public int freeCoinsAdsLowPrize = 2;
	public int freeCoinsAdsUsualPrizePerDay = 5;

	/// <summary>
	/// Seconds between two shows of the social login window.
	/// </summary>
	public int noSocialWinInterval = 180;

	/// <summary>
	/// The notification window is offered until it has been shown this many times.
	/// </summary>
	public int notificationWinMaxShows = 3;
	#endregion

	#region From the server
	public string serverKey = string.Empty;
	public string serverUserId = string.Empty;
	public bool vkRequestEnabled;

	public int ShowOffset;
	public int ShowPeriodicity;
	public int MaxInactivityForDelay;
	public int InactivityDelay;
	public bool ShowForce;

	public AppRemoteConfig remoteConfig = new AppRemoteConfig();

	/// <summary>
	/// One entry per product; the store id is the product type's name. Login packages fill coins,
	/// benefit and discount, the store fills the price.
	/// </summary>
	public List<InnapMng.InnapInfo> Innaps = CreateInnaps();
	#endregion

	#region Session flags
	public bool rateWinDisabled;
	public bool notificationWinShown;
	#endregion

	private static List<InnapMng.InnapInfo> CreateInnaps()
	{
		List<InnapMng.InnapInfo> innaps = new List<InnapMng.InnapInfo>();
		foreach (InnapMng.InnapSKUType type in Enum.GetValues(typeof(InnapMng.InnapSKUType)))
		{
			innaps.Add(new InnapMng.InnapInfo(type.ToString(), type));
		}
		return innaps;
	}

	public void SetupRemoteConfigFromJson(string json)
	{
		remoteConfig = JsonConvert.DeserializeObject<AppRemoteConfig>(json);
	}

	/// <summary>
	/// The support id is the player's id on the server.
	/// </summary>
	public void SetupRemoteConfig(string serverKey, string supportId, bool vkRequests)
	{
		this.serverKey = serverKey;
		serverUserId = supportId;
		vkRequestEnabled = vkRequests;
	}

	public void SetupStaticServer(string url)
	{
		serverStaticURL = url;
	}

	public string GetLocaleString()
	{
		return LangStorage.IsRussia() ? "ru" : "en";
	}

	public string GetAndroidMarketPage()
	{
		return _androidMarketPage;
	}

	public int GetRouletteShopTicketsAmout(int slotIndex)
	{
		return rouletteShopTicketsAmount[slotIndex];
	}

	/// <summary>
	/// Offered once, unless a bad connection in this session disabled it.
	/// </summary>
	public bool RateWindowCanShow()
	{
		return !rateWinDisabled && !PlayerProfile.GetRateAppWindowShown();
	}

	/// <summary>
	/// After a round and before the shop count separately; each at most once a day, and only while
	/// the server offers a promo pack.
	/// </summary>
	public bool CanShowDiscountAfterRound()
	{
		return HasDiscountOffer() && PlayerProfile.GetCurrentTime() - PlayerProfile.GetDiscountShownTimeRound() >= DAY;
	}

	public bool CanShowDiscountBeforeShop()
	{
		return HasDiscountOffer() && PlayerProfile.GetCurrentTime() - PlayerProfile.GetDiscountShownTimeShop() >= DAY;
	}

	private bool HasDiscountOffer()
	{
		foreach (InnapMng.InnapInfo innap in Innaps)
		{
			bool promo = innap._type == InnapMng.InnapSKUType.coin_pack_promo_1100 || innap._type == InnapMng.InnapSKUType.coin_pack_promo_2500;
			if (promo && innap._coins > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool FreeCoinsWinIsUsualPrize()
	{
		return PlayerProfile.GetFreeCoinsAdsShowdTime() < freeCoinsAdsUsualPrizePerDay;
	}

	public int FreeCoinsWinPrizeForAds()
	{
		return FreeCoinsWinIsUsualPrize() ? freeCoinsAdsUsualPrize : freeCoinsAdsLowPrize;
	}

	public bool NoSocialWinCanShowTime()
	{
		return PlayerProfile.GetCurrentTime() - PlayerProfile.GetNoSocialWindowNormalShowdTime() >= noSocialWinInterval;
	}

	/// <summary>
	/// At most once a session, and not after it was shown notificationWinMaxShows times.
	/// </summary>
	public bool NotificationWindowCanShow()
	{
		return !notificationWinShown && PlayerProfile.GetAllowPushShownTime() < notificationWinMaxShows;
	}
}
