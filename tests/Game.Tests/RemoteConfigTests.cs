/*
 * Checks that AppConfigManager.SetupRemoteConfigFromJson maps a login body's JSON, with nested
 * objects, an array and a string-keyed reward map, onto remoteConfig, and that a second call
 * replaces the config instead of merging into it.
 */
using UnityEngine;
using Xunit;

public class RemoteConfigTests
{
	[Fact]
	public void LoginBodyFillsTheRemoteConfig()
	{
		// Resetting clears objects from earlier tests so this manager stands alone.
		Engine.Reset();
		var config = new GameObject("AppConfigManager").AddComponent<AppConfigManager>();
		config.SetupRemoteConfigFromJson(@"{""coins_connect_vk"":100,""onlineStep"":3,""vkGroupsIcons"":[""g/1.png""],
			""prices"":{""vip"":{""vip_1"":10,""vip_7"":50,""vip_30"":150}},
			""shares"":{""vk"":{""coins2xWnd"":{""daylimit"":2},""friendsInviteWnd"":{""daylimit"":1},""mass400Wnd"":{""daylimit"":0}}},
			""noobAssist"":{""games"":4,""reward"":0,""rewards"":{""10"":{""reward"":{""resources"":{""coins"":100}}}}},
			""servers"":[]}");

		var rc = config.remoteConfig;
		Assert.Equal(100, rc.coins_connect_vk);
		Assert.Equal(3, rc.onlineStep);
		Assert.Equal("g/1.png", rc.vkGroupsIcons[0]);
		Assert.Equal(50, rc.prices.vip.vip_7);
		Assert.Equal(2, rc.shares.vk.coins2xWnd.daylimit);
		Assert.Equal(4, rc.noobAssist.games);
		Assert.True(rc.noobAssist.rewards.TryGetValue("10", out var tier));
		Assert.Equal(100, tier.reward.resources.coins);

		config.SetupRemoteConfigFromJson(@"{""onlineStep"":0}");
		// The second JSON has no noobAssist, and the earlier value is not kept.
		Assert.Null(config.remoteConfig.noobAssist);
		Engine.Reset();
	}
}
