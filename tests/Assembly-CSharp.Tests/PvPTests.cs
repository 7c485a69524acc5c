using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// The arena: the opponents screen (UIPvPIntro) from the server's match making, Fight -> the PvP
/// battle_start -> the battle in PvP mode -> battle_end -> the server's pvp_result on the HUD's result
/// panel -> back to the world map; the combat log (UIPVPCombatLog) from the server's records and
/// its revenge fight.
/// </summary>
public class PvPTests : System.IDisposable
{
	public void Dispose()
	{
		BattleKit.End();
	}

	const double Now = 1700000000;

	/// <summary>The opponents screen as its prefab holds it (the children Awake finds by path), three
	/// opponent slots.</summary>
	static UIPvPIntro IntroScreen()
	{
		EngineHost.BeginBuild();
		GameObject go = new GameObject("UIPvPIntro");
		Transform t = go.transform;
		foreach (string label in new[] { "Frame/VS/Season", "Frame/VS/Season/Duration", "Frame/Bottom/Achievement/CountLabel",
			"Frame/Players/Refresh/Time", "Frame/Players/Refresh/Label" })
			EconomyKit.Label<UILabel>(t, label);
		EconomyKit.Label<UIButton>(t, "Frame/Players/Refresh");
		EconomyKit.Label<UIButton>(t, "Frame/Bottom/Fight");
		EconomyKit.Child(t, "Frame/Players/NoPlayers");
		foreach (string side in new[] { "Frame/LeftPlayer", "Frame/RightPlayer" })
		{
			EconomyKit.Label<UISprite>(t, side + "/Head");
			foreach (string label in new[] { "Name", "Props/Ps", "Props/Score", "Props/Score/Text", "Props/Rank/Text" })
				EconomyKit.Label<UILabel>(t, side + "/" + label);
		}
		for (int i = 0; i < 3; i++)
		{
			string slot = "Frame/Players/Container/slot" + i;
			EconomyKit.Label<UISprite>(t, slot);
			EconomyKit.Label<UILabel>(t, slot + "/Ps");
			EconomyKit.Child(t, slot + "/Select");
		}
		UIPvPIntro intro = go.AddComponent<UIPvPIntro>();
		EngineHost.EndBuild();
		return intro;
	}

	/// <summary>The combat log screen: a vertical scroll view with a wrap content of three rows.</summary>
	static UIPVPCombatLog LogScreen()
	{
		return WorldKit.Screen<UIPVPCombatLog>("UIPVPCombatLog", log =>
		{
			UIPanel panel = log.scrollView.gameObject.AddComponent<UIPanel>();
			panel.clipping = UIPanel.Clipping.SoftClip;
			panel.baseClipRegion = new Vector4(0, -100, 600, 300);
			log.scrollView.movement = UIScrollView.Movement.Vertical;
			log.wrapContent.transform.parent = log.scrollView.transform;
			for (int i = 0; i < 3; i++)
			{
				UIPVPCombatLogItem row = WorldKit.Screen<UIPVPCombatLogItem>("row" + i);
				row.transform.parent = log.wrapContent.transform;
			}
		});
	}

	/// <summary>A warrior of level 20 in a running season, 3 AP, and the arena screens.</summary>
	static void Arena(System.Func<UINodeDelegate[]> screens)
	{
		BattleKit.Begin(screens);
		WorldKit.Table("JsonData/PlayerBasicData", "{\"pvp_unlock_level\":{\"Value\":10}}");
		WorldKit.Table("JsonData/PVPAchievementData", "{}");
		Timer.TrySyncServerTime(WorldKit.H("server_time", Now));
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		role.Retrieve(WorldKit.H("role_info", WorldKit.H("level", 20)));
		role.ap.curCount = 3;
	}

	static Hashtable Opponent(string playerId, string role, string nickname, int ps, int score, int rank)
	{
		return WorldKit.H("owner_id", playerId + "_" + role, "extra_data", WorldKit.H("ps", ps, "score", score, "score_rank", rank, "nickname", nickname));
	}

	/// <summary>The match making of a season that ends in a day: two opponents and the player's own rank.</summary>
	static void OpenIntro()
	{
		Singleton<CommonDataManager>.Instance.OpenUIPvPIntro();
		WorldKit.Reply(WorldKit.Request("pvp.match_making"), 0, WorldKit.H(
			"pvp_config", WorldKit.H("tournament_id", "t1", "start_time", Now - 86400, "end_time", Now + 86400, "next_start_time", Now + 2 * 86400),
			"players", WorldKit.A(Opponent("p2", "mage", "Zed", 900, 1200, 3), Opponent("p3", "assassin", "Ivy", 800, 1100, 5)),
			"rank_info", WorldKit.H("score", 1000, "score_rank", 7),
			"next_refresh_time", Now + 60));
	}

	static Hashtable Side(string nickname, int rank, int score, int originScore)
	{
		return WorldKit.H("nickname", nickname, "rank", rank, "score", score, "origin_score", originScore);
	}

	[Fact]
	public void FightingTheChosenOpponentPlaysAPvPBattleAndTheServersResultShowsTheNewScoresThenGoesBackToTheWorldMap()
	{
		UIPvPIntro intro = null;
		Arena(() => new UINodeDelegate[] { intro = IntroScreen() });
		OpenIntro();
		Assert.True(intro.gameObject.activeSelf);

		intro.Message_OnClickMatch(intro.transform.FindChild("Frame/Players/Container/slot1").gameObject);
		intro.SendMessage("Message_Fight");
		BnMessage start = WorldKit.Request("mission.battle_start");
		Hashtable sent = WorldKit.Sent(start);
		Assert.Equal("PVPAsync", sent["battle_type"]);
		Assert.Equal("p3", sent["pvp_player_id"]);
		Assert.Equal("assassin", sent["pvp_role_id"]);
		Assert.Equal(0, System.Convert.ToInt32(sent["is_revenge"]));

		WorldKit.Reply(start, 0, BattleKit.BattleStart("pvp_arena", "Level_pvp"));
		BattleKit.UntilInLevel();
		Assert.True(GameManager.Instance.IsPVPMode);
		Assert.NotNull(ActionControllerManager.Instance.GetSelfPlayer());

		// the opponent is down: the level's Victory action
		LevelManager.Instance.EndLevel(LevelManager.EndLevelResult.Victory);
		BnMessage end = WorldKit.Request("mission.battle_end");
		Assert.Equal("PVPAsync", WorldKit.Sent(end)["battle_type"]);
		Assert.Null(WorldKit.Sent(end)["loot"]);
		WorldKit.Reply(end, 0, WorldKit.H(
			"pvp_result", WorldKit.H("succ", true, "is_revenge", 0, "attack", Side("Me", 6, 1025, 1000), "defence", Side("Ivy", 5, 1090, 1100)),
			"pvp_info", WorldKit.H("current_tid", "t1", "tournament_data", WorldKit.H("score", 1025, "total_count", 4, "win_count", 3))));
		BattleKit.Steps(45);

		UIPVPCombatResult result = BattleHudManager.Instance._pvpResult;
		Assert.True(result.gameObject.activeSelf);
		Assert.True(result.victoryObj.activeSelf);
		Assert.Equal("1025", result.myInfo.scoreLabel.text);
		Assert.Equal("(+25)", result.myInfo.scoreDeltaLabel.text);
		Assert.Equal(Color.green, result.myInfo.scoreDeltaLabel.color);
		Assert.Equal("(-10)", result.oppoInfo.scoreDeltaLabel.text);
		Assert.Equal(Color.red, result.oppoInfo.scoreDeltaLabel.color);
		Assert.False(result.revengeHintLabel.enabled);
		RoleInfo.PVPInfo pvp = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo;
		Assert.Equal(1025, pvp.curScore);
		Assert.Equal(3, pvp.winMatchCount);
		Assert.Equal(0, EngineHost.ExceptionCount);

		result.ContinueButtonClicked();
		BattleKit.UntilLoaded("Town_Castle");
		Assert.Contains("loadinglevel", BattleKit.Loaded);
		Assert.Equal(LoadingLevel.LoadType.None, LoadingLevel.NextLoadType);
	}

	static Hashtable Record(string oppo, bool won, bool attacked, bool revenged, int minutesAgo, int originScore, int score)
	{
		return WorldKit.H("oppo_pid", oppo, "oppo_nickname", oppo.ToUpper(), "oppo_role_id", "mage", "oppo_ps", 950, "result", won,
			"origin_score", originScore, "score", score, "origin_rank", 8, "rank", 7,
			"attacked", attacked ? 1 : 0, "revenged", revenged ? 1 : 0, "combat_time", Now - minutesAgo * 60);
	}

	[Fact]
	public void TheCombatLogListsTheFightsNewestFirstAndOffersRevengeOnlyForARecentLostDefence()
	{
		UIPvPIntro intro = null;
		UIPVPCombatLog log = null;
		Arena(() => new UINodeDelegate[] { intro = IntroScreen(), log = LogScreen() });
		OpenIntro();

		intro.SendMessage("Message_CombatLog");
		WorldKit.Reply(WorldKit.Request("pvp.records"), 0, WorldKit.H("revenge_minute", 30, "records", WorldKit.H(
			"e_old", Record("p5", false, false, false, 180, 1000, 980),
			"e_new", Record("p2", false, false, false, 10, 1020, 1000),
			"e_mid", Record("p3", true, true, false, 60, 1000, 1020))));
		EngineHost.Step(0.1f);

		Assert.True(log.gameObject.activeSelf);
		UIPVPCombatLogItem[] rows = log.wrapContent.GetComponentsInChildren<UIPVPCombatLogItem>(true);
		System.Array.Sort(rows, (a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));
		Assert.Equal(new[] { "P2", "P3", "P5" }, System.Array.ConvertAll(rows, r => r.nameLabel.text));
		// lost while defending, 10 of the 30 minutes gone: revenge; won or too old: none
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(rows, r => r.revengeContainer.gameObject.activeSelf));
		Assert.Equal(new[] { "-20", "+20", "-20" }, System.Array.ConvertAll(rows, r => r.scoreDeltaLabel.text));
		Assert.True(rows[1].victoryObj.activeSelf);

		rows[0].RevengeButtonClicked();
		Hashtable sent = WorldKit.Sent(WorldKit.Request("mission.battle_start"));
		Assert.Equal("p2", sent["pvp_player_id"]);
		Assert.Equal(1, System.Convert.ToInt32(sent["is_revenge"]));
		Assert.Equal("e_new", sent["pvp_event_id"]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
