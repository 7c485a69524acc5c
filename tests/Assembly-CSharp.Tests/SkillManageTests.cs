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

	// The shipped skills: warrior_whirl 1 -> 2 costs 300 coins, 2 -> 3 600 coins and 2 ore, 3 is its last
	// level; warrior_guard (passive) unlocks at 12. The role has 1 ore.
	static void Town(int level, int sc, string skills = "{}")
	{
		EconomyKit.Start();
		EconomyKit.SignIn(null, "{\"role_info\":{\"level\":" + level + ",\"sc\":" + sc + "},\"inventory\":{\"item\":{\"1\":{\"id\":\"ore\",\"num\":1}}}," +
			"\"skill\":{\"skill_data\":" + skills + "}}");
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
		Town(10, 500, "{\"warrior_whirl\":1}");
		EconomyKit.TellHud("skilltrianer");
		Assert.Equal("UISkillManage", UIManager.Instance.CurrentOpenNodeName);
		// The active tab: the whirl at 1 of 3, 300 coins, affordable (a green arrow on the tab and the item).
		Assert.EndsWith("1/3", Item(0).FindChild("Level").GetComponent<UILabel>().text);
		Assert.Equal("IDS_SKILL_WHIRL_1", Text("Frame/Desc/SkillDesc"));
		Assert.Equal("300", Text("Frame/Upgrade/count"));
		Assert.Equal("arrow_green", s_screen.transform.FindChild("Frame/Tabs/Active/Select/Red").GetComponent<UISprite>().spriteName);
		Assert.True(Item(0).FindChild("Green").gameObject.activeSelf);

		s_screen.SendMessage("Message_Upgrade");
		Assert.Equal("warrior_whirl", Assert.Single(EconomyKit.Requests("skill.upgrade"))["skill_id"]);

		Assert.Equal(2, PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict["warrior_whirl"].skillLv);
		Assert.Equal("IDS_SKILL_WHIRL_2", Text("Frame/Desc/SkillDesc"));
		Assert.EndsWith("2/3", Item(0).FindChild("Level").GetComponent<UILabel>().text);
		// The next level costs 600 coins and 2 ore: the role has 200 coins and 1 ore, so red now.
		Assert.Equal("600", Text("Frame/Upgrade/count"));
		Assert.Equal(Color.red, s_screen.transform.FindChild("Frame/Upgrade/count").GetComponent<UILabel>().color);
		Assert.Equal("1/2", Text("Frame/Material/count"));
		Assert.Equal("arrow_red", s_screen.transform.FindChild("Frame/Tabs/Active/Select/Red").GetComponent<UISprite>().spriteName);
		Assert.True(Item(0).FindChild("Red").gameObject.activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	// Coins are checked first, then the material (its shortfall is offered for sale instead).
	[Fact]
	public void AnUpgradeShortOfCoinsOrMaterialSendsNothing()
	{
		Town(10, 500, "{\"warrior_whirl\":2}");
		EconomyKit.TellHud("skilltrianer");
		s_screen.SendMessage("Message_Upgrade");
		Assert.Empty(EconomyKit.Requests("skill.upgrade"));
		Assert.Equal(new List<string> { "IDS_SC_NOT_ENOUGH" }, EconomyKit.Boxes());

		EconomyKit.Restate(null, "{\"role_info\":{\"sc\":600}}");
		EconomyKit.TellHud("skilltrianer");
		s_screen.SendMessage("Message_Upgrade");
		Assert.Empty(EconomyKit.Requests("skill.upgrade"));
		Assert.Empty(EconomyKit.Boxes());
		BuyMaterialManager.MaterialBuyInfo missing = (BuyMaterialManager.MaterialBuyInfo)Assert.Single(SingletonPtr<BuyMaterialManager>.Instance.toBuyList);
		Assert.Equal("ore", missing.matId);
		Assert.Equal(1, missing.needBuyMatCount);
	}

	// A skill at its last level hides the upgrade button; one above the role's level disables it.
	[Fact]
	public void AMaxedSkillHidesTheUpgradeAndALockedOneDisablesIt()
	{
		Town(10, 5000, "{\"warrior_whirl\":3}");
		EconomyKit.TellHud("skilltrianer");
		Assert.Equal("IDS_SKILL_UPGRADE_LEARNED", Text("Frame/Desc/ReachMaxLevel"));
		Assert.False(s_screen.transform.FindChild("Frame/Upgrade").gameObject.activeSelf);

		s_screen.SendMessage("Message_Passive");
		EngineHost.Step(0.02f);
		EngineHost.Step(0.02f);
		Assert.Equal("IDS_SKILL_GUARD_0", Text("Frame/Desc/SkillDesc"));
		Assert.True(s_screen.transform.FindChild("Frame/Upgrade").gameObject.activeSelf);
		Assert.False(s_screen.transform.FindChild("Frame/Upgrade").GetComponent<UIButton>().isEnabled);
		Assert.Equal("IDS_SKILL_CONDITION_LEARN", Text("Frame/Desc/RequireLevel"));
	}

	// The coins went elsewhere meanwhile: the server refuses the upgrade the screen allowed.
	[Fact]
	public void AFailedUpgradeShowsTheServersErrorAndKeepsTheLevel()
	{
		Town(10, 500);
		EconomyKit.Profile()["role_info"]["sc"] = 99;
		EconomyKit.TellHud("skilltrianer");
		s_screen.SendMessage("Message_Upgrade");
		EconomyKit.Settle();
		Assert.False(PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict.ContainsKey("warrior_whirl"));
		Assert.Equal("100", Text("Frame/Upgrade/count"));
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
	}
}
