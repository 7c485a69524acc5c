using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The achievements of the boss event and of the arena: their count on the role (without servers), the
/// event's progress from a boss beaten on the stand-in, the achievement screen (UIAchievement) and its
/// claims (raidboss.claim_achievement_reward, pvp.claim_reward) with the reward shown, the host's screens
/// both; the received items shown one after another.
/// </summary>
public class AchievementTests : System.IDisposable
{
	public void Dispose()
	{
		BattleKit.End();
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
		// The shipped achievements of ev_1: vp_5, then vp_40 and vp_100 one after another; kills_2.
		int vp = GameTables.Number("EventAchievementData", "vp_40", "ScoreRequired"), kills = GameTables.Number("EventAchievementData", "kills_2", "ScoreRequired");
		RoleInfo role = WorldMapTests.SignIn(12, new Hashtable(), BattleKit.TutorialsDone());

		// vp_5 and vp_40 reached, vp_100 not.
		role.Retrieve(WorldKit.H("eventboss", BossEvent(WorldKit.H("EventVPScore", vp), new Hashtable())));
		Assert.Equal(2, role.GetAvailableBossEventAchievement());
		Assert.Equal(vp, role.bossEvent.GetCurrentScore("EventVPScore"));
		Assert.Equal(0, role.bossEvent.GetCurrentScore("EventKills"));

		// A claim reply carries the event again with the reward recorded: vp_40 and kills_2 are left.
		role.ParseCgsResultForEvent(WorldKit.H("eventboss", BossEvent(WorldKit.H("EventVPScore", vp, "EventKills", kills), WorldKit.H("vp_5", 1700000000))));
		Assert.Equal(2, role.GetAvailableBossEventAchievement());
		Assert.True(role.bossEvent.achievedRewards.ContainsKey("vp_5"));

		// No running event: nothing to claim.
		role.ParseCgsResultForEvent(WorldKit.H("eventboss", WorldKit.H("event_id", string.Empty)));
		Assert.Null(role.bossEvent);
		Assert.Equal(0, role.GetAvailableBossEventAchievement());
	}

	/// <summary>The host's achievement screen; a fresh reward queue (the manager outlives scenes).</summary>
	static UIAchievement Screen()
	{
		typeof(SingletonPtr<ReceiveItemsManager>).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		return UIManager.Instance._uiNodeRoot.Find("UIAchievement").GetComponent<UIAchievement>();
	}

	/// <summary>A warrior of level 20 with the achievement screens; the screen opened on a tab once the PvP data has come.</summary>
	static ServerWorld Open(UIAchievement.AchievementType tab, System.Action<ServerWorld> before, out UIAchievement screen)
	{
		ServerWorld world = BattleKit.Play(20, "{}", null);
		UIAchievement made = screen = Screen();
		if (before != null)
			before(world);
		UIAchievement.OpenNode(tab);
		BattleKit.Until(() => made.gameObject.activeSelf, "the achievements");
		return world;
	}

	/// <summary>The role's boss event on the stand-in with this progress and these rewards claimed, as the client then reads it.</summary>
	static void Progress(ServerWorld world, string progress, string claimed)
	{
		world.Send(CGSGenerator.GetBossEventList());
		world.Change(role =>
		{
			JsonObject ev = (JsonObject)role["eventboss"]["event_list"]["ev_1"];
			ev["progress"] = JsonNode.Parse(progress);
			ev["achievement_reward"] = JsonNode.Parse(claimed);
		});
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

	static string RewardShown()
	{
		return GameObject.Find(ReceiveItemsManager.NodeName).transform.FindChild("Frame/namecount").GetComponent<UILabel>().text;
	}

	[Fact]
	public void BeatingABossOfTheEventRaisesItsProgressAndTheReachedAchievementIsClaimedForItsReward()
	{
		using (ServerWorld world = BattleKit.Play(20, "{}", null))
		{
			UIAchievement screen = Screen();
			world.Send(CGSGenerator.GetBossEventList());
			// the boss's quest panel sets the category, its fight button starts it
			LevelManager.Instance.CurrentGameCategorys = LevelManager.Categorys.BossEvent;
			UIWorldMap.Fight(LevelManager.Categorys.BossEvent, string.Empty, "boss_1", "m_boss_1", string.Empty, string.Empty);
			BattleKit.Until(() => LevelManager.Instance.LevelState == LevelManager.LevelStates.InLevel, "the boss's level");
			Assert.Equal(3, PlayerAccountManager.Instance.accountInfo.curRoleInfo.bp.curCount);
			LevelManager.Instance.EndLevel(LevelManager.EndLevelResult.Victory);
			BattleKit.Until(() => LevelManager.Instance.BattleEndHashTable != null, "the end's reply");

			// boss_1's VPReward, one boss beaten, boss_2 reached
			RoleInfo.BossEvent ev = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent;
			Assert.Equal(5, ev.totalVp);
			Assert.Equal(5, ev.GetCurrentScore("EventVPScore"));
			Assert.Equal(new[] { "boss_1", "boss_2" }, ev.bossList.Keys.OrderBy(k => k));

			UIAchievement.OpenNode(UIAchievement.AchievementType.EventBoss);
			BattleKit.Until(() => screen.gameObject.activeSelf, "the achievements");
			UIAchievementItem vp5 = Shown(screen)[0];
			Assert.Equal("5/5 claim", Title(vp5));
			Assert.Equal("1", screen.eventBossAchieventCountLabels[0].text);
			long hc = PlayerAccountManager.Instance.accountInfo.HCCount;

			vp5.ClaimButtonClicked();
			BattleKit.Until(() => Title(vp5) == "5/5 done", "the claim");
			Assert.False(screen.eventBossAchieventCountLabels[0].gameObject.activeSelf);
			Assert.Equal(hc + 10, PlayerAccountManager.Instance.accountInfo.HCCount);
			Assert.Equal(hc + 10, (long)world.Player["game_info"]["hc"]);
			Assert.Equal("hc", ReceiveItemsManager.Instance.curShowItem.ItemId);
			Assert.Equal("IDS_HC 10", RewardShown());
		}
	}

	[Fact]
	public void TheListPutsClaimableFirstAndClaimedLastAndHidesAStepUntilTheOneBeforeIsReached()
	{
		UIAchievement screen;
		using (ServerWorld world = Open(UIAchievement.AchievementType.EventBoss, w => Progress(w, "{\"EventVPScore\":40,\"EventKills\":1}", "{\"vp_5\":1700000000}"), out screen))
		{
			// vp_100 shows because vp_40 is reached; the nearer of the rest first; claimed vp_5 goes last.
			Assert.Equal(new[] { "40/40 claim", "1/2", "40/100", "5/5 done" }, Shown(screen).ConvertAll(Title));
		}
		using (ServerWorld world = Open(UIAchievement.AchievementType.EventBoss, w => Progress(w, "{\"EventVPScore\":12}", "{}"), out screen))
			Assert.Equal(new[] { "5/5 claim", "12/40", "0/2" }, Shown(screen).ConvertAll(Title));
	}

	[Fact]
	public void AClaimTheServerRefusesShowsTheErrorAndKeepsTheRewardClaimable()
	{
		UIAchievement screen;
		using (ServerWorld world = Open(UIAchievement.AchievementType.EventBoss, w => Progress(w, "{\"EventVPScore\":5}", "{}"), out screen))
		{
			UIAchievementItem vp5 = Shown(screen)[0];
			long hc = PlayerAccountManager.Instance.accountInfo.HCCount;
			// claimed meanwhile from another device
			world.Role()["eventboss"]["event_list"]["ev_1"]["achievement_reward"]["vp_5"] = 1700000000;

			vp5.ClaimButtonClicked();
			BattleKit.Until(() => WorldKit.Boxes().Count > 0, "the error");
			Assert.Equal("5/5 claim", Title(vp5));
			Assert.Null(ReceiveItemsManager.Instance.curShowItem);
			Assert.Equal(hc, PlayerAccountManager.Instance.accountInfo.HCCount);
		}
	}

	[Fact]
	public void AnArenaAchievementReachedThisSeasonIsClaimedForItsReward()
	{
		UIAchievement screen;
		using (ServerWorld world = Open(UIAchievement.AchievementType.PVP, w =>
			{
				// one fight won this season
				w.Send(CGSGenerator.GetPVPInfoAndConfig());
				w.Role()["pvp_info"]["tournament_data"]["progress"]["PVPWinMatch"] = 1;
			}, out screen))
		{
			UIAchievementItem win = Shown(screen)[0];
			Assert.Equal("1/1 claim", Title(win));
			long hc = PlayerAccountManager.Instance.accountInfo.HCCount;

			win.ClaimButtonClicked();
			BattleKit.Until(() => Title(win) == "1/1 done", "the claim");
			Assert.Equal(hc + 20, PlayerAccountManager.Instance.accountInfo.HCCount);
			Assert.True(PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo.achievedRewards.ContainsKey("win_1"));
			Assert.Equal("IDS_HC 20", RewardShown());
		}
	}

	[Fact]
	public void ReceivedItemsShowOneAtATimeEachFadingOutBeforeTheNext()
	{
		using (ServerWorld world = BattleKit.Play(20, "{}", null))
		{
			Screen();
			ReceiveItemsManager.PushItem("hc", 10, true);
			ReceiveItemsManager.PushItem("gem_red", 3, false);
			GameObject shown = UIManager.Instance._uiNodeRoot.Find(ReceiveItemsManager.NodeName).gameObject;
			Assert.True(shown.activeSelf);
			Assert.Equal("IDS_HC 10", RewardShown());

			EngineHost.Step(3f);
			BattleKit.Steps(3);
			Assert.Equal("gem_red", ReceiveItemsManager.Instance.curShowItem.ItemId);
			Assert.Equal("IDS_GEM X3", RewardShown());

			EngineHost.Step(3f);
			BattleKit.Steps(3);
			Assert.Null(ReceiveItemsManager.Instance.curShowItem);
			Assert.False(shown.activeSelf);
		}
	}
}
