using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The star map: the cabalist in town opens the constellation screen; it builds one page per
// constellation of the ConstellationData table, the role's starmap_data unlocks them and fills
// their sockets; a socket clicked shows the crystals of its type, embedding one sends
// constellation.embed and the edge stand-in's reply shows the crystal's attribute gain; three
// crystals of a kind merge (constellation.convert) into the next level.
public class ConstellationTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static UIConstellation s_screen;

	// The shipped tables: Starmap_1 has an attack socket open from level 1 and an hp socket from level 15,
	// Starmap_2 one attack socket; three c_red_1 merge into a c_red_2.

	/// <summary>The town with the star map screen for a warrior of that level holding these crystals
	/// (slot -> "id:count") and this starmap_data.</summary>
	static void Town(int level, string starmap, params string[] crystals)
	{
		Role(level, starmap, crystals);
		s_screen = EconomyKit.Screen<UIConstellation>("UIConstellation");
		EngineHost.Step(0.02f);
	}

	/// <summary>The role that the star map reads (its page prefab and attribute list are the host's).</summary>
	internal static void Role(int level, string starmap, string[] crystals, string account = "{\"hc\":50,\"vip\":0,\"bagsize\":40}")
	{
		EconomyKit.Start();
		EconomyKit.SignIn(account, InventoryTests.Warrior(",\"constellation\":{\"starmap_data\":" + starmap + "}", level));
		foreach (string c in crystals)
		{
			string[] parts = c.Split(':');
			EconomyKit.Merge(EconomyKit.Profile(), "{\"inventory\":{\"item\":{\"" + parts[0] + "\":{\"id\":\"" + parts[1] + "\",\"num\":" + parts[2] + "}}}}");
		}
		EconomyKit.Reload();
	}

	static void Open()
	{
		EconomyKit.TellHud("cabalists");
		EngineHost.Step(0.02f);
		EngineHost.Step(0.02f);
	}

	static Transform Page(string id)
	{
		return s_screen.transform.FindChild("ScrollView/Table/" + id);
	}

	static void ClickSocket(string page, string socket)
	{
		GameObject go = Page(page).FindChild("Sockets/" + socket).gameObject;
		UIEventListener.Get(go).onClick(go);
	}

	static string Text(string path)
	{
		return s_screen.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	const string Detail = "UIConstellationDetailPanel/Container/";
	const string Panel = "UIConstellationCrystals/Container/";

	/// <summary>How many red crystals of level 1 merge into one of level 2.</summary>
	static int Merged
	{
		get { return GameTables.Number("CrystalData", "c_red_1", "CompoundNum"); }
	}

	[Fact]
	public void EmbeddingACrystalFromTownSendsItAndTheReplyShowsTheAttributeGained()
	{
		Town(10, "{\"Starmap_1\":{}}", "10:c_red_1:2");
		Open();
		Assert.Equal("UIConstellation", UIManager.Instance.CurrentOpenNodeName);
		// The role's power score: its worn sword's.
		Assert.Equal("100", Text("TopMask/PS/Label"));
		// The first page is centered: its detail lists the empty attack socket with the crystals owned
		// of its type, and the hp socket locked until its level.
		Assert.Equal("IDS_SM1", Text(Detail + "NameLabel"));
		Assert.Equal("IDS_ATTACK(2)", Text(Detail + "Table/Row0/AttrLabel"));
		Assert.Equal("IDS_UNLOCK_LEVEL", Text(Detail + "Table/Row1/AttrLabel"));
		Assert.True(Page("Starmap_1").FindChild("Sockets/SocketType2/LockSprite").GetComponent<UISprite>().enabled);
		Assert.Equal("socket_type_2", Page("Starmap_1").FindChild("Sockets/SocketType1/TypeSprite").GetComponent<UISprite>().spriteName);

		// The socket opens the crystals of its type, the first one chosen.
		ClickSocket("Starmap_1", "SocketType1");
		Assert.Equal("2", s_screen.transform.FindChild(Panel + "Crystals/Table/c_red_1/CountLabel").GetComponent<UILabel>().text);
		Assert.True(s_screen.transform.FindChild(Panel + "EmbedButton").GetComponent<UIButton>().isEnabled);
		Assert.Equal("2/" + Merged, Text(Panel + "UpgradeCrystalButton/CountLabel"));

		s_screen.SendMessage("Message_EmbedButton");
		Hashtable sent = Assert.Single(EconomyKit.Requests("constellation.embed"));
		Assert.Equal(new object[] { "Starmap_1", "SocketType1", "c_red_1" }, new[] { sent["starmap_id"], sent["socket_id"], sent["item_id"] });

		Assert.Equal("IDS_ATTACK", Text(Detail + "Table/Row0/AttrLabel"));
		Assert.Equal("+" + GameTables.Number("CrystalData", "c_red_1", "AttributeNumber"), Text(Detail + "Table/Row0/ValueLabel"));
		// The socketed crystal cannot go in again; with the one left it counts 2 of the 3 to merge.
		Assert.False(s_screen.transform.FindChild(Panel + "EmbedButton").GetComponent<UIButton>().isEnabled);
		Assert.Equal("2/" + Merged, Text(Panel + "UpgradeCrystalButton/CountLabel"));
		Assert.Null(EngineHost.LastException);
	}

	static GameObject At(string path)
	{
		return s_screen.transform.FindChild(path).gameObject;
	}

	// Unlock rules: a constellation missing from starmap_data is locked (its page says why, its detail
	// shows only the description); a socket above the role's level offers no crystals and tells the
	// level it opens at.
	[Fact]
	public void ALockedConstellationAndASocketAboveTheRolesLevelOfferNothing()
	{
		Town(10, "{\"Starmap_1\":{}}", "10:c_blue_1:1");
		Open();
		Assert.False(Page("Starmap_1").FindChild("LockHintPanel").gameObject.activeSelf);
		Assert.True(Page("Starmap_2").FindChild("LockHintPanel").gameObject.activeSelf);
		Assert.Equal("IDS_SM2_LOCK", Page("Starmap_2").FindChild("LockHintPanel/LockHintLabel").GetComponent<UILabel>().text);

		ClickSocket("Starmap_1", "SocketType2");
		Assert.False(At(Panel + "Crystals/CrystalShopButton").activeSelf);
		Assert.False(At(Panel + "Crystals/Table/Crystal").activeSelf);
		Assert.Equal("IDS_SOCKET_UNLOCK_LEVEL", Text(Panel + "Crystals/HintLabel"));
		Assert.False(At(Panel + "EmbedButton").activeSelf);

		// The second dot centers the locked constellation.
		s_screen.OnDotToggled(s_screen.transform.FindChild("TopMask/Dots").GetChild(1).gameObject);
		Assert.Equal("IDS_SM2", Text(Detail + "NameLabel"));
		Assert.Equal("IDS_SM2_DESC", Text(Detail + "DescLabel"));
		Assert.False(At(Detail + "Table/Row0").activeSelf);
		Assert.False(At(Detail + "HorizontalLine").activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	// Three of a kind merge: the socketed crystal counts as one of them and the socket gets the
	// result; two loose ones are too few and nothing is sent.
	[Fact]
	public void MergingCountsTheSocketedCrystalAndTooFewAreRefused()
	{
		Town(10, "{\"Starmap_1\":{\"SocketType1\":\"c_red_1\"}}", "10:c_red_1:2");
		Open();
		Assert.Equal("+" + GameTables.Number("CrystalData", "c_red_1", "AttributeNumber"), Text(Detail + "Table/Row0/ValueLabel"));
		ClickSocket("Starmap_1", "SocketType1");
		Assert.Equal("3/" + Merged, Text(Panel + "UpgradeCrystalButton/CountLabel"));
		Assert.True(At(Panel + "UpgradeCrystalButton").GetComponent<UIButton>().isEnabled);

		s_screen.SendMessage("Message_UpgradeCrystalButton");
		Hashtable sent = Assert.Single(EconomyKit.Requests("constellation.convert"));
		Assert.Equal(new object[] { "c_red_1", "Starmap_1", "SocketType1" }, new[] { sent["item_id"], sent["starmap_id"], sent["socket_id"] });
		Assert.Equal("c_red_2", (string)GameTables.Shipped("CrystalData")["c_red_1"]["CompoundResult"]);
		Assert.Equal("+" + GameTables.Number("CrystalData", "c_red_2", "AttributeNumber"), Text(Detail + "Table/Row0/ValueLabel"));
		Assert.Equal("IDS_MAX", Text(Panel + "UpgradeCrystalButton/CountLabel"));

		EconomyKit.Set((System.Text.Json.Nodes.JsonObject)EconomyKit.Profile()["constellation"], "starmap_data", "{\"Starmap_1\":{}}");
		EconomyKit.Restate(null, "{\"inventory\":{\"item\":{\"10\":{\"id\":\"c_red_1\",\"num\":2}}}}");
		Open();
		ClickSocket("Starmap_1", "SocketType1");
		s_screen.SendMessage("Message_UpgradeCrystalButton");
		Assert.Empty(EconomyKit.Requests("constellation.convert"));
		Assert.Equal(new List<string> { "IDS_CRYSTAL_INSUFFICIENT" }, EconomyKit.Boxes());
		Assert.Null(EngineHost.LastException);
	}

	// The crystals went elsewhere meanwhile: the server refuses the embed the screen allowed.
	[Fact]
	public void AnEmbedTheServerRefusesShowsItsErrorAndLeavesTheSocketEmpty()
	{
		Town(10, "{\"Starmap_1\":{}}", "10:c_red_1:2");
		((System.Text.Json.Nodes.JsonObject)EconomyKit.Profile()["inventory"]["item"]).Remove("10");
		Open();
		ClickSocket("Starmap_1", "SocketType1");
		s_screen.SendMessage("Message_EmbedButton");
		EconomyKit.Settle();
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
		Assert.Equal("IDS_ATTACK(2)", Text(Detail + "Table/Row0/AttrLabel"));
		Assert.True(string.IsNullOrEmpty(ConstellationManager.Instance.configMap["Starmap_1"].GetSocket("SocketType1").socketedId));
		Assert.Null(EngineHost.LastException);
	}
}
