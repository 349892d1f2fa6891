/*
 * Plays the lobby's award, shop, VIP and roulette flows through GameHarness and checks each result
 * twice: in what the open windows show and in the server's record of the player (game.Me). Most
 * tests start from Lobby(), which closes the daily award without taking it. They then edit server
 * state under State.Lock, tap objects by name with game.Click or by OnClick message through Buy,
 * and poll with RunUntil, whose false result fails the Assert.True around it. Restart rebuilds the
 * scene against the same server to reach what only a new login offers, and window text is matched
 * as fragments of the name='text' pairs that Labels joins.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Daily and games-played awards, coin shop, discount offer, VIP and roulette, as the player meets them in the lobby.</summary>
public class AwardsShopTests
{
	/// <summary>
	/// Both are expression-bodied, so each use asks the singleton again; after Restart this reaches
	/// the rebuilt scene's UIManager and VIP model rather than a reference kept from the first
	/// build.
	/// </summary>
	static UIManager UI => Singleton<UIManager>.Instance;
	static VIPStatusModel Vip => Singleton<PlayerModelManager>.Instance.vipStatusModel;

	/// <summary>
	/// StartToLobby may return with either the award or the lobby open, so this waits for the award
	/// itself and closes it with _btnClose; no award coins are added, and later coin snapshots are
	/// unchanged by it.
	/// </summary>
	static GameHarness Lobby()
	{
		var game = GameHarness.StartToLobby();
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is DailyAwardWindow));
		game.Click("_btnClose");
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is StartGameWindow));
		return game;
	}

	// the app started again on the same device: same data folder, same lobby server
	static void Restart(GameHarness game)
	{
		// GameHarness.FreshProcess is not called here, so static tables such as the text table and
		// the profile's settings carry over into the rebuilt game, unlike
		// InventoryChestsTests.LobbyWith.
		Engine.Reset();
		// The Scene that Build returns is not stored, so game.Scene and game.UI still point at the
		// first build; this class reads the UI through the singleton instead.
		Player.SceneBuilder.Build(new Player.PlayerSettings { LobbyUrl = game.Server.BaseUrl });
		// UI?. lets the wait begin while the singleton has no UIManager yet; it ends at the splash
		// with no window over it, as GameHarness.Start does.
		Assert.True(game.RunUntil(() => UI?.curOpenedScreen is SplashWindow && UI.curOpenedWindow == null));
		game.Click("skipButton");
	}

	/// <summary>
	/// Edits only the server's player record and sends no sync: the client sees the change at its
	/// next own sync, such as the login after Restart or the sync a window sends when shown.
	/// </summary>
	static void Server(GameHarness game, Action<GameServer.Player> change)
	{
		lock (game.Server.State.Lock) change(game.Me);
	}

	/// <summary>
	/// True only while a view of type T is open and its joined labels contain the fragment. Labels
	/// joins name='text' entries with ", ", so one fragment can span neighbours: "_textPrice='75
	/// руб.', _textCoins='200'" matches only where that price label directly precedes that coins
	/// label.
	/// </summary>
	static bool Shows<T>(GameHarness game, string text) where T : MonoBehaviour => game.Opened<T>() != null && game.Labels<T>().Contains(text);

	/// <summary>
	/// Taps the first item in the current window whose SKU matches; First throws when none is
	/// shown. It works for any window with ShopWindowItem children, RouletteTicketsWindow included.
	/// </summary>
	static void Buy(InnapMng.InnapSKUType sku) =>
		UI.curOpenedWindow.GetComponentsInChildren<ShopWindowItem>().First(i => i.GetSKUType() == sku).SendMessage("OnClick");

	[Fact]
	public void DailyAwardGivesTheFirstDaysCoins()
	{
		// StartToLobby rather than Lobby, since Lobby would close this window unclaimed.
		using var game = GameHarness.StartToLobby();
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is DailyAwardWindow));
		Assert.Contains("_textCoins='50'", game.Labels<DailyAwardWindow>());
		// Read before the tap: if the server starts the player at 500 coins, the lobby must come
		// to show coinsLabel='550' and the server hold 550.
		int coins = game.Me.Coins;
		game.Click("_btnTake");
		Assert.True(game.RunUntil(() => Shows<StartGameWindow>(game, "coinsLabel='" + (coins + 50) + "'")));
		Assert.Equal(coins + 50, game.Me.Coins);
	}

	[Fact]
	public void GamesAwardIsOfferedAtTheNextStartOnceATierIsReached()
	{
		using var game = Lobby();
		// Twelve games is past the tier of ten that the last assert checks; the award is offered
		// only at a start, hence Restart.
		Server(game, p => p.GamesPlayed = 12);
		Restart(game);
		// The daily award still comes first at the new start and is closed before the games award
		// shows.
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is DailyAwardWindow));
		game.Click("_btnClose");
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is GamesAwardWindow));
		int coins = game.Me.Coins;
		game.Click("_btnTake");
		Assert.True(game.RunUntil(() => Shows<StartGameWindow>(game, "coinsLabel='" + (coins + 100) + "'")));
		// The rewarded count records the tier reached (10), not the 12 games played.
		Assert.Equal(10, game.Me.GamesRewarded);
	}

	[Fact]
	public void CoinPackFailsUnpaidAndItsCoinsComeWithTheSyncOncePaid()
	{
		using var game = Lobby();
		int coins = game.Me.Coins;
		game.Click("openBuyCoinsButton");
		// the store's price with each pack
		Assert.True(game.RunUntil(() => Shows<ShopWindow>(game, "_textPrice='75 руб.', _textCoins='200'")));
		// PurchasesPaid is not yet set by this test, so this buy must fail with a notice while the
		// shop stays the current window.
		Buy(InnapMng.InnapSKUType.coin_pack_200);
		Assert.True(game.RunUntil(() => Shows<InGameNotificationWindow>(game, "Purchase failed")));
		Assert.True(UI.curOpenedWindow is ShopWindow);
		AndroidDevice.PurchasesPaid = true;
		// The device now reports the purchase paid, but the coins reach the client only through
		// the server's record.
		Buy(InnapMng.InnapSKUType.coin_pack_200);
		// the store tells the lobby server before the game's sync asks it
		game.Server.State.CompletePurchase(game.Me, "coin_pack_200");
		// The balance 200 above the snapshot shows once the client's sync reads the purchase
		// completed on the server.
		Assert.True(game.RunUntil(() => Shows<StartGameWindow>(game, "coinsLabel='" + (coins + 200) + "'")));
		Assert.True(Shows<InGameNotificationWindow>(game, "Purchase done"));
	}

	[Fact]
	public void ShopPacksWithoutTheBenefitLabelStillGetTheirPrices()
	{
		using var game = Lobby();
		// a pack prefab without the optional benefit label, which the pack's Reset allows
		const System.Reflection.BindingFlags field = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		// Reads the object in ShopWindow's private _itemPrefab and clears its _textBenefit
		// reference, so pack items built from it lack the label.
		var pack = (GameObject)typeof(ShopWindow).GetField("_itemPrefab", field).GetValue(Resources.Load<GameObject>("UI/ShopWindow").GetComponent<ShopWindow>());
		typeof(ShopWindowItem).GetField("_textBenefit", field).SetValue(pack.GetComponent<ShopWindowItem>(), null);
		game.Click("openBuyCoinsButton");
		Assert.True(game.RunUntil(() => Shows<ShopWindow>(game, "_textPrice='7490 руб.', _textCoins='99999'") && Shows<ShopWindow>(game, "_textPrice='75 руб.', _textCoins='200'")));
	}

	[Fact]
	public void UnaffordableVipOpensTheDiscountOfferOnceADayThenTheShop()
	{
		using var game = Lobby();
		lock (game.Server.State.Lock)
			((JArray)game.Server.State.Config["packages"]).Add(JObject.Parse("{code:'coin_pack_promo_2500',coins:'2500',profit:'+150%',discount_id:'coin_pack_1100'}"));
		game.Click("openVIPButton");
		// the VIP window's sync brings the offer
		Assert.True(game.RunUntil(() => Singleton<AppConfigManager>.Instance.Innaps.Any(i => i._type == InnapMng.InnapSKUType.coin_pack_promo_2500 && i._coins == 2500)));
		game.Click("_btnVip30");
		// The unaffordable 30 days open the offer with the promo's profit text, and the server
		// grants no VIP (VipTill stays 0).
		Assert.True(game.RunUntil(() => Shows<DiscountWindow>(game, "_textBenefit='+150%'")));
		Assert.Equal(0, game.Me.VipTill);
		game.Click("_closeButton");
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is ShopWindow));
		game.Frames(1); // the shop's Start binds its close button
		game.Click("_closeButton");
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is VipWindow));
		// A second tap on the same day skips the offer and opens the shop directly.
		game.Click("_btnVip30");
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is ShopWindow));
	}

	[Fact]
	public void VipDayBoughtForCoinsIsActiveAndForeverStaysUnpaid()
	{
		using var game = Lobby();
		int coins = game.Me.Coins;
		game.Click("openVIPButton");
		Assert.True(game.RunUntil(() => Shows<VipWindow>(game, "_price1='100'")));
		// the window's own sync (sent on show) answers before the tap, as it has for a person: a sync sent after it has
		bool synced = false;
		// One more sync whose callback is awaited, so the sync the window sent on show has been
		// answered before _btnVip1 is tapped.
		Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(a => synced = true);
		Assert.True(game.RunUntil(() => synced));
		game.Click("_btnVip1");
		Assert.True(game.RunUntil(() => Shows<VipWindow>(game, "_textActive='Active until")));
		Assert.Equal(coins - 100, game.Me.Coins);
		Assert.True(Vip.GetIsVipActive());
		game.Click("_btnForever");
		// Waiting for the LoadingWindow to close makes sure the failed store request has finished
		// before the forever flag is read.
		Assert.True(game.RunUntil(() => Shows<InGameNotificationWindow>(game, "Purchase failed") && game.Opened<LoadingWindow>() == null));
		Assert.False(Vip.GetIsVipForefer());
		game.Click("_btnClose");
		Assert.True(game.RunUntil(() => Shows<StartGameWindow>(game, "coinsLabel='" + (coins - 100) + "'")));
		Assert.NotNull(Player.UiView.Find("vipSprite"));
	}

	[Fact]
	public void APurchasesEncryptedDataDecryptsToTheTextSent()
	{
		// 16 lead bytes and 27 of text: the last block is zero padded
		string data = "{\"type\":\"vip\",\"item\":\"1\"}";
		// the game's AES (the lobby stand-in builds the same file in)
		var aes = typeof(ServerAPIMng).Assembly.GetType("AES");
		string Call(string method, string text) => (string)aes.GetMethod(method).Invoke(null, new object[] { text });
		// Only the round trip is checked: Decrypt must give back exactly the text, with nothing
		// left over from the padding.
		Assert.Equal(data, Call("Decrypt", Call("Encrypt", data)));
	}

	[Fact]
	public void VipEndsWhenTheServerTimePassesItsTill()
	{
		using var game = Lobby();
		Server(game, p => game.Server.State.AddVipDays(p, 1));
		game.Click("openVIPButton");
		Assert.True(game.RunUntil(() => Shows<VipWindow>(game, "_textActive='Active until")));
		game.Click("_btnClose");
		// Moves the server's clock two days on, past the one-day till; the VIP window's next sync
		// must then clear the active state and its _textActive label.
		game.Server.State.Clock = () => DateTimeOffset.UtcNow.AddDays(2);
		game.Click("openVIPButton");
		Assert.True(game.RunUntil(() => !Vip.GetIsVipActive()));
		Assert.DoesNotContain("_textActive", game.Labels<VipWindow>());
	}

	[Fact]
	public void ClosedVipWindowNoLongerAnswersAFailedPurchase()
	{
		using var game = Lobby();
		// each notice shown, also one shown again while it shows
		int notices = 0;
		// Subscribed with the test object as owner, so the count runs on through both calls of
		// Fail.
		UI.SubscribeToOpenWindowEvent(this, w => notices += w is InGameNotificationWindow ? 1 : 0);
		// Opens the shop, makes an unpaid purchase, lets one frame pass for its notice, closes the
		// shop and returns how many notices opened meanwhile.
		int Fail()
		{
			game.Click("openBuyCoinsButton");
			Assert.True(game.RunUntil(() => UI.curOpenedWindow is ShopWindow));
			int before = notices;
			Buy(InnapMng.InnapSKUType.coin_pack_200);
			game.Frames(1);
			game.Click("_closeButton");
			return notices - before;
		}
		int alone = Fail();
		game.Click("openVIPButton");
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is VipWindow));
		game.Click("_btnClose");
		// After the VIP window was shown and closed, the same failure must open no more notices
		// than with no VIP window shown, so the closed window adds none.
		Assert.Equal(alone, Fail());
	}

	[Fact]
	public void RouletteSpinSpendsATicketAndGivesTheDrawnSegment()
	{
		using var game = Lobby();
		// only the first segment (50 coins) can be drawn
		lock (game.Server.State.Lock)
			foreach (var p in game.Server.State.Config["roulette.prizes"].Skip(1)) p["w"] = 0;
		int coins = game.Me.Coins;
		game.Click("_rouletteButton");
		Assert.True(game.RunUntil(() => Shows<RouletteWindow>(game, "_labelTickets='3'")));
		game.Click("_buttonPlay");
		// The spin is over when _buttonPlay can be found again and the tickets label reads 2; the
		// server must agree.
		Assert.True(game.RunUntil(() => Player.UiView.Find("_buttonPlay") != null && Shows<RouletteWindow>(game, "_labelTickets='2'")));
		Assert.Equal(2, game.Me.Tickets);
		game.Click("_buttonClose");
		Assert.True(game.RunUntil(() => Shows<StartGameWindow>(game, "coinsLabel='" + (coins + 50) + "'")));
	}

	[Fact]
	public void RouletteWithoutTicketsOffersThemThroughTheUnpaidStore()
	{
		using var game = Lobby();
		Server(game, p => p.Tickets = 0);
		game.Click("_rouletteButton");
		Assert.True(game.RunUntil(() => Shows<RouletteWindow>(game, "_labelTickets='0'")));
		game.Click("_buttonPlay");
		// With no tickets, play opens the tickets window offering the tickets_22 pack instead of
		// spinning.
		Assert.True(game.RunUntil(() => Shows<RouletteTicketsWindow>(game, "_textCoins='22'")));
		Buy(InnapMng.InnapSKUType.tickets_22);
		Assert.True(game.RunUntil(() => Shows<InGameNotificationWindow>(game, "Purchase failed")));
		// The unpaid purchase leaves the server's tickets at 0, and closing returns to the wheel.
		Assert.Equal(0, game.Me.Tickets);
		game.Click("_closeButton");
		Assert.True(game.RunUntil(() => UI.curOpenedWindow is RouletteWindow));
	}

	[Fact]
	public void FullSuperPrizeIsCollectedAndItsStageTaken()
	{
		using var game = Lobby();
		Server(game, p => p.SuperPrizeCounters[1] = 100);
		game.Click("_rouletteButton");
		Assert.True(game.RunUntil(() => Player.UiView.Find("_buttonOpen") != null));
		game.Click("_buttonOpen");
		// Collecting gives hat 1, resets the progress label to 0% and removes the open button.
		Assert.True(game.RunUntil(() => Shows<RouletteWindow>(game, "_labelProgress='Завершено: 0%'")));
		Assert.True(game.Me.Hats.ContainsKey("1"));
		Assert.Null(Player.UiView.Find("_buttonOpen"));
	}

	[Fact]
	public void ALaterSuperPrizeStageReadyOffersItsOpenButton()
	{
		using var game = Lobby();
		Server(game, p => { p.SuperPrizeStages[1] = 1; p.SuperPrizeCounters[1] = 100; });
		game.Click("_rouletteButton");
		Assert.True(game.RunUntil(() => Shows<RouletteWindow>(game, "_labelDesc='Collect the stars to get a top hat'")));
		game.Click("_buttonOpen");
		Assert.True(game.RunUntil(() => game.Me.Hats.ContainsKey("3")));
	}

	[Fact]
	public void RoulettePrizesFollowTheServerWhenTheWheelIsShownAgain()
	{
		using var game = Lobby();
		game.Click("_rouletteButton");
		Assert.True(game.RunUntil(() => Shows<RouletteWindow>(game, "_labelDesc='Collect the stars to get a cap'")));
		game.Click("_buttonClose");
		// meanwhile the super prize is taken to its end (over) and the server offers another one
		Server(game, p => p.SuperPrizeStages[1] = 3);
		lock (game.Server.State.Lock)
			((JArray)game.Server.State.Config["roulette.superPrizes"]).Add(JObject.Parse("{id:2,type:'hat',timer:86400,stages:[{i:'hats/3.png',t:'Top hat',l:'Collect the stars',reward:{hats:{'3':1}}}]}"));
		game.Click("_rouletteButton");
		// The reopened wheel must list only prize 2's item, as the server now offers; ?. and ==
		// true keep the condition false while the window is not open.
		Assert.True(game.RunUntil(() => game.Opened<RouletteWindow>()?.GetComponentsInChildren<RoulettePrizeItem>().Select(i => i.GetModel().id).SequenceEqual(new[] { 2 }) == true));
	}
}
