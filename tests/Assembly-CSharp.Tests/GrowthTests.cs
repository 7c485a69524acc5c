using UnityEngine;
using Xunit;

// Growth: which skill the role can upgrade next (SkillUpgradeManager), from the skill tables, the
// role's level, skill levels and coins, as an upgrade (skill.upgrade, answered by the edge stand-in)
// and the role's next login change them.
public class GrowthTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static SkillUpgradeManager Skills(int level, int sc)
	{
		EconomyKit.Start();
		EconomyKit.SignIn(null, "{\"role_info\":{\"level\":" + level + ",\"sc\":" + sc + "}}");
		return SkillUpgradeManager.Instance;
	}

	static int Row(string row, string field)
	{
		return GameTables.Number("SkillLevelData", row, field);
	}

	// The shipped skills: the warrior's active whirl and passive guard (which opens at a higher level),
	// the assassin's dash.
	[Fact]
	public void TheNextSkillUpgradeFollowsLevelCoinsAndMaxLevel()
	{
		int first = Row("warrior_whirl_level0", "CostSc"), second = Row("warrior_whirl_level1", "CostSc"), guardLevel = Row("warrior_guard_level0", "UnlockLevel");
		// Coins for the first upgrade and one short of the second.
		SkillUpgradeManager skills = Skills(guardLevel - 1, first + second - 1);
		Assert.Equal("warrior_whirl", skills.curUpgradableActive._skillId);
		Assert.Equal(0, skills.curUpgradableActive._level);
		// The passive unlocks at a higher level; the assassin's skill is not the warrior's.
		Assert.Null(skills.curUpgradablePassive);

		EconomyKit.Send(CGSGenerator.SkillUpgrade("warrior_whirl"));
		EconomyKit.Reload();
		Assert.Equal(1, PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict["warrior_whirl"].skillLv);
		Assert.Null(skills.curUpgradableActive);
		Assert.False(skills.CheckUpgradableSkill());

		EconomyKit.Merge(EconomyKit.Profile(), "{\"role_info\":{\"level\":" + guardLevel + ",\"sc\":" + System.Math.Max(second, Row("warrior_guard_level0", "CostSc")) + "}}");
		EconomyKit.Reload();
		Assert.Equal(1, skills.curUpgradableActive._level);
		Assert.Equal("warrior_guard", skills.curUpgradablePassive._skillId);
	}
}
