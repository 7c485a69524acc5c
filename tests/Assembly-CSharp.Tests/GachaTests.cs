using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Gacha: the offers and their guarantee rounds come from the gacha tables; a draw's reply
// (gacha.buy_gacha) moves the role's counters and with them the guarantee shown.
public class GachaTests
{
	static GachaManager Gacha(string guarantees)
	{
		EconomyKit.Start();
		EconomyKit.Table("GachaGroupData", "{\"grp_gold\":{\"GroupQuality\":5}}");
		EconomyKit.Table("GachaGuaranteeData", guarantees);
		EconomyKit.Table("GachaItemData", "{" +
			"\"g_hc\":{\"chaseitem_list\":[],\"NameIDS\":\"IDS_G_HC\",\"Order\":2,\"IsEnable\":1,\"IsSpecial\":0,\"VisibleLevelMin\":1,\"VisibleLevelMax\":99,\"HCPrice1\":30,\"HCPrice10\":270,\"FreeDrawMax\":3,\"FreeDrawInterval\":10}," +
			"\"g_sc\":{\"chaseitem_list\":[],\"NameIDS\":\"IDS_G_SC\",\"Order\":1,\"IsEnable\":1,\"IsSpecial\":0,\"VisibleLevelMin\":10,\"VisibleLevelMax\":20,\"SCPrice1\":1000,\"SCPrice10\":9000}," +
			"\"g_off\":{\"chaseitem_list\":[],\"NameIDS\":\"IDS_G_OFF\",\"Order\":0,\"IsEnable\":0,\"VisibleLevelMin\":1,\"VisibleLevelMax\":99}}");
		EconomyKit.Account("{\"current_role\":\"warrior\",\"hc\":300}", "{\"level\":12}");
		GachaManager gacha = EconomyKit.Add<GachaManager>();
		EngineHost.Step(0.02f);
		gacha.WriteDataFromRecord();
		return gacha;
	}

	const string Rounds = "{\"r1\":{\"GachaId\":\"g_hc\",\"Round\":10,\"Interval\":10,\"RewardOnce\":1,\"HitGroup\":\"grp_gold\"}," +
		"\"r2\":{\"GachaId\":\"g_hc\",\"Round\":30,\"Interval\":20,\"RewardOnce\":0,\"HitGroup\":\"grp_gold\"}}";

	[Fact]
	public void ADrawsReplyMovesTheGuaranteeRound()
	{
		GachaManager gacha = Gacha(Rounds);
		List<GachaItem> offers = gacha.GetGachaItemsListByLevel(12);
		Assert.Equal(new[] { "g_sc", "g_hc" }, offers.ConvertAll(i => i._id).ToArray());
		GachaItem hc = offers[1];
		Assert.Equal(30, hc.GetMaxRoundCycle());
		Assert.Equal(10, hc.GetCurrentGuarantee()._round);
		Assert.Equal(5, hc.GetCurrentGuarantee()._hitGroupQuality);

		string reply = "{\"return_data\":{\"gacha_items\":[]," +
			"\"role_info\":{\"sc\":50},\"gacha\":{\"gacha_info\":{\"g_hc\":{\"reward_info\":33,\"total_count\":33,\"free_count\":[0,1]}}}}}";
		gacha.RewritefromCgs(reply);
		Assert.Equal(3, hc._curRound);
		Assert.Equal(33, hc._totalCount);
		Assert.Equal(50, PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc);
		// Past the first cycle the repeating entry holds the one-time interval folded in.
		GachaGuarantee now = hc.GetCurrentGuarantee();
		Assert.Equal(30, now._round);
		Assert.Equal(30, now._interval);
	}

	// A free draw waits FreeDrawInterval minutes after the last one and stops at FreeDrawMax.
	[Fact]
	public void FreeDrawsFollowTheIntervalAndTheDailyCount()
	{
		GachaManager gacha = Gacha(Rounds);
		Timer.TrySyncServerTime(new System.Collections.Hashtable { { "server_time", 1000000 } });
		GachaItem hc = gacha.GetGachaItemsListByLevel(12)[1];
		Assert.True(hc.CanBuyForFreeNow());

		System.Func<long, int, bool> after = (last, used) =>
		{
			gacha.RewritefromCgs("{\"return_data\":{\"gacha_items\":[],\"gacha\":{\"gacha_info\":{\"g_hc\":{\"free_count\":[" + last + "," + used + "]}}}}}");
			return hc.CanBuyForFreeNow();
		};
		Assert.False(after(1000000 - 9 * 60, 1));
		Assert.True(after(1000000 - 10 * 60, 1));
		Assert.False(after(1000000 - 60 * 60, 3));
	}
}
