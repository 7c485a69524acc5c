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

	/// <summary>The warrior with bronze shards in the bag (slot 7).</summary>
	static void Scene(int shards)
	{
		EconomyKit.Start();
		EconomyKit.SignIn(null, InventoryTests.Warrior());
		EconomyKit.Merge(EconomyKit.Profile(), "{\"inventory\":{\"item\":{\"7\":{\"id\":\"shard_bronze\",\"num\":" + shards + "}}}}");
		EconomyKit.Reload();
	}

	/// <summary>The client's clock this many seconds from the start of the shipped event (ev_1), whose
	/// set's shop (set_event) the shop table hides (a sign-in sets the clock to the server's).</summary>
	static void FromEventStart(long seconds)
	{
		int[] t = System.Array.ConvertAll(((string)GameTables.Shipped("LiveOpsData")["ev_1"]["StartTime"]).Split(','), int.Parse);
		long start = new System.DateTimeOffset(t[0], t[1], t[2], t[3], t[4], t[5], System.TimeSpan.Zero).ToUnixTimeSeconds();
		Timer.TrySyncServerTime(new Hashtable { { "server_time", (double)(start + seconds) } });
	}

	/// <summary>The shard price of a piece in a set shop of the shipped table.</summary>
	static int Price(string shop, string piece)
	{
		return (int)GameTables.Shipped("SetGearShopData")[shop]["gearsets"][piece];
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
		int helm = Price("set_bronze", "helm_bronze_set"), chest = Price("set_bronze", "chest_bronze_set"), robe = Price("set_bronze", "robe_bronze_set");
		// Too few shards for the warrior's cheapest piece; before the event, whose set's shop asks fewer.
		Scene(System.Math.Min(helm, chest) - 1);
		FromEventStart(-86400);
		Assert.Empty(Buyable());

		// Shards for the warrior's two pieces and the mage's robe: one piece at a time is offered; each
		// purchase takes its shards and records the piece.
		EconomyKit.Restate(null, "{\"inventory\":{\"item\":{\"7\":{\"num\":" + (helm + chest + robe) + "}}}}");
		List<string> bought = new List<string>();
		for (int i = 0; i < 2; i++)
		{
			FromEventStart(-86400);
			string piece = Assert.Single(Buyable()).Substring("set_bronze:".Length);
			bought.Add(piece);
			EconomyKit.Send(CGSGenerator.BuyGearSet("set_bronze", piece));
			EconomyKit.Reload();
		}
		bought.Sort();
		Assert.Equal(new List<string> { "chest_bronze_set", "helm_bronze_set" }, bought);

		// What is left pays for the robe or a piece again: nothing is offered.
		FromEventStart(-86400);
		Assert.Empty(Buyable());
		Assert.Equal(2, GearSetDataManager.Instance.GetGearSetPartCnt(GearSetDataManager.Instance.GetGearShopDataList()[0].GearShopData));
		Assert.Equal(robe, new InventoryStorage(RoleInfo.ItemTypes.ItemMaterial).GetMat("shard_bronze").count);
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
		// Shards for the event set's helm, too few for the bronze set's pieces.
		Scene(Price("set_event", "helm_event_set"));
		FromEventStart(-60);
		Assert.False(LiveOpsManager.Instance.IsShopInCurEvent("set_event"));
		Assert.Empty(Buyable());

		FromEventStart(60);
		Assert.True(LiveOpsManager.Instance.IsShopInCurEvent("set_event"));
		Assert.Equal(new List<string> { "set_event:helm_event_set" }, Buyable());
	}

	[Fact]
	public void AnEventShopIsHiddenAgainOnceItsLiveOpNoLongerRuns()
	{
		// The event shows the shop the table hides; with the clock outside the event, the table decides again.
		Scene(Price("set_event", "helm_event_set"));
		FromEventStart(60);
		Assert.Equal(new List<string> { "set_event:helm_event_set" }, Buyable());

		FromEventStart(-60);
		Assert.False(LiveOpsManager.Instance.IsShopInCurEvent("set_event"));
		Assert.Empty(Buyable());
	}
}
