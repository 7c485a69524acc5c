using System.Collections;
using UnityEngine;
using Xunit;

public class AchievementTests
{
	static string Achievement(string id, string type, int order, int required, string previous)
	{
		return "\"" + id + "\":{\"AchievementId\":\"" + id + "\",\"AchievementType\":\"" + type + "\",\"Order\":" + order +
			",\"ScoreRequired\":" + required + ",\"EventId\":\"ev_1\"" + (previous == null ? "" : ",\"PreviousAchievement\":\"" + previous + "\"") +
			",\"reward_list\":[{\"item_id\":\"hc\",\"class\":\"all\",\"count\":10}]}";
	}

	/// <summary>The boss event as the role data carries it: progress per type, rewards claimed so far.</summary>
	static Hashtable BossEvent(Hashtable progress, Hashtable claimed)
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
}
