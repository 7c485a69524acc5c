using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Skill upgrade screen: the skill trainer in town opens it; the centered skill shows its level, the
// coins and material the next level costs and the tab arrows; the upgrade button sends skill.upgrade
// and the reply (from the edge stand-in) raises the level, the cost and the arrows shown.
public class SkillManageTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static UISkillManage s_screen;

	// s_slash: 0 -> 1 costs 300 coins, 1 -> 2 costs 900 and 7 ore; s_guard (passive) unlocks at 12.
	static void Town(int level, int sc, string skills = "{}")
	{
		InventoryTests.Tables();
		EconomyKit.Table("SkillData", "{\"s_slash\":{\"Class\":\"warrior\",\"SkillType\":1,\"IsVisible\":1,\"Order\":1,\"NameIds\":\"IDS_SLASH\",\"Icon\":\"Assets/UI/Icons/slash.png\"}," +
			"\"s_guard\":{\"Class\":\"warrior\",\"SkillType\":2,\"IsVisible\":1,\"Order\":2,\"NameIds\":\"IDS_GUARD\",\"Icon\":\"Assets/UI/Icons/guard.png\"}}");
		EconomyKit.Table("SkillLevelData", "{" +
			"\"s_slash_0\":{\"SkillLevelId\":\"s_slash_0\",\"SkillId\":\"s_slash\",\"Level\":0,\"CostSc\":300,\"CostItemCount\":0,\"UnlockLevel\":5,\"DescriptionIds\":\"IDS_SLASH_0\"}," +
			"\"s_slash_1\":{\"SkillLevelId\":\"s_slash_1\",\"SkillId\":\"s_slash\",\"Level\":1,\"CostSc\":900,\"CostItem\":\"ore\",\"CostItemCount\":7,\"UnlockLevel\":10,\"DescriptionIds\":\"IDS_SLASH_1\"}," +
			"\"s_slash_2\":{\"SkillLevelId\":\"s_slash_2\",\"SkillId\":\"s_slash\",\"Level\":2,\"CostSc\":0,\"CostItemCount\":0,\"UnlockLevel\":10,\"DescriptionIds\":\"IDS_SLASH_2\"}," +
			"\"s_guard_0\":{\"SkillLevelId\":\"s_guard_0\",\"SkillId\":\"s_guard\",\"Level\":0,\"CostSc\":100,\"CostItemCount\":0,\"UnlockLevel\":12,\"DescriptionIds\":\"IDS_GUARD_0\"}," +
			"\"s_guard_1\":{\"SkillLevelId\":\"s_guard_1\",\"SkillId\":\"s_guard\",\"Level\":1,\"CostSc\":0,\"CostItemCount\":0,\"UnlockLevel\":12,\"DescriptionIds\":\"IDS_GUARD_1\"}}");
		EconomyKit.SignIn(null, InventoryTests.Warrior(",\"skill\":{\"skill_data\":" + skills + "}", level, sc));
		s_screen = EconomyKit.Screen<UISkillManage>("UISkillManage");
		EngineHost.Step(0.02f);
	}

	static string Text(string path)
	{
		return s_screen.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	static Transform Item(int index)
	{
		return s_screen.transform.FindChild("Frame/ListPanel/grid").GetChild(index);
	}

	[Fact]
	public void UpgradingASkillFromTownRaisesItsLevelCostAndArrows()
	{
		Town(10, 500);
		EconomyKit.TellHud("skilltrianer");
		Assert.Equal("UISkillManage", UIManager.Instance.CurrentOpenNodeName);
		// The active tab: the slash at 0 of 2, 300 coins, affordable (a green arrow on the tab and the item).
		Assert.EndsWith("0/2", Item(0).FindChild("Level").GetComponent<UILabel>().text);
		Assert.Equal("IDS_SLASH_0", Text("Frame/Desc/SkillDesc"));
		Assert.Equal("300", Text("Frame/Upgrade/count"));
		Assert.Equal("arrow_green", s_screen.transform.FindChild("Frame/Tabs/Active/Select/Red").GetComponent<UISprite>().spriteName);
		Assert.True(Item(0).FindChild("Green").gameObject.activeSelf);

		s_screen.SendMessage("Message_Upgrade");
		Assert.Equal("s_slash", Assert.Single(EconomyKit.Requests("skill.upgrade"))["skill_id"]);

		Assert.Equal(1, PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict["s_slash"].skillLv);
		Assert.Equal("IDS_SLASH_1", Text("Frame/Desc/SkillDesc"));
		Assert.EndsWith("1/2", Item(0).FindChild("Level").GetComponent<UILabel>().text);
		// The next level costs 900 coins and 7 ore: the role has 200 coins and 5 ore, so red now.
		Assert.Equal("900", Text("Frame/Upgrade/count"));
		Assert.Equal(Color.red, s_screen.transform.FindChild("Frame/Upgrade/count").GetComponent<UILabel>().color);
		Assert.Equal("5/7", Text("Frame/Material/count"));
		Assert.Equal("arrow_red", s_screen.transform.FindChild("Frame/Tabs/Active/Select/Red").GetComponent<UISprite>().spriteName);
		Assert.True(Item(0).FindChild("Red").gameObject.activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	// Coins are checked first, then the material (its shortfall is offered for sale instead).
	[Fact]
	public void AnUpgradeShortOfCoinsOrMaterialSendsNothing()
	{
		Town(10, 800, "{\"s_slash\":1}");
		EconomyKit.TellHud("skilltrianer");
		s_screen.SendMessage("Message_Upgrade");
		Assert.Empty(EconomyKit.Requests("skill.upgrade"));
		Assert.Equal(new List<string> { "IDS_SC_NOT_ENOUGH" }, EconomyKit.Boxes());

		EconomyKit.Restate(null, "{\"role_info\":{\"sc\":900}}");
		EconomyKit.TellHud("skilltrianer");
		s_screen.SendMessage("Message_Upgrade");
		Assert.Empty(EconomyKit.Requests("skill.upgrade"));
		Assert.Empty(EconomyKit.Boxes());
		BuyMaterialManager.MaterialBuyInfo missing = (BuyMaterialManager.MaterialBuyInfo)Assert.Single(SingletonPtr<BuyMaterialManager>.Instance.toBuyList);
		Assert.Equal("ore", missing.matId);
		Assert.Equal(2, missing.needBuyMatCount);
	}

	// A skill at its last level hides the upgrade button; one above the role's level disables it.
	[Fact]
	public void AMaxedSkillHidesTheUpgradeAndALockedOneDisablesIt()
	{
		Town(10, 5000, "{\"s_slash\":2}");
		EconomyKit.TellHud("skilltrianer");
		Assert.Equal("IDS_SKILL_UPGRADE_LEARNED", Text("Frame/Desc/ReachMaxLevel"));
		Assert.False(s_screen.transform.FindChild("Frame/Upgrade").gameObject.activeSelf);

		s_screen.SendMessage("Message_Passive");
		EngineHost.Step(0.02f);
		EngineHost.Step(0.02f);
		Assert.Equal("IDS_GUARD_0", Text("Frame/Desc/SkillDesc"));
		Assert.True(s_screen.transform.FindChild("Frame/Upgrade").gameObject.activeSelf);
		Assert.False(s_screen.transform.FindChild("Frame/Upgrade").GetComponent<UIButton>().isEnabled);
		Assert.Equal("IDS_SKILL_CONDITION_LEARN", Text("Frame/Desc/RequireLevel"));
	}

	// The coins went elsewhere meanwhile: the server refuses the upgrade the screen allowed.
	[Fact]
	public void AFailedUpgradeShowsTheServersErrorAndKeepsTheLevel()
	{
		Town(10, 500);
		EconomyKit.Profile()["role_info"]["sc"] = 299;
		EconomyKit.TellHud("skilltrianer");
		s_screen.SendMessage("Message_Upgrade");
		EconomyKit.Settle();
		Assert.False(PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict.ContainsKey("s_slash"));
		Assert.Equal("300", Text("Frame/Upgrade/count"));
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
	}
}
