/*
 * Keeps one shared request object for each server call and turns server JSON replies into updates
 * on game-wide singletons. Awake resets the server clock to zero and then builds every request,
 * passing each one this manager's instance. ParsePlayerData reads optional player fields. It
 * stores the server time first, so the money, diamond and experience updates that follow carry it,
 * and it hands inventory, chest and wallet data to PlayerModelManager models as printed JSON text.
 * PaseSocialData fills the VK share templates on VKShareMng and the share messages on
 * SocialManager. The static time fields let GetCorrectedUnixTime shift the local clock by the last
 * known server offset.
 */
using SampleClassLibrary;
using System;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using WebSocketSharp;

public class ServerAPIMng : Singleton<ServerAPIMng> {


	/// <summary>
	/// Last server Unix time in seconds. It is static, so every instance reads the same value.
	/// </summary>
	static double _serverTime = 0;
	/// <summary>
	/// Offset in seconds between the server time and the local UTC clock, taken at the moment
	/// ServerTime was last set.
	/// </summary>
	static double _correctionTime = 0;
	/// <summary>
	/// Truncates the local seconds since the epoch to an int and adds the stored offset. For
	/// example, a local 1000.7 becomes 1000, and with an offset of 5.3 the result is 1005.3.
	/// </summary>
	public double GetCorrectedUnixTime(bool milliseconds = false) {
		return (double)((int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds) + _correctionTime;
	}

	public double ServerTime {
		get {
			return _serverTime;
		}
		// Setting the time also recomputes the offset. For example, a server time of 1,000,010
		// against a local 1,000,000.4 gives an offset of 9.6.
		private set {
			_serverTime = value;
			_correctionTime = value - (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		}
	}

	/// <summary>
	/// Each request property is assigned once in Awake and cannot be replaced from outside.
	/// </summary>
	public LoginServerRequest loginRequest { get; private set; }
	public PushTokenRequest pushTokenRequest { get; private set; }
	public SyncServerRequest syncServerRequest { get; private set; }
	public UserSocialInfoRequest userSocialInfoRequest { get; private set; }
	public SocialBonusRequest socialBonusRequest { get; private set; }
	public AddCoinsRequest addCoinsRequest { get; private set; }
	public GetSaltRequest getSaltRequest { get; private set; }
	public BuyItemRequest buyItemRequest { get; private set; }
	public BuyAvatarsPackRequest buyAvatarsPackRequest { get; private set; }
	/// <summary>
	/// The property name differs from its type: it holds a LoadUserInventoryRequest.
	/// </summary>
	public LoadUserInventoryRequest loadGameConfigRequest { get; private set; }
	public TakeDailyAwardRequest takeDailyAwardRequest { get; private set; }
	public TakeRoundAwardRequest takeRoundAwardRequest { get; private set; }
	public EquipHatRequest equipHatRequest { get; private set; }
	public UpgradeTieRequest upgradeTieRequest { get; private set; }
	public InventoryEquipRequest inventoryEquipRequest { get; private set; }
	public InventoryBuyPocketRequest inventoryBuyPocketRequest { get; private set; }
	public InventoryBuyItemRequest inventoryBuyItemRequest { get; private set; }
	public StartBattleRequest startBattleRequest { get; private set; }
	public RouletteDataRequest rouletteDataRequest { get; private set; }
	public RouletteSpinRequest wheelSpinRequest { get; private set; }
	public WheelPrizeRequest wheelPrizeRequest { get; private set; }
	public GetSocalVKRequest getSocalVKRequest { get; private set; }
	public VKSocialInviteRequest vkSocialInviteRequest { get; private set; }
	public VKSocialOnTakeRequest vkSocialOnTakeRequest { get; private set; }
	public VKSocialOnTakeProgressGiftRequest vkSocialOnTakeProgressGiftRequest { get; private set; }
	public VKSocialOnCheckGiftRequest vkSocialOnCheckGiftRequest { get; private set; }
	public UnlockChestRequest unlockChestRequest { get; private set; }
	public OpenChestRequest openChestRequest { get; private set; }
	public PendingChestRequest pendingChestRequest { get; private set; }

	/// <summary>
	/// base.Awake runs before any request is built, and every constructor then receives
	/// Singleton&lt;ServerAPIMng&gt;.Instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		// Going through the setter makes the offset the negative of the current local time, so
		// GetCorrectedUnixTime returns a value near zero until a server time arrives.
		ServerTime = 0;
		loginRequest = new LoginServerRequest(Singleton<ServerAPIMng>.Instance);
		pushTokenRequest = new PushTokenRequest(Singleton<ServerAPIMng>.Instance);
		syncServerRequest = new SyncServerRequest(Singleton<ServerAPIMng>.Instance);
		userSocialInfoRequest = new UserSocialInfoRequest(Singleton<ServerAPIMng>.Instance);
		socialBonusRequest = new SocialBonusRequest(Singleton<ServerAPIMng>.Instance);
		addCoinsRequest = new AddCoinsRequest(Singleton<ServerAPIMng>.Instance);
		getSaltRequest = new GetSaltRequest(Singleton<ServerAPIMng>.Instance);
		buyItemRequest = new BuyItemRequest(Singleton<ServerAPIMng>.Instance);
		buyAvatarsPackRequest = new BuyAvatarsPackRequest(Singleton<ServerAPIMng>.Instance);
		loadGameConfigRequest = new LoadUserInventoryRequest(Singleton<ServerAPIMng>.Instance);
		takeDailyAwardRequest = new TakeDailyAwardRequest(Singleton<ServerAPIMng>.Instance);
		takeRoundAwardRequest = new TakeRoundAwardRequest(Singleton<ServerAPIMng>.Instance);
		equipHatRequest = new EquipHatRequest(Singleton<ServerAPIMng>.Instance);
		upgradeTieRequest = new UpgradeTieRequest(Singleton<ServerAPIMng>.Instance);
		inventoryEquipRequest = new InventoryEquipRequest(Singleton<ServerAPIMng>.Instance);
		inventoryBuyPocketRequest = new InventoryBuyPocketRequest(Singleton<ServerAPIMng>.Instance);
		inventoryBuyItemRequest = new InventoryBuyItemRequest(Singleton<ServerAPIMng>.Instance);
		startBattleRequest = new StartBattleRequest(Singleton<ServerAPIMng>.Instance);
		rouletteDataRequest = new RouletteDataRequest(Singleton<ServerAPIMng>.Instance);
		wheelSpinRequest = new RouletteSpinRequest(Singleton<ServerAPIMng>.Instance);
		wheelPrizeRequest = new WheelPrizeRequest(Singleton<ServerAPIMng>.Instance);
		getSocalVKRequest = new GetSocalVKRequest(Singleton<ServerAPIMng>.Instance);
		vkSocialInviteRequest = new VKSocialInviteRequest(Singleton<ServerAPIMng>.Instance);
		vkSocialOnTakeRequest = new VKSocialOnTakeRequest(Singleton<ServerAPIMng>.Instance);
		vkSocialOnTakeProgressGiftRequest = new VKSocialOnTakeProgressGiftRequest(Singleton<ServerAPIMng>.Instance);
		vkSocialOnCheckGiftRequest = new VKSocialOnCheckGiftRequest(Singleton<ServerAPIMng>.Instance);
		unlockChestRequest = new UnlockChestRequest(Singleton<ServerAPIMng>.Instance);
		openChestRequest = new OpenChestRequest(Singleton<ServerAPIMng>.Instance);
		pendingChestRequest = new PendingChestRequest(Singleton<ServerAPIMng>.Instance);
	}

	/// <summary>
	/// Reads prices.skin_packs with no presence check and passes it to the skin-pack model as
	/// re-serialized JSON text.
	/// </summary>
	private void PascePriceInfo(JSONObject v_data) {
		JSONObject prices = v_data.GetField("prices");
		var skinPacksModel = Singleton<PlayerModelManager>.Instance.skinPacksModel;
		skinPacksModel.SetupUserSkinPacks(prices.GetField("skin_packs").Print());
	}

	/// <summary>
	/// Every field is optional, and only the fields present in the payload change game state.
	/// </summary>
	public void ParsePlayerData(JSONObject v_data) {
		// This step must stay first, because the coin, diamond and experience updates below pass
		// ServerTime along.
		if (v_data.HasField("servertime_str")) {
			double sTime = Convert.ToDouble(v_data.GetField("servertime_str").str);
			ServerTime = sTime;
		}

		if (v_data.HasField("coins")) {
			// The JSON number is cast to int, which truncates any fraction.
			Singleton<Hero>.Instance.OnUpdateMoney((int)v_data.GetField("coins").n, ServerTime);
		}

		if (v_data.HasField("diamonds")) {
			Singleton<Hero>.Instance.OnUpdateDiamonds((int)v_data.GetField("diamonds").n, ServerTime);
		}

		if (v_data.HasField("exp")) {
			Singleton<Hero>.Instance.OnUpdateExperience((int)v_data.GetField("exp").n, ServerTime);
		}

		if (v_data.HasField("vip_till_str")) {
			Singleton<PlayerModelManager>.Instance.vipStatusModel.UpdateModel(Convert.ToDouble(v_data.GetField("vip_till_str").str));
		}
		// A null or empty list is ignored and the existing skin packs are kept. Only a non-empty
		// list replaces them.
		if (v_data.HasField("skin_packs")) {
			if (!v_data.GetField("skin_packs").IsNull) {
				if (v_data.GetField("skin_packs").list.Count > 0) {
					Singleton<PlayerModelManager>.Instance.skinPacksModel.SetupUserSkinPacks(v_data.GetField("skin_packs").Print());
				}
			}
		}
		if (v_data.HasField("hats")) {
			if (!v_data.GetField("hats").IsNull) {
				if (v_data.GetField("hats").list.Count > 0) {
					Singleton<PlayerModelManager>.Instance.hatsModel.SetupUserHats(v_data.GetField("hats").Print());
				}
			}
		}
		// The numeric hat id becomes a decimal string, so 3.0 is passed as "3".
		if (v_data.HasField("hat")) {
			var wears = string.Format("{0}", (int)v_data.GetField("hat").n);
			Singleton<PlayerModelManager>.Instance.hatsModel.UserWearedHat(wears);
		}
		if (v_data.HasField("ties")) {
			if (!v_data.GetField("ties").IsNull) {
				if (v_data.GetField("ties").list.Count > 0) {
					Singleton<PlayerModelManager>.Instance.tiesModel.SetupUserTies(v_data.GetField("ties").Print());
				}
			}
		}
		if (v_data.HasField("tie")) {
			var wears = string.Format("{0}", (int)v_data.GetField("tie").n);
			Singleton<PlayerModelManager>.Instance.tiesModel.UserWearedTie(wears);
		}
		// Unlike the lists above, chests and wallet are passed on with no null or empty check.
		if (v_data.HasField("chests")) {
			Singleton<PlayerModelManager>.Instance.chestsModel.SetupUserChests(v_data.GetField("chests").Print());
		}
		if (v_data.HasField("wallet")) {
			Singleton<PlayerModelManager>.Instance.walletsModel.Setup(v_data.GetField("wallet").Print());
		}
	}

	/// <summary>
	/// Reads shares, shares.vk and the four VK window objects with no presence checks. Only the
	/// individual wallpost and message entries are tested.
	/// </summary>
	public void PaseSocialData(JSONObject v_data) {
		JSONObject shares = v_data.GetField("shares");

		if (v_data.HasField("gotvkjoingroup")) {
			// Only a value of 1 counts as joined. Any other number sets the trigger to false.
			Singleton<SocialManager>.Instance.VKTriggerGroupJoined = ((int)v_data.GetField("gotvkjoingroup").n) == 1;
		}

		JSONObject vk = shares.GetField("vk");

		if (vk.GetField("friendsInviteWnd").HasField("wallpost")) {
			VKShareMng.vk_friendsInviteWnd_wall.Setup(VKShareMng.ShareType.wallpost, vk.GetField("friendsInviteWnd").GetField("wallpost"));
		}
		if (vk.GetField("friendsInviteWnd").HasField("message")) {
			VKShareMng.vk_friendsInviteWnd_msg.Setup(VKShareMng.ShareType.message, vk.GetField("friendsInviteWnd").GetField("message"));
		}

		if (vk.GetField("mass400Wnd").HasField("wallpost")) {
			VKShareMng.vk_mass400Wnd_wall.Setup(VKShareMng.ShareType.wallpost, vk.GetField("mass400Wnd").GetField("wallpost"));
		}
		if (vk.GetField("mass400Wnd").HasField("message")) {
			VKShareMng.vk_mass400Wnd_msg.Setup(VKShareMng.ShareType.message, vk.GetField("mass400Wnd").GetField("message"));
		}

		if (vk.GetField("coins2xWnd").HasField("wallpost")) {
			VKShareMng.vk_coins2xWnd_wall.Setup(VKShareMng.ShareType.wallpost, vk.GetField("coins2xWnd").GetField("wallpost"));
		}

		if (vk.GetField("resultsWnd").HasField("wallpost")) {
			VKShareMng.vk_resultsWnd_wall.Setup(VKShareMng.ShareType.wallpost, vk.GetField("resultsWnd").GetField("wallpost"));
		}

		// The flag is raised only after every VK template present in the payload has been set up.
		VKShareMng.VkSocialInfoParsed = true;

		string tw_msg = "";
		string wh_msg = "";

		// Twitter and WhatsApp entries are optional, and each message is decoded with
		// Utils.DecodeUTF before it is stored.
		if (shares.HasField("twitter")) {
			tw_msg = shares.GetField("twitter").GetField("message").str;
			Singleton<SocialManager>.Instance.SharedTwitterMsg = Utils.DecodeUTF(tw_msg);
		}

		if (shares.HasField("whatsapp")) {
			wh_msg = shares.GetField("whatsapp").GetField("message").str;
			Singleton<SocialManager>.Instance.SharedWhatsappMsg = Utils.DecodeUTF(wh_msg);
		}
	}
}
