using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// Level up at the end of a mission: the battle_end reply's role_info raises the role's level, the
/// mission result screen opens the level up screen over itself, fills the XP bar to the top, shows
/// the level up and the new level, and fills the bar again against the next level's XP
/// (PlayerLevelAttributesData: level 5 needs 1000, level 6 needs 2000); the level up screen closes
/// when its tween ends.
/// </summary>
public class LevelUpTests : System.IDisposable
{
	public void Dispose()
	{
		BattleKit.End();
	}

	static UIMissionResult s_result;
	static UILevelUp s_levelUp;

	/// <summary>The level up screen as the host builds it.</summary>
	static UILevelUp LevelUpScreen()
	{
		EngineHost.BeginBuild();
		UILevelUp screen = Host.Scenes.BuildLevelUp(null);
		EngineHost.EndBuild();
		return screen;
	}

	/// <summary>The XP of a level in the shipped level table.</summary>
	static float XP(int level)
	{
		return (float)GameTables.Shipped("PlayerLevelAttributesData")[level.ToString()]["XP"];
	}

	/// <summary>A story mission played to its exit and ended; the server answers with this role_info.</summary>
	static void EndMission(Hashtable roleInfo)
	{
		UIMissionResult.PreExpProgValue = 0;
		BattleKit.Begin(() => new UINodeDelegate[] { s_result = MissionTests.ResultScreen(), s_levelUp = LevelUpScreen() });
		MissionTests.PlayStory("chapter_1_1", "m_1_1");
		ActionController player = ActionControllerManager.Instance.GetSelfPlayer();
		GameObject.Find("triggerRoot").transform.FindChild("exit").gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
		BattleKit.Steps(5);
		Hashtable end = MissionTests.BattleEnd(4, true, 0, "chapter_1_1", new ArrayList());
		end["role_info"] = roleInfo;
		WorldKit.Reply(WorldKit.Request("mission.battle_end"), 0, end);
		BattleKit.Steps(65);
	}

	[Fact]
	public void AMissionThatRaisesTheLevelShowsTheLevelUpAndTheBarAgainstTheNextLevel()
	{
		EndMission(WorldKit.H("exp", 300, "level", 6));
		Assert.Equal(6, PlayerAccountManager.Instance.accountInfo.curRoleInfo.level);
		Assert.True(s_result.gameObject.activeSelf);
		Assert.True(s_levelUp.gameObject.activeSelf);
		Assert.False(s_levelUp.transform.FindChild("Frame").gameObject.activeSelf);
		// The program ships no text for the level's label: it shows its key.
		Assert.Equal("IDS_LV", s_result._levelLabel.text);

		for (int i = 0; i < 100 && !s_levelUp.transform.FindChild("Frame").gameObject.activeSelf; i++)
			EngineHost.Step(0.1f);
		Assert.True(s_levelUp.transform.FindChild("Frame").gameObject.activeSelf);
		BattleKit.Steps(20);
		Assert.Equal(300f / XP(6), s_result._expProgressBar.value, 3);
		// The tween has ended: the level up screen is closed, the result stays.
		Assert.False(s_levelUp.gameObject.activeSelf);
		Assert.True(s_result.gameObject.activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	// Without a level in role_info the bar runs from before the mission's XP (700 - 100) to the role's
	// XP against its own level's threshold (the shipped level table's), and no level up shows.
	[Fact]
	public void WithoutALevelTheBarFillsAgainstTheRolesLevelAndNoLevelUpShows()
	{
		EndMission(WorldKit.H("exp", 700));
		Assert.False(s_levelUp.gameObject.activeSelf);
		Assert.Equal(600f / XP(5), s_result._expProgressBar.value, 3);
		BattleKit.Steps(60);
		Assert.Equal(700f / XP(5), s_result._expProgressBar.value, 3);
		Assert.False(s_levelUp.gameObject.activeSelf);
		Assert.Null(EngineHost.LastException);
	}
}
