using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Inventory and gear: the role's bag as the login gives it, the inventory screen (select, equip,
// sell, close: the changes go to the server in one store.inventory request), and the material shop,
// answered by the edge stand-in.
public class InventoryTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	// Of the shipped tables: sword_bronze (slot 1, worn), sword_iron (slot 2, better: reforged for coins and
	// ore, broken down by its rule into ore), ore (slot 3, a stack of 5), robe_bronze_set (slot 4, the mage's).
	const string Bag = "{\"item\":{" +
		"\"1\":{\"id\":\"sword_bronze\",\"num\":1,\"Part\":\"1stweapon\",\"ps\":100,\"Attrs\":{\"Attack\":50,\"Defence\":0,\"Hp\":0},\"Extra_Attrs\":{}}," +
		"\"2\":{\"id\":\"sword_iron\",\"num\":1,\"Part\":\"1stweapon\",\"ps\":150,\"Attrs\":{\"Attack\":80,\"Defence\":0,\"Hp\":0},\"Extra_Attrs\":{}}," +
		"\"3\":{\"id\":\"ore\",\"num\":5}," +
		"\"4\":{\"id\":\"robe_bronze_set\",\"num\":1,\"Part\":\"chest\",\"ps\":300}}," +
		"\"equipment\":{\"1stweapon\":1}}";

	/// <summary>A warrior (level 5 with 1000 coins unless named) whose bag is <see cref="Bag"/>, as sections of role_profile (and more of them: ",\"skill\":{...}").</summary>
	public static string Warrior(string more = "", int level = 5, int sc = 1000)
	{
		return "{\"role_info\":{\"level\":" + level + ",\"sc\":" + sc + "},\"inventory\":" + Bag + more + "}";
	}

	/// <summary>A player with the <see cref="Warrior"/>, signed in (account: keys of its game_info; screens: as EconomyKit.SignIn).</summary>
	public static RoleInfo Role(string account = "{\"hc\":50,\"vip\":0,\"bagsize\":40}", System.Action<Transform> screens = null)
	{
		EconomyKit.Start();
		return EconomyKit.SignIn(account, Warrior(), screens);
	}

	static UIInventory s_inventory;

	internal static T At<T>(string path) where T : Component
	{
		return EconomyKit.Label<T>(s_inventory.transform, path);
	}

	// The town's UI root with the inventory screen, as the host builds it.
	internal static UIInventory InventoryScene(string account = "{\"hc\":50,\"vip\":0,\"bagsize\":40}",
		System.Action<Transform> moreScreens = null)
	{
		Role(account, screens: moreScreens);
		EngineHost.Step(0.02f);
		s_inventory = UIManager.Instance._uiNodeRoot.FindChild("UIInventory").GetComponent<UIInventory>();
		return s_inventory;
	}

	static UIInventoryItem Cell(int slot)
	{
		foreach (UIInventoryItem cell in s_inventory.GetComponentsInChildren<UIInventoryItem>(true))
			if (cell.gameObject.activeInHierarchy && cell.curItemData != null && cell.curItemData.slot == slot)
				return cell;
		return null;
	}

	/// <summary>The slots the first row of the grid shows, left to right.</summary>
	static int[] Shown()
	{
		List<int> slots = new List<int>();
		foreach (UIInventoryItem cell in s_inventory.transform.FindChild("Package/ItemsPanel/ScrollView/Wrap/0").GetComponentsInChildren<UIInventoryItem>(false))
			slots.Add(cell.curItemData.slot);
		return slots.ToArray();
	}

	static void Press(string button)
	{
		s_inventory.Message(s_inventory.transform.FindChild("BottomButtons/" + button).gameObject);
	}

	[Fact]
	public void TheInventoryScreenEquipsAndSellsAndSendsTheChangesOnClose()
	{
		InventoryScene();
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		UIManager.Instance.OpenUINode("UIInventory");
		Assert.Equal("4/40", At<UILabel>("Package/InventoryCountLabel").text);
		// The worn sword leads, then the new gear the warrior can wear.
		Assert.Equal(new[] { 1, 2, 4, 3 }, Shown());
		Assert.Equal("comm_icon_green_light", At<UISprite>("Package/ItemsPanel/ScrollView/Wrap/0/Cell0/Status").spriteName);

		s_inventory.OnSelectItemCallback(Cell(2));
		Assert.True(At<UIButton>("BottomButtons/Equip").isEnabled);
		Press("Equip");
		Assert.False(At<UIButton>("BottomButtons/Equip").isEnabled);
		Assert.False(At<UIButton>("BottomButtons/Sell").isEnabled);

		// The old sword, no longer worn, is sold: its coins show at once.
		int price = GameTables.Number("GearData", "sword_bronze", "ScSellPrice");
		s_inventory.OnSelectItemCallback(Cell(1));
		Assert.True(At<UIButton>("BottomButtons/Sell").isEnabled);
		Assert.Equal(price.ToString(), At<UILabel>("BottomButtons/Sell/PriceLabel").text);
		Press("Sell");
		Assert.Equal(1000 + price, role.sc);
		Assert.Equal("3/40", At<UILabel>("Package/InventoryCountLabel").text);
		Assert.Empty(EconomyKit.Requests("store.inventory"));

		bool closed = false;
		s_inventory.CloseInventoryUI(() => closed = true);
		Hashtable payload = Assert.Single(EconomyKit.Requests("store.inventory"));
		Assert.Equal(1.0, System.Convert.ToDouble((payload["item_to_sell"] as Hashtable)["1"]));
		Assert.Equal(new ArrayList { "2" }, payload["new_equip"] as ArrayList);
		Assert.True(closed);
		Assert.Equal(2, role.equipmentDict[RoleInfo.EquipmentPartTypes.FirstWeapon]);
		Assert.False(role.inventoryDict.ContainsKey(1));
		Assert.Equal(1000 + price, role.sc);
		// The server keeps them: the next login shows the same.
		EconomyKit.Reload();
		role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		Assert.Equal(2, role.equipmentDict[RoleInfo.EquipmentPartTypes.FirstWeapon]);
		Assert.Equal(new[] { 2, 3, 4 }, new SortedSet<int>(role.inventoryDict.Keys));
		Assert.Equal(1000 + price, role.sc);
	}

	// The server refuses a change the client allowed (the sword went elsewhere meanwhile).
	[Fact]
	public void ARefusedInventoryChangeClosesTheScreenWithoutTakingTheEquip()
	{
		InventoryScene();
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		((System.Text.Json.Nodes.JsonObject)EconomyKit.Profile()["inventory"]["item"]).Remove("2");
		UIManager.Instance.OpenUINode("UIInventory");
		// The mage's robe cannot be worn by the warrior.
		s_inventory.OnSelectItemCallback(Cell(4));
		Assert.False(At<UIButton>("BottomButtons/Equip").isEnabled);
		s_inventory.OnSelectItemCallback(Cell(2));
		Press("Equip");
		bool closed = false;
		s_inventory.CloseInventoryUI(() => closed = true);
		EconomyKit.Settle();
		Assert.True(closed);
		Assert.False(s_inventory.gameObject.activeSelf);
		Assert.Equal(1, role.equipmentDict[RoleInfo.EquipmentPartTypes.FirstWeapon]);
	}

	// Breaking down gear (equipment.equipment_breakdown): the box names what the rule guarantees, OK
	// sends it, and the reply's items show on the breakdown panel and land in the bag.
	[Fact]
	public void BreakingDownGearGivesWhatItsRuleGives()
	{
		InventoryScene();
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		UIManager.Instance.OpenUINode("UIInventory");
		s_inventory.OnSelectItemCallback(Cell(2));
		Press("BreakDown");
		LoginWorld.OpenBox().OnClickOK();
		Assert.Equal("2", Assert.Single(EconomyKit.Requests("equipment.equipment_breakdown"))["item_pos"]);
		// sword_iron's rule gives a fixed count of ore.
		System.Text.Json.Nodes.JsonNode ore = GameTables.Shipped("BreakDownRuleData")[(string)GameTables.Shipped("GearData")["sword_iron"]["BreakDownRule"]]["item"][0];
		Assert.Equal("ore", (string)ore["Item"]);
		Assert.Equal((int)ore["CountMin"], (int)ore["CountMax"]);
		Assert.False(role.inventoryDict.ContainsKey(2));
		Assert.Equal(5 + (int)ore["CountMin"], role.inventoryDict[3].ItemCount);
		Assert.True(At<UIGearBreakDownPanel>("GearBreakDownPanel").gameObject.activeSelf);
		Assert.Equal(ore["CountMin"].ToString(), At<UILabel>("GearBreakDownPanel/Grid/Cell/ItemCountLabel").text);
		Assert.Null(EngineHost.LastException);
	}

	// Reforging (equipment.equipment_reforge): a preview costs the gear's price and shows the new
	// attributes beside the current ones; saving puts them on the gear.
	[Fact]
	public void AReforgePreviewCostsItsPriceAndSavingPutsItOnTheGear()
	{
		RoleInfo role = Role();
		UIReforge reforge = EconomyKit.Screen<UIReforge>("UIReforge");
		UIReforge.OpenNode(2);
		// sword_iron's price: coins and ore (the bag holds 5).
		int ore = GameTables.Number("GearData", "sword_iron", "Count");
		Assert.Equal("5/" + ore, reforge.costItemCountLabel.text);
		reforge.Message(reforge.reforgeButton.gameObject);
		Hashtable sent = Assert.Single(EconomyKit.Requests("equipment.equipment_reforge"));
		Assert.Equal("preview", sent["action"]);
		Assert.Equal(1000 - GameTables.Number("GearData", "sword_iron", "ReforgeCostSc"), role.sc);
		Assert.Equal((5 - ore) + "/" + ore, reforge.costItemCountLabel.text);
		Assert.True(reforge.saveButton.gameObject.activeSelf);
		// The new attack is half to all of the sword's most (an attack point weighs 1).
		int preview = int.Parse(reforge.newStatBoard.psLabel.text);
		Assert.InRange(preview, GameTables.Number("GearData", "sword_iron", "MaxAttack") / 2, GameTables.Number("GearData", "sword_iron", "MaxPs"));

		reforge.Message(reforge.saveButton.gameObject);
		EconomyKit.Settle();
		Assert.Equal(preview, role.inventoryDict[2].powerScore);
		Assert.Equal(preview.ToString(), reforge.currentStatBoard.psLabel.text);
		Assert.False(reforge.saveButton.gameObject.activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	// Gear better than what is worn (the bag's sword_iron), got once the third mission's step is done, opens the
	// new gear's popup when the town HUD opens (TutorialManager); its button wears the best of each part
	// (store.inventory). New items with nothing better than what is worn open no popup.
	[Fact]
	public void NewGearOpensThePopupOverTheTownHudThatWearsTheBest()
	{
		InventoryScene();
		RoleInfo role = EconomyKit.Restate(null, "{\"role_info\":{\"tutorial\":{\"EnterMission1_3\":true}}}");
		UIManager.Instance.OpenUINode("TownHUD");
		UIGotNewGear popup = EconomyKit.Screen<UIGotNewGear>("UIGotNewGear");
		Assert.True(popup.gameObject.activeSelf);

		popup.Message(popup.transform.FindChild("equip_all_button").gameObject);
		Hashtable sent = Assert.Single(EconomyKit.Requests("store.inventory"));
		Assert.Equal(new ArrayList { "2" }, sent["new_equip"] as ArrayList);
		Assert.Equal(2, role.equipmentDict[RoleInfo.EquipmentPartTypes.FirstWeapon]);
		Assert.False(popup.gameObject.activeSelf);

		// As the cheat menu's item button hands on the reply: an item, but the best is worn.
		List<int> slots = null;
		role.ParseCgsResultForItem(EconomyKit.Send(CGSGenerator.TestAddItem("ore", 1)).GetRecvReturnData(), ref slots);
		Assert.False(popup.gameObject.activeSelf);
	}

	// The material shop's dialog (UIBuyMaterial), the host's.
	static UIBuyMaterial BuyMaterialScene(int hc)
	{
		// The manager keeps the item table of the data manager it first met: a new start makes a new one.
		typeof(SingletonPtr<BuyMaterialManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Role("{\"hc\":" + hc + ",\"vip\":0,\"bagsize\":40}");
		EngineHost.Step(0.02f);
		return EconomyKit.Screen<UIBuyMaterial>("UIBuyMaterial");
	}

	[Fact]
	public void BuyingAMaterialChargesHcAndAddsToTheStackThatTheReplyNames()
	{
		UIBuyMaterial dialog = BuyMaterialScene(50);
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		BuyMaterialManager.Instance.BuyOneTypeMaterial("ore", 4);
		Assert.True(dialog.gameObject.activeSelf);
		int price = 4 * GameTables.Number("MaterialData", "ore", "HcBuyPrice");
		Assert.Equal(price.ToString(), dialog.transform.FindChild("BuyItem/Mat/BuyMaterialButton/LabelPrice").GetComponent<UILabel>().text);

		dialog.Message(dialog.transform.FindChild("BuyItem/Mat/BuyMaterialButton").gameObject);
		Hashtable request = Assert.Single(EconomyKit.Requests("store.buy_material"));
		Assert.Equal(4.0, System.Convert.ToDouble((request["item_to_buy"] as Hashtable)["ore"]));
		Assert.Equal(50 - price, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal(9, role.inventoryDict[3].ItemCount);
		// The bag the screens read follows the reply, and the dialog closes.
		Assert.Equal(9, new InventoryStorage(RoleInfo.ItemTypes.ItemMaterial).GetMat("ore").count);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void AMaterialBuyBeyondTheHcOrRefusedByTheServerChangesNothing()
	{
		// 4 ore cost 4 of the ore's HC price; the player has one HC less.
		int price = 4 * GameTables.Number("MaterialData", "ore", "HcBuyPrice");
		UIBuyMaterial dialog = BuyMaterialScene(price - 1);
		BuyMaterialManager.Instance.BuyOneTypeMaterial("ore", 4);
		dialog.Message(dialog.transform.FindChild("BuyItem/Mat/BuyMaterialButton").gameObject);
		Assert.Empty(EconomyKit.Requests("store.buy_material"));
		Assert.Equal(new List<string> { "IDS_HC_NOT_ENOUGH" }, EconomyKit.Boxes());

		// The client counts the price, the server (spent elsewhere) one HC less: the server refuses.
		EconomyKit.Restate("{\"hc\":" + price + "}");
		EconomyKit.Player["game_info"]["hc"] = price - 1;
		BuyMaterialManager.Instance.BuyOneTypeMaterial("ore", 4);
		dialog.Message(dialog.transform.FindChild("BuyItem/Mat/BuyMaterialButton").gameObject);
		EconomyKit.Settle();
		Assert.Equal(price, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal(5, PlayerAccountManager.Instance.accountInfo.curRoleInfo.inventoryDict[3].ItemCount);
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
		Assert.True(dialog.gameObject.activeSelf);
	}
}
