using System;
using System.Collections;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The cheat menu (EWCheat, the host's under the UI root, held open by a touch in the top-left corner): its player panel's buttons send
// the test.* routes with the amounts in their fields, and the edge stand-in (stubs/Server) answers with
// what the panel hands to the account and the role; its Add VP beats the boss of the running event.
public class CheatTests : IDisposable
{
	public void Dispose()
	{
		TownTests.Leave();
	}

	/// <summary>A finger held a second in the corner opens the menu on its first panel.</summary>
	static void OpenMenu()
	{
		Input.SetTouch(new Vector2(10f, Screen.height - 10f), TouchPhase.Stationary);
		for (int i = 0; i < 40; i++)
			EngineHost.Step(0.033f);
		Input.SetTouch(Vector2.zero, TouchPhase.Ended);
		EngineHost.Step(0.033f);
	}

	/// <summary>A number as the stand-in keeps it.</summary>
	static long N(JsonNode node)
	{
		return long.Parse(node.ToJsonString());
	}

	static bool Press(string button, Func<bool> done)
	{
		GUI.Click(button);
		return ServerWorld.StepUntil(done);
	}

	[Fact]
	public void ThePlayerPanelsExpRaisesTheLevelByTheLevelTableAndItsHcAndEnergyComeFromTheServer()
	{
		// 60 XP short of level 2 (the XP of level 1 in the shipped level table)
		ServerWorld world = TownTests.SignIn(1, new Hashtable(), BattleKit.TutorialsDone(), null);
		world.Player["roles"]["warrior"]["role_info"]["exp"] = N(GameTables.Shipped("PlayerLevelAttributesData")["1"]["XP"]) - 60;
		world.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		int hc = PlayerAccountManager.Instance.accountInfo.HCCount;
		int stamina = role.stamina.curCount;

		OpenMenu();
		Assert.Contains("Show Me Exp", GUI.drawnButtons);

		// 100 XP: level 2 and 40 XP into it
		Assert.True(Press("Show Me Exp", () => role.level == 2));
		Assert.Equal(40, role.exp);
		Assert.True(Press("Show Me HC", () => PlayerAccountManager.Instance.accountInfo.HCCount == hc + 10000));
		Assert.True(Press("Change Energy", () => role.stamina.curCount == stamina + 1));
		Assert.True(Press("Reduce Bp", () => role.bp.curCount == role.bp.maxCount - 1));

		// the battle panel's "Unlock all": every story of the story table is unlocked
		GUI.Click("cheat 3\n\nBattle Info");
		Assert.True(Press("Unlock all", () => PlayerTaskManager.Instance.GetPlayerStory("chapter_2_1")._state == PlayerStory.States.Unlock));
		Assert.True(Press("Close Cheats", () => !GameManager.Instance.GamePaused));
		Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
	}

	[Fact]
	public void AddVpBeatsTheBossTheRoleFightsNowInTheRunningEventAndItsVpCountsForTheAchievements()
	{
		// the shipped event: boss_1 (5 VP) opens boss_2 (9 VP)
		ServerWorld world = TownTests.SignIn(1, new Hashtable(), BattleKit.TutorialsDone(), null);
		Func<JsonNode> ev = () => world.Player["roles"]["warrior"]["eventboss"]?["event_list"]?["ev_1"];
		OpenMenu();

		Assert.True(Press("Add VP", () => ev()?["progress"]?["EventVPScore"] != null));
		Assert.Equal(5, N(ev()["progress"]["EventVPScore"]));
		Assert.Equal(0, N(ev()["boss_list"]["boss_2"]));

		// boss_2 is now the one fought
		Assert.True(Press("Add VP", () => N(ev()["progress"]["EventVPScore"]) == 14));
		Assert.Equal(1, N(ev()["boss_list"]["boss_1"]));
		Assert.Equal(1, N(ev()["boss_list"]["boss_2"]));
		Assert.Equal(2, N(ev()["progress"]["EventKills"]));
		Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
	}
}
