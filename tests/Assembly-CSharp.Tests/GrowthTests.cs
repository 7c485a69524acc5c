using UnityEngine;
using Xunit;

// Growth: which skill the role can upgrade next (SkillUpgradeManager), from the skill tables, the
// role's level, skill levels and coins, as the skill upgrade reply (skill.skill_data) changes them.
public class GrowthTests
{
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
		EconomyKit.Account("{\"current_role\":\"warrior\"}", "{\"level\":" + level + ",\"sc\":" + sc + "}");
		SkillUpgradeManager skills = EconomyKit.Add<SkillUpgradeManager>();
		EngineHost.Step(0.02f);
		return skills;
	}

	static void SkillReply(string skillData)
	{
		PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsSkillData(
			SydanoJson.jsonDecode("{\"skill\":{\"skill_data\":" + skillData + "}}") as System.Collections.Hashtable);
	}

	[Fact]
	public void TheNextSkillUpgradeFollowsLevelCoinsAndMaxLevel()
	{
		SkillUpgradeManager skills = Skills(10, 500);
		Assert.Equal("s_slash", skills.curUpgradableActive._skillId);
		Assert.Equal(0, skills.curUpgradableActive._level);
		// The passive unlocks at level 12; the mage's skill is not the warrior's.
		Assert.Null(skills.curUpgradablePassive);

		SkillReply("{\"s_slash\":1}");
		Assert.Null(skills.curUpgradableActive);
		Assert.False(skills.CheckUpgradableSkill());

		PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(
			SydanoJson.jsonDecode("{\"role_info\":{\"level\":12,\"sc\":900}}") as System.Collections.Hashtable);
		Assert.Equal(1, skills.curUpgradableActive._level);
		Assert.Equal("s_guard", skills.curUpgradablePassive._skillId);

		SkillReply("{\"s_slash\":2,\"s_guard\":1}");
		Assert.False(skills.CheckUpgradableSkill());
	}
}
