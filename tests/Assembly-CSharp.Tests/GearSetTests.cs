using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Gear sets: a set shop is buyable when the bag holds the shards for a piece of the role's class not
// bought yet (GearSetDataManager, asked by the town's gear set button after an inventory update);
// a running live-op event can show a shop the table hides (LiveOpsManager.IsShopInCurEvent). The
// purchase (store.buy_gear_set) is the edge stand-in's.
public class GearSetTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	/// <summary>The warrior with shards of shop_a's kind in the bag (slot 7).</summary>
	static void Scene(int shards)
	{
		InventoryTests.Tables();
		EconomyKit.Table("SetGearShopData", "{" +
			"\"shop_a\":{\"ShopId\":\"shop_a\",\"SetAttribId\":\"shop_a\",\"IsVisible\":1,\"VisibleLevel\":1,\"RareLevel\":3,\"ShardType\":\"shard_a\",\"gearsets\":{\"set_helm_w\":10,\"set_helm_m\":2}}," +
			"\"shop_event\":{\"ShopId\":\"shop_event\",\"IsVisible\":0,\"VisibleLevel\":1,\"RareLevel\":3,\"ShardType\":\"shard_a\",\"gearsets\":{\"set_helm_w\":3}}}");
		EconomyKit.Table("LiveOpsData", "{\"ev1\":{\"LiveOpId\":\"ev1\",\"LiveOpType\":\"Event\",\"StartTime\":\"2030,1,1,0,0,0\",\"EndTime\":\"2030,2,1,0,0,0\",\"IsEnable\":1}}");
		EconomyKit.Table("EventSetGearShopData", "{\"e1\":{\"EventId\":\"ev1\",\"ShopId\":\"shop_event\",\"IsVisible\":1}}");
		EconomyKit.SignIn(null, InventoryTests.Warrior());
		EconomyKit.Merge(EconomyKit.Profile(), "{\"inventory\":{\"item\":{\"7\":{\"id\":\"shard_a\",\"num\":" + shards + "}}}}");
		EconomyKit.Reload();
	}

	static List<string> Buyable()
	{
		UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_GEARSET_INVENTORY, true);
		List<string> shops = new List<string>();
		foreach (BuyInfoGearSetData data in GearSetDataManager.Instance.GetBuyableGearShopDataList())
			shops.Add(data.GearShopData.SetGearShopId + ":" + data.MinNeedGearId);
		return shops;
	}

	[Fact]
	public void ASetPieceIsBuyableWithEnoughShardsUntilItIsBought()
	{
		// A day before the event (2030-01-01).
		Timer.TrySyncServerTime(new Hashtable { { "server_time", 1893456000.0 - 86400 } });
		// The mage's piece is cheap, but the warrior can only buy the warrior's.
		Scene(9);
		Assert.Empty(Buyable());

		EconomyKit.Restate(null, "{\"inventory\":{\"item\":{\"7\":{\"num\":10}}}}");
		Assert.Equal(new List<string> { "shop_a:set_helm_w" }, Buyable());

		// The purchase takes the shards and records the piece: nothing is left to buy.
		EconomyKit.Send(CGSGenerator.BuyGearSet("shop_a", "set_helm_w"));
		EconomyKit.Reload();
		Assert.Empty(Buyable());
		Assert.Equal(1, GearSetDataManager.Instance.GetGearSetPartCnt(GearSetDataManager.Instance.GetGearShopDataList()[0].GearShopData));
		Assert.Null(new InventoryStorage(RoleInfo.ItemTypes.ItemMaterial).GetMat("shard_a"));
	}

	static string Text(Transform t, string path)
	{
		return t.FindChild(path).GetComponent<UILabel>().text;
	}

	// The set screens of the town with the shipped shop (set_bronze): a tap on the set opens its pieces
	// (the warrior's helm and chest, not the mage's robe); buying the helm takes its two shards, checks
	// it and counts it owned.
	[Fact]
	public void TheSetScreensBuyAPieceOfTheShippedShop()
	{
		EconomyKit.Start();
		RoleInfo role = EconomyKit.SignIn(null, "{\"inventory\":{\"item\":{\"1\":{\"id\":\"shard_bronze\",\"num\":3}}}}");
		UIManager.Instance.OpenUINode("UIGearSet");
		Transform shop = EconomyKit.Screen<UIGearSet>("UIGearSet").transform.FindChild("Frame/ListPanel/grid/set_bronze");
		Assert.Equal("IDS_SET_BRONZE(0/7)", Text(shop, "Frame/Title/Text"));
		shop.SendMessage("OnClick");
		Transform detail = EconomyKit.Screen<UIGearSetDetail>("UIGearSetDetail").transform;
		Assert.True(detail.gameObject.activeSelf);
		UIGearSetItemDetailTemplate[] pieces = detail.GetComponentsInChildren<UIGearSetItemDetailTemplate>();
		Assert.Equal(new[] { "IDS_HELM_BRONZE_SET", "IDS_CHEST_BRONZE_SET" }, System.Array.ConvertAll(pieces, p => Text(p.transform, "Frame/Title")));

		pieces[0].transform.FindChild("Frame/Buy/BuyRed").SendMessage("OnClick");
		EconomyKit.Settle();
		Assert.Equal(1, new InventoryStorage(RoleInfo.ItemTypes.ItemMaterial).GetMat("shard_bronze").count);
		Assert.Contains(role.inventoryDict.Values, item => item.ItemID == "helm_bronze_set");
		Assert.True(pieces[0].transform.FindChild("Frame/Gear/Check").gameObject.activeSelf);
		Assert.True(pieces[0].transform.FindChild("Frame/Buy/BuyBlue").gameObject.activeSelf);
		Assert.Equal("IDS_SET_BRONZE(1/2)", Text(detail, "Frame/Title/name"));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AnEventShopOpensOnlyWhileItsLiveOpRuns()
	{
		Scene(5);
		Timer.TrySyncServerTime(new Hashtable { { "server_time", 1893456000.0 - 60 } });
		Assert.False(LiveOpsManager.Instance.IsShopInCurEvent("shop_event"));
		Assert.Empty(Buyable());

		Timer.TrySyncServerTime(new Hashtable { { "server_time", 1893456000.0 + 60 } });
		Assert.True(LiveOpsManager.Instance.IsShopInCurEvent("shop_event"));
		Assert.Equal(new List<string> { "shop_event:set_helm_w" }, Buyable());
	}
}
