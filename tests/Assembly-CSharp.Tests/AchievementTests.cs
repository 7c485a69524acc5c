using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AchievementTests
{
	internal static string Achievement(string id, string type, int order, int required, string previous)
	{
		return "\"" + id + "\":{\"AchievementId\":\"" + id + "\",\"AchievementType\":\"" + type + "\",\"Order\":" + order +
			",\"ScoreRequired\":" + required + ",\"EventId\":\"ev_1\"" + (previous == null ? "" : ",\"PreviousAchievement\":\"" + previous + "\"") +
			",\"reward_list\":[{\"item_id\":\"hc\",\"class\":\"all\",\"count\":10}]}";
	}

	/// <summary>The boss event as the role data carries it: progress per type, rewards claimed so far.</summary>
	internal static Hashtable BossEvent(Hashtable progress, Hashtable claimed)
	{
		return WorldKit.H("event_id", "ev_1",
			"event_list", WorldKit.H("ev_1", WorldKit.H("achievement_reward", claimed, "boss_list", WorldKit.H("boss_1", 1.0),
				"total_vp", 40, "progress", progress)),
			"event_config_data", WorldKit.H("title", "IDS_EV1", "start_time", 0, "end_time", 4102444800));
	}

	[Fact]
	public void ReachedUnclaimedAchievementsOfTheRunningEventAreCountedUntilClaimed()
	{
		WorldKit.Table("JsonData/EventAchievementData", "{" +
			Achievement("vp_10", "EventVPScore", 1, 10, null) + "," +
			Achievement("vp_40", "EventVPScore", 2, 40, "vp_10") + "," +
			Achievement("vp_100", "EventVPScore", 3, 100, "vp_40") + "," +
			Achievement("kills_5", "EventKills", 4, 5, null) + "}");
		WorldKit.Tutorials();
		RoleInfo role = WorldMapTests.SignIn(12, new Hashtable());

		role.Retrieve(WorldKit.H("eventboss", BossEvent(WorldKit.H("EventVPScore", 40), new Hashtable())));
		Assert.Equal(2, role.GetAvailableBossEventAchievement());
		Assert.Equal(40, role.bossEvent.GetCurrentScore("EventVPScore"));
		Assert.Equal(0, role.bossEvent.GetCurrentScore("EventKills"));

		// A claim reply carries the event again with the reward recorded.
		role.ParseCgsResultForEvent(WorldKit.H("eventboss", BossEvent(WorldKit.H("EventVPScore", 40, "EventKills", 5), WorldKit.H("vp_10", 1700000000))));
		Assert.Equal(2, role.GetAvailableBossEventAchievement());
		Assert.True(role.bossEvent.achievedRewards.ContainsKey("vp_10"));

		// No running event: nothing to claim.
		role.ParseCgsResultForEvent(WorldKit.H("eventboss", WorldKit.H("event_id", string.Empty)));
		Assert.Null(role.bossEvent);
		Assert.Equal(0, role.GetAvailableBossEventAchievement());
	}

	/// <summary>The achievement screen as its prefab holds it (one item template in the table, the
	/// two tabs) and the reward screen that shows a received item; vp_10/vp_40/vp_100 and kills_5 of ev_1.</summary>
	static UIAchievement Screen(Hashtable progress, Hashtable claimed)
	{
		WorldKit.Tutorials();
		RoleInfo role = WorldMapTests.SignIn(12, new Hashtable(), null, () =>
		{
			WorldKit.Table("JsonData/EventAchievementData", "{" +
				Achievement("vp_10", "EventVPScore", 1, 10, null) + "," +
				Achievement("vp_40", "EventVPScore", 2, 40, "vp_10") + "," +
				Achievement("vp_100", "EventVPScore", 3, 100, "vp_40") + "," +
				Achievement("kills_5", "EventKills", 4, 5, null) + "}");
			WorldKit.Table("JsonData/PlayerBasicData", "{\"pvp_unlock_level\":{\"Value\":15}}");
			WorldKit.Table("JsonData/CurrencyData", "{\"hc\":{\"Type\":\"currency\",\"Icon\":\"Assets/UI/Icons/hc.png\"}}");
		});
		GameObject.Find("GlobalManager").AddComponent<GeneralTipsManager>();
		// A fresh reward queue: the manager outlives scenes.
		typeof(SingletonPtr<ReceiveItemsManager>).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Timer.TrySyncServerTime(WorldKit.H("server_time", (double)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
		role.Retrieve(WorldKit.H("eventboss", BossEvent(progress, claimed)));

		UIAchievement screen = WorldKit.Screen<UIAchievement>("UIAchievement", a =>
		{
			a.itemTemplate.transform.parent = a.table.transform;
			a.itemTemplate.progressBar.foregroundWidget = WorldKit.Child<UISprite>(a.itemTemplate.progressBar.transform, "foreground");
			foreach (UIButton tab in new[] { a.pvpTabButton, a.eventBossTabButton })
			{
				WorldKit.Child<Transform>(tab.transform, "Select");
				WorldKit.Child<Transform>(tab.transform, "UnSelect");
			}
			a.eventBossAchieventCountLabels = new[] { WorldKit.Child<UILabel>(a.eventBossTabButton.transform, "count") };
		});
		EngineHost.BeginBuild();
		GameObject reward = new GameObject(ReceiveItemsManager.NodeName);
		Transform frame = WorldKit.Child<TweenAlpha>(reward.transform, "Frame").transform;
		frame.gameObject.AddComponent<TweenScale>();
		Transform icon = WorldKit.Child<UITexture>(frame, "icon").transform;
		WorldKit.Child<UISprite>(icon, "bg");
		WorldKit.Child<UISprite>(icon, "extra_sprite");
		WorldKit.Child<UILabel>(frame, "namecount");
		UIRecieveItems rewardScreen = reward.AddComponent<UIRecieveItems>();
		EngineHost.EndBuild();
		WorldKit.UIRoot(WorldKit.CurrencyBar(), screen, rewardScreen);

		UIAchievement.OpenNode(UIAchievement.AchievementType.EventBoss);
		// No PvP season is known yet: the screen opens once the PvP data has come.
		WorldKit.Reply(WorldKit.Request("pvp.get_pvp_data"), 0, new Hashtable());
		return screen;
	}

	static List<UIAchievementItem> Shown(UIAchievement screen)
	{
		List<UIAchievementItem> items = new List<UIAchievementItem>();
		foreach (UIAchievementItem item in screen.table.GetComponentsInChildren<UIAchievementItem>())
			items.Add(item);
		return items;
	}

	static string Title(UIAchievementItem item)
	{
		return item.progressLabel.text + (item.claimButton.gameObject.activeSelf ? " claim" : "") + (item.achievedObject.activeSelf ? " done" : "");
	}

	[Fact]
	public void ClaimingAReachedAchievementSendsItToTheServerAndShowsTheReward()
	{
		UIAchievement screen = Screen(WorldKit.H("EventVPScore", 10), new Hashtable());
		UIAchievementItem vp10 = Shown(screen)[0];
		Assert.Equal("10/10 claim", Title(vp10));
		Assert.Equal("1", screen.eventBossAchieventCountLabels[0].text);

		vp10.ClaimButtonClicked();
		BnMessage claim = WorldKit.Request("raidboss.claim_achievement_reward");
		Assert.Equal("ev_1", WorldKit.Sent(claim)["event_id"]);
		Assert.Equal("vp_10", WorldKit.Sent(claim)["achievement_id"]);
		WorldKit.Reply(claim, 0, WorldKit.H("eventboss", BossEvent(WorldKit.H("EventVPScore", 10), WorldKit.H("vp_10", 1700000000)),
			"account", WorldKit.H("hc", 110)));

		Assert.Equal("10/10 done", Title(vp10));
		Assert.False(screen.eventBossAchieventCountLabels[0].gameObject.activeSelf);
		Assert.Equal(110, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal("hc", ReceiveItemsManager.Instance.curShowItem.ItemId);
		Assert.Equal("IDS_HC 10", GameObject.Find(ReceiveItemsManager.NodeName).transform.FindChild("Frame/namecount").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TheListPutsClaimableFirstAndClaimedLastAndHidesAStepUntilTheOneBeforeIsReached()
	{
		UIAchievement screen = Screen(WorldKit.H("EventVPScore", 40, "EventKills", 1), WorldKit.H("vp_10", 1700000000));
		List<string> shown = Shown(screen).ConvertAll(Title);
		// vp_100 shows because vp_40 is reached; claimed vp_10 goes last.
		Assert.Equal(new[] { "40/40 claim", "40/100", "1/5", "10/10 done" }, shown);

		screen = Screen(WorldKit.H("EventVPScore", 12), new Hashtable());
		Assert.Equal(new[] { "10/10 claim", "12/40", "0/5" }, Shown(screen).ConvertAll(Title));
	}

	[Fact]
	public void ARefusedClaimShowsTheErrorAndKeepsTheRewardClaimable()
	{
		UIAchievement screen = Screen(WorldKit.H("EventVPScore", 10), new Hashtable());
		UIAchievementItem vp10 = Shown(screen)[0];

		vp10.ClaimButtonClicked();
		WorldKit.Reply(WorldKit.Request("raidboss.claim_achievement_reward"), 1203, null);

		Assert.Single(WorldKit.Boxes());
		Assert.Equal("10/10 claim", Title(vp10));
		Assert.Null(ReceiveItemsManager.Instance.curShowItem);
		Assert.Equal(100, PlayerAccountManager.Instance.accountInfo.HCCount);
	}
}
