using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Gear sets: a set shop is buyable when the bag holds the shards for a piece of the role's class not
// bought yet (GearSetDataManager, asked by the town's gear set button after an inventory update);
// a running live-op event can show a shop the table hides (LiveOpsManager.IsShopInCurEvent).
public class GearSetTests
{
	static void Scene()
	{
		InventoryTests.Role();
		EconomyKit.Table("SetGearShopData", "{" +
			"\"shop_a\":{\"ShopId\":\"shop_a\",\"SetAttribId\":\"shop_a\",\"IsVisible\":1,\"VisibleLevel\":1,\"RareLevel\":3,\"ShardType\":\"shard_a\",\"gearsets\":{\"set_helm_w\":10,\"set_helm_m\":2}}," +
			"\"shop_event\":{\"ShopId\":\"shop_event\",\"IsVisible\":0,\"VisibleLevel\":1,\"RareLevel\":3,\"ShardType\":\"shard_a\",\"gearsets\":{\"set_helm_w\":3}}}");
		EconomyKit.Table("LiveOpsData", "{\"ev1\":{\"LiveOpId\":\"ev1\",\"LiveOpType\":\"Event\",\"StartTime\":\"2030,1,1,0,0,0\",\"EndTime\":\"2030,2,1,0,0,0\",\"IsEnable\":1}}");
		EconomyKit.Table("EventSetGearShopData", "{\"e1\":{\"EventId\":\"ev1\",\"ShopId\":\"shop_event\",\"IsVisible\":1}}");
		EngineHost.BeginBuild();
		EconomyKit.Add<GearSetDataManager>();
		EngineHost.EndBuild();
		EngineHost.Step(0.02f);
	}

	static List<string> Buyable()
	{
		UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_GEARSET_INVENTORY, true);
		List<string> shops = new List<string>();
		foreach (BuyInfoGearSetData data in GearSetDataManager.Instance.GetBuyableGearShopDataList())
			shops.Add(data.GearShopData.SetGearShopId + ":" + data.MinNeedGearId);
		return shops;
	}

	static void Reply(string json)
	{
		Hashtable reply = SydanoJson.jsonDecode(json) as Hashtable;
		List<int> slots = new List<int>();
		PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(reply, ref slots);
		PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(reply);
	}

	[Fact]
	public void ASetPieceIsBuyableWithEnoughShardsUntilItIsBought()
	{
		Scene();
		// A day before the event (2030-01-01).
		Timer.TrySyncServerTime(new Hashtable { { "server_time", 1893456000.0 - 86400 } });
		// The mage's piece is cheap, but the warrior can only buy the warrior's.
		Reply("{\"add\":{\"items\":{\"7\":{\"id\":\"shard_a\",\"num\":9}}}}");
		Assert.Empty(Buyable());

		Reply("{\"change\":{\"7\":{\"num\":10}}}");
		Assert.Equal(new List<string> { "shop_a:set_helm_w" }, Buyable());

		// The buy reply records the piece: nothing is left to buy.
		Reply("{\"add\":{\"items\":{\"8\":{\"id\":\"set_helm_w\",\"Part\":\"helm\"}}},\"change\":{\"7\":{\"num\":0}},\"role_info\":{\"gear_set_info\":{\"shop_a\":{\"set_helm_w\":1}}}}");
		Assert.Empty(Buyable());
		Assert.Equal(1, GearSetDataManager.Instance.GetGearSetPartCnt(GearSetDataManager.Instance.GetGearShopDataList()[0].GearShopData));
	}

	[Fact]
	public void AnEventShopOpensOnlyWhileItsLiveOpRuns()
	{
		Scene();
		Reply("{\"add\":{\"items\":{\"7\":{\"id\":\"shard_a\",\"num\":5}}}}");
		Timer.TrySyncServerTime(new Hashtable { { "server_time", 1893456000.0 - 60 } });
		Assert.False(LiveOpsManager.Instance.IsShopInCurEvent("shop_event"));
		Assert.Empty(Buyable());

		Timer.TrySyncServerTime(new Hashtable { { "server_time", 1893456000.0 + 60 } });
		Assert.True(LiveOpsManager.Instance.IsShopInCurEvent("shop_event"));
		Assert.Equal(new List<string> { "shop_event:set_helm_w" }, Buyable());
	}
}
