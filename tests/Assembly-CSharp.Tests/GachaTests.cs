using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Gacha: the offers and their guarantee rounds come from the gacha tables; a draw (gacha.buy_gacha,
// answered by the edge stand-in) moves the role's counters and with them the guarantee shown.
public class GachaTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static readonly long Now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	static GachaManager Gacha(string gachaInfo)
	{
		InventoryTests.Tables();
		EconomyKit.Table("GachaGroupData", "{\"grp_gold\":{\"GroupQuality\":5}}");
		EconomyKit.Table("GachaGuaranteeData", "{\"r1\":{\"GachaId\":\"g_hc\",\"Round\":10,\"Interval\":10,\"RewardOnce\":1,\"HitGroup\":\"grp_gold\"}," +
			"\"r2\":{\"GachaId\":\"g_hc\",\"Round\":30,\"Interval\":20,\"RewardOnce\":0,\"HitGroup\":\"grp_gold\"}}");
		EconomyKit.Table("GachaItemData", "{" +
			"\"g_hc\":{\"chaseitem_list\":[{\"item\":\"ore\",\"class\":\"all\"}],\"NameIDS\":\"IDS_G_HC\",\"Order\":2,\"IsEnable\":1,\"IsSpecial\":0,\"VisibleLevelMin\":1,\"VisibleLevelMax\":99,\"HCPrice1\":30,\"HCPrice10\":270,\"FreeDrawMax\":3,\"FreeDrawInterval\":10}," +
			"\"g_sc\":{\"chaseitem_list\":[],\"NameIDS\":\"IDS_G_SC\",\"Order\":1,\"IsEnable\":1,\"IsSpecial\":0,\"VisibleLevelMin\":10,\"VisibleLevelMax\":20,\"SCPrice1\":1000,\"SCPrice10\":9000}," +
			"\"g_off\":{\"chaseitem_list\":[],\"NameIDS\":\"IDS_G_OFF\",\"Order\":0,\"IsEnable\":0,\"VisibleLevelMin\":1,\"VisibleLevelMax\":99}}");
		EconomyKit.SignIn("{\"hc\":300}", "{\"role_info\":{\"level\":12},\"gacha\":{\"gacha_info\":{\"g_hc\":" + gachaInfo + "}}}");
		Timer.TrySyncServerTime(new System.Collections.Hashtable { { "server_time", Now } });
		GachaManager gacha = GachaManager.Instance;
		gacha.WriteDataFromRecord();
		return gacha;
	}

	[Fact]
	public void ADrawMovesTheGuaranteeRound()
	{
		GachaManager gacha = Gacha("{\"reward_info\":32,\"total_count\":32}");
		List<GachaItem> offers = gacha.GetGachaItemsListByLevel(12);
		Assert.Equal(new[] { "g_sc", "g_hc" }, offers.ConvertAll(i => i._id).ToArray());
		GachaItem hc = offers[1];
		Assert.Equal(30, hc.GetMaxRoundCycle());
		Assert.Equal(2, hc._curRound);
		Assert.Equal(5, hc.GetCurrentGuarantee()._hitGroupQuality);

		// A draw as the detail page makes it and reads its reply.
		BnMessage reply = EconomyKit.Send(CGSGenerator.BuyGacha("g_hc", 1, "hc"));
		List<ItemReward> drawn = gacha.RewritefromCgs(reply.RecvPayload);
		Assert.Equal("ore", Assert.Single(drawn)._itemID);
		Assert.Equal(3, hc._curRound);
		Assert.Equal(33, hc._totalCount);
		// Past the first cycle the repeating entry holds the one-time interval folded in.
		GachaGuarantee now = hc.GetCurrentGuarantee();
		Assert.Equal(30, now._round);
		Assert.Equal(30, now._interval);
	}
}
