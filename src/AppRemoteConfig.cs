using System.Collections.Generic;

/// <summary>
/// The remote config: members of the login answer's top level, read by Newtonsoft. Keys are the
/// member names.
/// </summary>
public class AppRemoteConfig
{
	public class VipPrices
	{
		public int vip_1;
		public int vip_7;
		public int vip_30;
	}

	public class Prices
	{
		public VipPrices vip = new VipPrices();
	}

	public class ShareWindow
	{
		/// <summary>
		/// How many times a day the window may be shown.
		/// </summary>
		public int daylimit;
	}

	public class VkShares
	{
		public ShareWindow coins2xWnd = new ShareWindow();
		public ShareWindow friendsInviteWnd = new ShareWindow();
		public ShareWindow mass400Wnd = new ShareWindow();
	}

	public class Shares
	{
		public VkShares vk = new VkShares();
	}

	/// <summary>
	/// Games played so far and the highest tier already rewarded; rewards are keyed by tier ("10").
	/// </summary>
	public class NoobAssist
	{
		public int games;
		public int reward;
		public Dictionary<string, AppRemoteConfigNoobAssistRewards> rewards = new Dictionary<string, AppRemoteConfigNoobAssistRewards>();
	}

	public int coins_connect_vk;
	public int coins_for_invite;
	public int coins_for_rate;
	public int coins_join_group_vk;

	/// <summary>
	/// Today's day of the daily award (1 to 7); 0 when no award is due.
	/// </summary>
	public int onlineStep;

	public List<string> vkGroupsIcons = new List<string>();
	public Prices prices = new Prices();
	public Shares shares = new Shares();

	/// <summary>
	/// Null when the server sends none: then the games award is not offered.
	/// </summary>
	public NoobAssist noobAssist;
}
