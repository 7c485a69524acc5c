using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Training: the enchantress in town opens the training screen; the centered part shows its level
// against the role's, the attribute it gains, the coins and materials the next level costs (the
// training cost table), and the training button sends training.upgrade; the edge stand-in's reply
// raises the part.
public class TrainingTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static UITraining s_training;

	/// <summary>The town (HUD and training screen under the UI root) for a level 5 warrior with 1000 coins
	/// and 2 ore, whose weapon is trained to level 2 and helm to 4. The shipped cost table: 2 -> 3 costs
	/// 300 coins and 1 ore, 3 -> 4 400 and 2 ore, 4 -> 5 500 and 3 ore; the attributes: the weapon's attack
	/// 10 a level.</summary>
	static void Town()
	{
		EconomyKit.Start();
		EconomyKit.SignIn(null, "{\"role_info\":{\"level\":5,\"sc\":1000},\"inventory\":{\"item\":{\"1\":{\"id\":\"ore\",\"num\":2}}}}");
		s_training = EconomyKit.Screen<UITraining>("UITraining");
		// Only these parts trained so far.
		EconomyKit.Set((System.Text.Json.Nodes.JsonObject)EconomyKit.Profile()["role_info"], "training_level", "{\"1stweapon\":2,\"helm\":4}");
		EconomyKit.Reload();
		EngineHost.Step(0.02f);
	}

	static string Text(string path)
	{
		return s_training.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	static Transform Part(string name)
	{
		return s_training.transform.FindChild("EquipmentParts/ItemCenter/Grid/" + name);
	}

	[Fact]
	public void TrainingAPartFromTownPaysTheCostTableAndRaisesTheAttributeShown()
	{
		Town();
		EconomyKit.TellHud("enchantress");
		Assert.Equal("UITraining", UIManager.Instance.CurrentOpenNodeName);
		// The strip holds the trained parts, the first centered; its cost and gain are shown.
		Assert.Equal("2/5", Part("1stweapon").FindChild("Label").GetComponent<UILabel>().text);
		Assert.Equal("4/5", Part("helm").FindChild("Label").GetComponent<UILabel>().text);
		Assert.Equal("comm_btn_arrow_red", Part("helm").FindChild("Label/Green").GetComponent<UISprite>().spriteName);
		Assert.EndsWith("2/5", Text("Content/Progress/ProgressLabel"));
		Assert.Equal("300", Text("Content/ButtonBottom/TrainingButton/PriceLabel"));
		Assert.Equal("20", Text("Content/TrainingAttributes/Attribute1/CurAttr"));
		Assert.Equal("30", Text("Content/TrainingAttributes/Attribute1/NextAttr"));
		Assert.False(s_training.transform.FindChild("Content/TrainingAttributes/Attribute2").gameObject.activeSelf);
		Assert.Equal("2/1", Text("Content/Materials/Mat1/Count"));
		Assert.False(s_training.transform.FindChild("Content/Materials/Mat2").gameObject.activeSelf);

		s_training.SendMessage("Message_TrainingButton");
		Assert.Equal("1stweapon", Assert.Single(EconomyKit.Requests("training.upgrade"))["equipment_part"]);
		Assert.Equal(700, PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc);
		Assert.Equal(1, new InventoryStorage(RoleInfo.ItemTypes.ItemMaterial).GetMat("ore").count);

		Assert.Equal(3, PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[RoleInfo.EquipmentPartTypes.FirstWeapon]);
		Assert.Equal("3/5", Part("1stweapon").FindChild("Label").GetComponent<UILabel>().text);
		Assert.Equal("30", Text("Content/TrainingAttributes/Attribute1/CurAttr"));
		Assert.Equal("40", Text("Content/TrainingAttributes/Attribute1/NextAttr"));
		Assert.Equal("400", Text("Content/ButtonBottom/TrainingButton/PriceLabel"));
		Assert.Equal("1/2", Text("Content/Materials/Mat1/Count"));
		Assert.Null(EngineHost.LastException);
	}

	static void Train(string part)
	{
		GameObject item = Part(part).gameObject;
		UIEventListener.Get(item).onClick(item);
		s_training.SendMessage("Message_TrainingButton");
	}

	/// <summary>The screen closed, the role changed on the server (sections of role_profile) and the screen opened again.</summary>
	static void Again(string role)
	{
		s_training.SendMessage("Message_Close");
		EconomyKit.Restate(null, role);
		EconomyKit.TellHud("enchantress");
	}

	// The checks before a request: the training cap, the role's level, the coins, then the materials
	// (a shortage opens the buy-all offer for what is missing instead). The cap is the game's level_limit,
	// the last level of the shipped cost table.
	[Fact]
	public void TrainingIsRefusedAtTheCapAtTheRolesLevelOrShortOfCoinsAndMaterialsAreOffered()
	{
		Town();
		EconomyKit.TellHud("enchantress");
		Train("helm");
		Assert.Empty(EconomyKit.Requests("training.upgrade"));
		Assert.Empty(EconomyKit.Boxes());
		BuyMaterialManager.MaterialBuyInfo missing = (BuyMaterialManager.MaterialBuyInfo)Assert.Single(SingletonPtr<BuyMaterialManager>.Instance.toBuyList);
		Assert.Equal("ore", missing.matId);
		Assert.Equal(1, missing.needBuyMatCount);

		Again("{\"role_info\":{\"sc\":299}}");
		Train("1stweapon");
		Assert.Empty(EconomyKit.Requests("training.upgrade"));
		Assert.Equal(new List<string> { "IDS_SC_NOT_ENOUGH" }, EconomyKit.Boxes());

		Again("{\"role_info\":{\"sc\":1000,\"training_level\":{\"1stweapon\":5}}}");
		Train("1stweapon");
		Assert.Empty(EconomyKit.Requests("training.upgrade"));
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_5000" }, EconomyKit.Boxes());

		int cap = GameTables.Number("PlayerBasicData", "level_limit", "Value");
		Again("{\"role_info\":{\"level\":" + (cap + 2) + ",\"training_level\":{\"helm\":" + cap + "}}}");
		Train("helm");
		Assert.Equal("IDS_MAX", Text("Content/TrainingAttributes/Attribute1/NextAttr"));
		Assert.Empty(EconomyKit.Requests("training.upgrade"));
		Assert.Equal(new List<string> { "IDS_TRAINING_REACHED_MAX_LEVEL" }, EconomyKit.Boxes());
	}

	// The coins went elsewhere meanwhile: the server refuses the training the screen allowed.
	[Fact]
	public void AFailedTrainingShowsTheServersErrorAndKeepsTheLevel()
	{
		Town();
		EconomyKit.Profile()["role_info"]["sc"] = 299;
		EconomyKit.TellHud("enchantress");
		Train("1stweapon");
		EconomyKit.Settle();
		Assert.Equal(2, PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[RoleInfo.EquipmentPartTypes.FirstWeapon]);
		Assert.Equal("2/5", Part("1stweapon").FindChild("Label").GetComponent<UILabel>().text);
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
	}
}
