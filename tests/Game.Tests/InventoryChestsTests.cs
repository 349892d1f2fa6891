/*
 * Plays chests, the inventory's tabs, free coins and refused purchases from the lobby, and checks
 * each result in the client's models and labels and in the server's record of the player
 * (game.Me). Lobby takes the daily award and waits out the LoadingWindow; LobbyWith first edits
 * the server's configuration, then starts a rebuilt, fresh-process game whose login brings it.
 * Give changes the player under State.Lock and waits for a client sync, so the client's models
 * match the server before the next tap. Tab opens an inventory tab and waits until it is shown and
 * loaded, and Tap sends OnClick to an object held by reference and polls a condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Chests, the inventory's tabs (boosters, hats, ties, avatars) and free coins, as the player uses them from the lobby.</summary>
public class InventoryChestsTests
{
	/// <summary>The lobby with the daily award taken.</summary>
	static GameHarness Lobby() => TakeDailyAward(GameHarness.StartToLobby());

	/// <summary>
	/// Takes the award rather than closing it, so the coin snapshots in these tests are read after
	/// the award coins are added.
	/// </summary>
	static GameHarness TakeDailyAward(GameHarness game)
	{
		Assert.True(game.RunUntil(() => game.Opened<DailyAwardWindow>() != null));
		game.Click("_btnTake");
		// The LoadingWindow must also be gone, so the take request has finished before the test
		// goes on.
		Assert.True(game.RunUntil(() => game.Opened<StartGameWindow>() != null && game.Opened<LoadingWindow>() == null));
		return game;
	}

	/// <summary>The lobby once the app has started again (a new process) after a change of the lobby's configuration, which the login brings.</summary>
	static GameHarness LobbyWith(Action<GameServer.LobbyConfig> change)
	{
		// Start stops at the splash, before any login, so the config change below is in place for
		// the first login, which the rebuilt game makes.
		var game = GameHarness.Start();
		lock (game.Server.State.Lock) change(game.Server.State.Config);
		Engine.Reset();
		// Clears the static tables FreshProcess lists and the profile's settings, so they don't
		// carry from the first build into the second.
		GameHarness.FreshProcess();
		// The returned Scene is not stored, so game.Scene and game.UI still name the first build;
		// this class reaches the UI through the singleton and game.Opened instead.
		Player.SceneBuilder.Build(new Player.PlayerSettings { LobbyUrl = game.Server.BaseUrl });
		Assert.True(game.RunUntil(() => Singleton<UIManager>.Instance?.curOpenedScreen is SplashWindow && Singleton<UIManager>.Instance.curOpenedWindow == null));
		game.Click("skipButton");
		return TakeDailyAward(game);
	}

	/// <summary>Changes the player on the server (what rounds, chests and the roulette would give), then the client syncs.</summary>
	static void Give(GameHarness game, Action<GameServer.Player> change)
	{
		lock (game.Server.State.Lock) change(game.Me);
		bool synced = false;
		// The sync is how the client learns of the change; the wait ends when its callback runs.
		Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(a => synced = true);
		Assert.True(game.RunUntil(() => synced));
	}

	/// <summary>Opens the inventory with that lobby button and returns its tab of type T once shown.</summary>
	static T Tab<T>(GameHarness game, string button) where T : BaseWindowTab
	{
		game.Click(button);
		T tab = null;
		// Assigning tab inside the condition keeps the last found tab for return. The wait also
		// needs no LoadingWindow and, for the boosters tab, a hidden _loadingDiv, so the tab's
		// items exist before anything is tapped.
		Assert.True(game.RunUntil(() => (tab = game.Opened<InventoryWindow>()?.GetComponentsInChildren<T>().FirstOrDefault()) != null
			&& game.Opened<LoadingWindow>() == null && !(tab is InventoryBoostersTab b && b._loadingDiv.activeSelf)));
		return tab;
	}

	static void Tap(GameHarness game, GameObject go, Func<bool> until)
	{
		// For objects already in hand, where Click would need a name and an index among objects of
		// equal name.
		go.SendMessage("OnClick");
		Assert.True(game.RunUntil(until));
	}

	[Fact]
	public void AChestUnlocksOpensAndShowsItsPrizes()
	{
		using var game = Lobby();
		// The chest is made on the server and the sync brings it to the client; its server record
		// is kept to watch UnlockedTime.
		Give(game, p => game.Server.State.GiveChest(p, "chests_metal"));
		var chest = game.Me.Chests[0];
		game.Click("_btnCanUnlock");
		Assert.True(game.RunUntil(() => game.Opened<ChestWindow>() != null));
		Assert.Contains("'Metal chest'", game.Labels<ChestWindow>());
		game.Click("_buttonCanUnlock");
		// The server records the unlock as a nonzero UnlockedTime, and the client's model moves to
		// unlocking.
		Assert.True(game.RunUntil(() => chest.UnlockedTime > 0 && game.Opened<LoadingWindow>() == null));
		Assert.Equal(ChestState.unlocking, PlayerModelManager.Instance.chestsModel.GetChestModelById(chest.Id.ToString()).state);
		// the unlock time passes
		var later = game.Server.State.Now + 3601;
		// A fixed instant keeps the server's time from moving for the rest of the test; Give with
		// no change below is only a sync that brings the chest's new state.
		game.Server.State.Clock = () => DateTimeOffset.FromUnixTimeSeconds(later);
		int coins = game.Me.Coins;
		Give(game, p => { });
		game.Click("_buttonCanOpen");
		Assert.True(game.RunUntil(() => game.Opened<ChestResultWindow>() != null));
		// Opening removes the chest from the server's list.
		Assert.Empty(game.Me.Chests);
		Assert.Contains("'You opened a metal chest'", game.Labels<ChestResultWindow>());
		// coins, the wallet's parts and the shields, as the server rolled them
		Assert.Contains("_labelCount='#" + (game.Me.Coins - coins) + "'", game.Labels<ChestResultWindow>());
		// The shield count shown is Items[27] less the one shield the player already has, as the
		// booster tests' #1 before any buy shows.
		Assert.Contains("_labelCount='#" + (game.Me.Items[27] - 1) + "'", game.Labels<ChestResultWindow>());
		Assert.Equal(4, game.Opened<ChestResultWindow>().GetComponentsInChildren<ChestPrizeWidget>().Length);
		game.Click("_buttonOk");
		// The lobby label must come to match the server's balance with the chest's coins.
		Assert.True(game.RunUntil(() => game.Labels<StartGameWindow>()?.Contains("coinsLabel='" + game.Me.Coins + "'") == true));
	}

	[Fact]
	public void BoostersAreBoughtEquippedAndAPocketIsBought()
	{
		using var game = Lobby();
		Give(game, p => p.Exp = 100);
		var tab = Tab<InventoryBoostersTab>(game, "openInventoryButton");
		int coins = game.Me.Coins;
		// Booster entry 1 is the shield; tapping it opens the info panel.
		Tap(game, tab.Boosters[1].gameObject, () => tab._infoDiv.activeSelf);
		Assert.Equal("Shield", tab._infoTitle.text);
		game.Click("_buyButtons0");
		// One shield (item 27) costs 20 coins: the count goes from #1 to #2 and the server's coins
		// drop by 20.
		Assert.True(game.RunUntil(() => tab._infoCount.text == "#2" && game.Opened<LoadingWindow>() == null));
		Assert.Equal((2, coins - 20), (game.Me.Items[27], game.Me.Coins));
		Assert.Contains("coinsLabel='" + (coins - 20) + "'", game.Labels<InventoryWindow>());
		game.Click("_buttonTake");
		// _buttonTake puts the shield into pocket slot 0, and the server records it as
		// PocketItems[0].
		Assert.True(game.RunUntil(() => tab.Slots[0].CurrentSlot.item == 27));
		Assert.Equal(27, game.Me.PocketItems[0]);
		// Tapping locked slot 1 buys it: the server's open pockets go from 1 to 2 for another 100
		// coins, 120 spent in all.
		Tap(game, tab.Slots[1].gameObject, () => !tab.Slots[1].Locked);
		Assert.Equal((2, coins - 120), (game.Me.OpenPockets, game.Me.Coins));
	}

	[Fact]
	public void AnOwnedHatIsWorn()
	{
		using var game = Lobby();
		Give(game, p => p.Hats["2"] = 1);
		var tab = Tab<HatInventoryWindowTab>(game, "openHatsButton");
		var crown = tab.GetComponentsInChildren<HatWindowItem>().Single(h => h._tTitle.text == "Crown");
		// Two hats offer the gear button once hat 2 is owned.
		Assert.Equal(2, tab.GetComponentsInChildren<HatWindowItem>().Count(h => h._cToGear.activeSelf));
		// Wearing sets the server's Hat and the client's wearedHatId to 2.
		Tap(game, crown._cToGear, () => crown._cGeared.activeSelf && game.Opened<LoadingWindow>() == null);
		Assert.Equal(2, game.Me.Hat);
		Assert.Equal("2", PlayerModelManager.Instance.hatsModel.wearedHatId);
	}

	[Fact]
	public void ATieIsTakenWithWalletParts()
	{
		using var game = Lobby();
		// Three w1 parts, which tie 1 spends in full when worn.
		Give(game, p => p.Wallet["w1"] = 3);
		Tab<TiesInventoryWindowTab>(game, "openTiesButton");
		Assert.Contains("gearButtonText='Надеть'", game.Labels<InventoryWindow>());
		game.Click("gearButton");
		// The client wears tie 1, and the server holds Tie 1 with w1 at 0.
		Assert.True(game.RunUntil(() => PlayerModelManager.Instance.tiesModel.wearedTieId == "1" && game.Opened<LoadingWindow>() == null));
		Assert.Equal((1, 0), (game.Me.Tie, game.Me.Wallet["w1"]));
		// the chain now starts at the worn tie; the next one waits for its parts
		Assert.Contains("gearButtonText='Собери ресурсы'", game.Labels<InventoryWindow>());
		game.Click("gearButton");
		// The next tie lacks parts, so the tap opens its info window and the worn tie stays 1.
		Assert.True(game.RunUntil(() => game.Opened<TieInfoWindow>() != null));
		Assert.Equal(1, game.Me.Tie);
		// the rebuilt chain (pooled entries): the worn and the silver bow point on to the next one
		Assert.Equal(2, Active(game.Opened<InventoryWindow>(), "nextTieArrowGO"));
	}

	/// <summary>
	/// Counts by name what GetComponentsInChildren returns under the view; with Unity's default
	/// that leaves out inactive objects, so hidden pooled entries are not counted.
	/// </summary>
	static int Active(Component view, string name) => view.GetComponentsInChildren<Transform>().Count(t => t.name == name);

	[Fact]
	public void TiesShownAgainKeepEachTiesBoostersAndTheHelpOnTheNoTieEntryAlone()
	{
		using var game = Lobby();
		// Switching to hats and back makes the ties list rebuild from its pool.
		Tab<TiesInventoryWindowTab>(game, "openTiesButton");
		Tab<HatInventoryWindowTab>(game, "hatsModeButton");
		Tab<TiesInventoryWindowTab>(game, "tiesModeButton");
		var inventory = game.Opened<InventoryWindow>();
		// the pooled entries come back in another order: one help (the "no tie" entry's), the boosters of bows 1, 2 and 3
		Assert.Equal(1, Active(inventory, "firstTieHelpGO"));
		Assert.Equal(1 + 2 + 3, inventory.GetComponentsInChildren<TieBoosterItem>().Length);
	}

	[Fact]
	public void ANextTieWithAnEmptyPriceWaitsForItsUpgradePrice()
	{
		// the lobby sends the silver bow's price as an empty object beside its upgrade price
		using var game = LobbyWith(c => c["configurations.ties"]["2"]["price"] = new Newtonsoft.Json.Linq.JObject());
		// With tie 1 worn, the silver bow (tie 2) is next in the chain.
		Give(game, p => { p.Tie = 1; p.Ties.Add("1"); });
		Tab<TiesInventoryWindowTab>(game, "openTiesButton");
		// The empty price must not make the silver bow wearable; the button asks for parts
		// instead.
		Assert.Contains("gearButtonText='Собери ресурсы'", game.Labels<InventoryWindow>());
		Assert.DoesNotContain("gearButtonText='Надеть'", game.Labels<InventoryWindow>());
	}

	[Fact]
	public void AnAvatarPackIsBoughtAndItsAvatarChosen()
	{
		using var game = Lobby();
		// 600 coins against a pack that costs 500, leaving the 100 asserted below.
		Give(game, p => p.Coins = 600);
		var tab = Tab<InventoryAvatarsTab>(game, "openAvatarsButton1");
		game.Click("buyPackButton");
		Assert.True(game.RunUntil(() => game.Me.SkinPacks.Contains("1") && game.Opened<LoadingWindow>() == null));
		Assert.Equal(100, game.Me.Coins);
		Assert.True(PlayerModelManager.Instance.skinPacksModel.IsUserHasAvatarPack("1"));
		Assert.Contains("coinsLabel='100'", game.Labels<InventoryWindow>());
		// The avatar widgets of the pack whose label reads Animals.
		var animals = tab.scrollItems.Single(w => w.GetComponentsInChildren<UILabel>().Any(l => l.text == "Animals")).GetComponentsInChildren<AvatarInPackWidget>();
		// the pack's first avatar (by level: 4, then 5)
		Tap(game, animals[0].GetComponentsInChildren<UIButton>()[0].gameObject, () => PlayerModelManager.Instance.skinPacksModel.curAvatarId == 4);
		// the second needs level 3: bought, it stays locked
		Tap(game, animals[1].GetComponentsInChildren<UIButton>()[0].gameObject, () => true);
		Assert.True(PlayerModelManager.Instance.skinPacksModel.curAvatarId == 4);
	}

	[Fact]
	public void AWatchedAdGivesFreeCoins()
	{
		using var game = Lobby();
		int coins = game.Me.Coins;
		game.Click("_freeCoinsWindow");
		Assert.True(game.RunUntil(() => game.Opened<FreeCoinsWindow>() != null));
		Assert.Contains("_lblAdsPrize='+3'", game.Labels<FreeCoinsWindow>());
		game.Click("_btnAds");
		// The server has the 3 coins once the lobby is back; the label may lag, hence its own wait
		// below.
		Assert.True(game.RunUntil(() => game.Opened<StartGameWindow>() != null && game.Opened<LoadingWindow>() == null));
		Assert.Equal(coins + 3, game.Me.Coins);
		Assert.True(game.RunUntil(() => game.Labels<StartGameWindow>().Contains("coinsLabel='" + (coins + 3) + "'")));
	}

	[Fact]
	public void FreeCoinsShowsItsRandomBoostersWithFewerOnSaleThanPictures()
	{
		// one booster on sale (invisibility) for the window's three pictures
		using var game = LobbyWith(c => { foreach (var item in c["inventory.items"]) if ((int)item["id"] != 3) item["soldOut"] = 1; });
		game.Click("_freeCoinsWindow");
		// ?. and == true keep the condition false while the window is not open; it passes once
		// each UITexture in the window has a texture.
		Assert.True(game.RunUntil(() => game.Opened<FreeCoinsWindow>()?.GetComponentsInChildren<UITexture>().All(t => t.mainTexture != null) == true));
		Assert.Contains("_lblAdsPrize='+3'", game.Labels<FreeCoinsWindow>());
		game.Click("_btnClose");   // closed, its sign-in listener (a static list) does not reach later tests
	}

	[Fact]
	public void OneChestUnlocksAtATimeAndAnUnpaidOpenNowKeepsTheOtherLocked()
	{
		using var game = Lobby();
		// The wood chest is given first; the client's models are read below by ids 1 and 2.
		Give(game, p => { game.Server.State.GiveChest(p, "chests_wood"); game.Server.State.GiveChest(p, "chests_metal"); });
		var chests = PlayerModelManager.Instance.chestsModel;
		game.Click("_btnCanUnlock");
		Assert.True(game.RunUntil(() => game.Opened<ChestWindow>() != null));
		game.Click("_buttonCanUnlock");
		Assert.True(game.RunUntil(() => chests.GetChestModelById("1").state == ChestState.unlocking && game.Opened<LoadingWindow>() == null));
		game.Click("_buttonClose");
		// the second chest still shows "unlock" until a sync: the server refuses it
		Assert.True(game.RunUntil(() => game.Opened<StartGameWindow>() != null));
		game.Click("_btnCanUnlock");
		Assert.True(game.RunUntil(() => game.Opened<ChestWindow>() != null));
		// The client still offers unlock on the second chest, but the server refuses it while
		// another is unlocking, leaving its UnlockedTime at 0.
		game.Click("_buttonCanUnlock");
		Assert.True(game.RunUntil(() => game.Opened<LoadingWindow>() == null));
		Assert.Equal(0, game.Me.Chests[1].UnlockedTime);
		Give(game, p => { });
		// After a sync the client shows the second chest locked again.
		Assert.Equal(ChestState.locked, chests.GetChestModelById("2").state);
		// "open now" is a store purchase: the device answers unpaid
		game.Click("_buttonLocked");
		Assert.True(game.RunUntil(() => game.Opened<InGameNotificationWindow>() != null && game.Opened<LoadingWindow>() == null));
		// The device was asked for the chests_metal purchase; the server lists it as pending and
		// keeps the chest locked.
		Assert.Contains("chests_metal", AndroidDevice.Calls.SelectMany(c => c.Args).OfType<string>());
		Assert.Equal(new[] { "chests_metal" }, game.Me.PendingChestPurchases);
		Assert.Equal("locked", game.Server.State.ChestState(game.Me, game.Me.Chests[1]));
		// paid, the store confirms it to the server and the sync after the purchase brings the chest open
		AndroidDevice.PurchasesPaid = true;
		game.Click("_buttonLocked");
		// Marks the pending purchase paid on the server; the sync that follows moves the second
		// chest to canOpen and the chest window offers _buttonCanOpen.
		game.Server.State.CompletePurchase(game.Me, "chests_metal");
		Assert.True(game.RunUntil(() => chests.GetChestModelById("2").state == ChestState.canOpen && game.Opened<LoadingWindow>() == null));
		Assert.Contains(game.Opened<ChestWindow>().GetComponentsInChildren<UIButton>(), b => b.name == "_buttonCanOpen");
	}

	[Fact]
	public void AChestOpenedBeforeTheServersUnlockTimeIsRefusedAndSyncedBack()
	{
		using var game = Lobby();
		Give(game, p => game.Server.State.GiveChest(p, "chests_wood"));
		game.Click("_btnCanUnlock");
		Assert.True(game.RunUntil(() => game.Opened<ChestWindow>() != null));
		game.Click("_buttonCanUnlock");
		var chests = PlayerModelManager.Instance.chestsModel;
		Assert.True(game.RunUntil(() => chests.GetChestModelById("1").state == ChestState.unlocking));
		// the client's countdown runs out (frames of the engine's longest step) while the server's clock stands still
		Assert.True(Player.SceneBuilder.RunUntil(() => chests.GetChestModelById("1").state == ChestState.canOpen, 3000, Time.maximumDeltaTime, 0));
		game.Click("_buttonCanOpen");
		// The server refuses the open: the chest window closes and a notice opens.
		Assert.True(game.RunUntil(() => game.Opened<ChestWindow>() == null && game.Opened<InGameNotificationWindow>() != null));
		Assert.True(game.RunUntil(() => chests.GetChestModelById("1").state == ChestState.unlocking));
		// The sync back returns the client to unlocking, and the chest is still the server's only
		// one.
		Assert.Single(game.Me.Chests);
	}

	[Fact]
	public void BoostersThePlayerCantAffordOpenTheShopOrTheNeedDiamondsWindow()
	{
		using var game = Lobby();
		Give(game, p => p.Exp = 500);
		var tab = Tab<InventoryBoostersTab>(game, "openInventoryButton");
		// Big shield: 2 diamonds each, ten cost 20 of the 5
		Tap(game, tab.Boosters[2].gameObject, () => tab._infoTitle.text == "Big shield");
		game.Click("_buyButtons1");
		// Buying beyond the player's diamonds opens NeedHatWindow, whose _btnHat leads to the hats
		// tab.
		Assert.True(game.RunUntil(() => game.Opened<NeedHatWindow>() != null));
		game.Click("_btnHat");
		Assert.True(game.RunUntil(() => game.Opened<InventoryWindow>()?.GetComponentsInChildren<HatInventoryWindowTab>().Length > 0));
		game.Click("boostersModeButton");
		// Back on boosters, the wait needs booster 0 active again before it is tapped.
		Assert.True(game.RunUntil(() => game.Opened<LoadingWindow>() == null && tab.Boosters[0].gameObject.activeSelf));
		// Invisibility: 30 coins each, a hundred cost 3000
		Tap(game, tab.Boosters[0].gameObject, () => tab._infoTitle.text == "Invisibility");
		game.Click("_buyButtons2");
		// 3000 coins is more than the player holds, so the shop opens.
		Assert.True(game.RunUntil(() => game.Opened<ShopWindow>() != null));
		Assert.Equal((0, 0), (game.Me.Items.GetValueOrDefault(3), game.Me.Items.GetValueOrDefault(28)));
	}

	[Fact]
	public void PurchasesTheServerRefusesChangeNothing()
	{
		using var game = Lobby();
		Give(game, p => { p.Exp = 100; p.Coins = 600; p.Wallet["w1"] = 3; });
		// spent elsewhere: the client still shows 600
		lock (game.Server.State.Lock) game.Me.Coins = 10;
		var tab = Tab<InventoryBoostersTab>(game, "openInventoryButton");
		Tap(game, tab.Boosters[1].gameObject, () => tab._infoDiv.activeSelf);
		game.Click("_buyButtons0");
		Assert.True(game.RunUntil(() => game.Opened<LoadingWindow>() == null));
		// The server refuses the shield for lack of coins: the label stays #1 and the server still
		// holds one.
		Assert.Equal(("#1", 1), (tab._infoCount.text, game.Me.Items[27]));
		Tap(game, tab.Slots[1].gameObject, () => game.Opened<LoadingWindow>() == null);
		// The pocket buy is refused too, so slot 1 stays locked.
		Assert.True(tab.Slots[1].Locked);
		game.Click("avatarModeButton");
		Assert.True(game.RunUntil(() => game.Opened<InventoryWindow>().GetComponentsInChildren<AvatarPackWidget>().Length > 0));
		game.Click("buyPackButton");
		Assert.True(game.RunUntil(() => game.Opened<InGameNotificationWindow>() != null && game.Opened<LoadingWindow>() == null));
		Assert.Contains("Purchase failed", game.Labels<InGameNotificationWindow>());
		// The avatar pack is refused with a notice and not added on the client.
		Assert.False(PlayerModelManager.Instance.skinPacksModel.IsUserHasAvatarPack("1"));
		// The server's coins and open pockets are unchanged by these refusals.
		Assert.Equal((10, 1), (game.Me.Coins, game.Me.OpenPockets));
		// With the parts taken away on the server too, the tie gear below is refused.
		lock (game.Server.State.Lock) game.Me.Wallet["w1"] = 0;
		game.Click("tiesModeButton");
		Assert.True(game.RunUntil(() => game.Opened<InventoryWindow>().GetComponentsInChildren<TieWindowItem>().Length > 0));
		game.Click("gearButton");
		Assert.True(game.RunUntil(() => game.Opened<LoadingWindow>() == null));
		// ?? "" maps a client with no worn tie to the empty string; neither side has a tie.
		Assert.Equal(("", 0), (PlayerModelManager.Instance.tiesModel.wearedTieId ?? "", game.Me.Tie));
	}

	[Fact]
	public void TheRoundEndFreeCoinsPromoGivesTheLowPrizeAfterTheDaysUsualAds()
	{
		using var game = Lobby();
		int coins = game.Me.Coins;
		// Uses up the day's usual ad prizes through the profile's counter, once for each prize the
		// config allows, so the promo offers its lower prize.
		for (int i = 0; i < AppConfigManager.Instance.freeCoinsAdsUsualPrizePerDay; i++) PlayerProfile.AddFreeCoinsAdsShowdTime();
		// as the round end's promo step opens it
		new ShowPromoWindowTask(ShowPromoWindowTask.Type.freeCoinsMini).Launch();
		Assert.True(game.RunUntil(() => game.Opened<FreePromoWindow>() != null));
		// +2, below the +3 of the usual ad prize.
		Assert.Contains("_lblAdsPrize='+2'", game.Labels<FreePromoWindow>());
		game.Click("_btnAds");
		Assert.True(game.RunUntil(() => game.Opened<FreePromoWindow>() == null && game.Opened<LoadingWindow>() == null));
		// The server pays the 2 coins.
		Assert.Equal(coins + 2, game.Me.Coins);
	}
}
