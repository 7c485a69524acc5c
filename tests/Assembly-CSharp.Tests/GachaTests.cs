using System.Collections.Generic;
using System.Linq;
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

	// The shipped offer g_hc: a gold item guaranteed every 10th draw; the role has drawn 32 times.
	static GachaManager Gacha(string gachaInfo)
	{
		EconomyKit.Start();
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
		GachaItem hc = Assert.Single(gacha.GetGachaItemsListByLevel(12));
		Assert.Equal("g_hc", hc._id);
		Assert.Equal(10, hc.GetMaxRoundCycle());
		Assert.Equal(2, hc._curRound);
		Assert.Equal(5, hc.GetCurrentGuarantee()._hitGroupQuality);

		// A draw as the detail page makes it and reads its reply: one of the offer's items.
		BnMessage reply = EconomyKit.Send(CGSGenerator.BuyGacha("g_hc", 1, "hc"));
		List<ItemReward> drawn = gacha.RewritefromCgs(reply.RecvPayload);
		Assert.Contains(Assert.Single(drawn)._itemID, GameTables.Shipped("GachaItemData")["g_hc"]["chaseitem_list"].AsArray().Select(c => (string)c["item"]));
		Assert.Equal(3, hc._curRound);
		Assert.Equal(33, hc._totalCount);
	}
}
