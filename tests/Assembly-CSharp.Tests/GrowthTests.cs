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
		EconomyKit.Table("SkillData", "{\"s_slash\":{\"Class\":\"warrior\",\"SkillType\":1,\"IsVisible\":1,\"Order\":1}," +
			"\"s_guard\":{\"Class\":\"warrior\",\"SkillType\":2,\"IsVisible\":1,\"Order\":2}," +
			"\"s_fire\":{\"Class\":\"mage\",\"SkillType\":1,\"IsVisible\":1,\"Order\":0}}");
		EconomyKit.Table("SkillLevelData", "{" +
			"\"s_slash_0\":{\"SkillId\":\"s_slash\",\"Level\":0,\"CostSc\":300,\"CostItemCount\":0,\"UnlockLevel\":5}," +
			"\"s_slash_1\":{\"SkillId\":\"s_slash\",\"Level\":1,\"CostSc\":900,\"CostItemCount\":0,\"UnlockLevel\":10}," +
			"\"s_slash_2\":{\"SkillId\":\"s_slash\",\"Level\":2,\"CostSc\":0,\"CostItemCount\":0,\"UnlockLevel\":10}," +
			"\"s_guard_0\":{\"SkillId\":\"s_guard\",\"Level\":0,\"CostSc\":100,\"CostItemCount\":0,\"UnlockLevel\":12}," +
			"\"s_guard_1\":{\"SkillId\":\"s_guard\",\"Level\":1,\"CostSc\":0,\"CostItemCount\":0,\"UnlockLevel\":12}," +
			"\"s_fire_0\":{\"SkillId\":\"s_fire\",\"Level\":0,\"CostSc\":1,\"CostItemCount\":0,\"UnlockLevel\":1}}");
		EconomyKit.SignIn(null, "{\"role_info\":{\"level\":" + level + ",\"sc\":" + sc + "}}");
		return SkillUpgradeManager.Instance;
	}

	[Fact]
	public void TheNextSkillUpgradeFollowsLevelCoinsAndMaxLevel()
	{
		SkillUpgradeManager skills = Skills(10, 500);
		Assert.Equal("s_slash", skills.curUpgradableActive._skillId);
		Assert.Equal(0, skills.curUpgradableActive._level);
		// The passive unlocks at level 12; the mage's skill is not the warrior's.
		Assert.Null(skills.curUpgradablePassive);

		// The upgrade leaves 200 coins, short of the next level's 900.
		EconomyKit.Send(CGSGenerator.SkillUpgrade("s_slash"));
		EconomyKit.Reload();
		Assert.Equal(1, PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict["s_slash"].skillLv);
		Assert.Null(skills.curUpgradableActive);
		Assert.False(skills.CheckUpgradableSkill());

		EconomyKit.Merge(EconomyKit.Profile(), "{\"role_info\":{\"level\":12,\"sc\":900}}");
		EconomyKit.Reload();
		Assert.Equal(1, skills.curUpgradableActive._level);
		Assert.Equal("s_guard", skills.curUpgradablePassive._skillId);
	}
}
