using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The gacha screens: the goddess in town opens the cover page (one card per offer, its price or
// "free"); a card opens the detail page (buy buttons, guarantee progress); a draw sends
// gacha.buy_gacha, answered by the edge stand-in, and the reply opens the result page, whose cards
// appear after the gate animation.
public class GachaScreenTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static readonly long Now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	static UIGachaCoverPage s_cover;
	static UIGachaDetailPage s_detail;
	static UIGachaResultPage s_result;

	// The shipped g_hc: 30 HC a draw, 270 for ten, three free draws a day FreeDrawInterval minutes apart,
	// a warrior's sword or ore drawn; a gold item is guaranteed at the 10th draw. The role (bag empty) has
	// hc HC and the counters gachaInfo.
	static void Town(string gachaInfo = "{}", int hc = 300)
	{
		EconomyKit.Start();
		EconomyKit.SignIn("{\"hc\":" + hc + ",\"vip\":0,\"bagsize\":40}", "{\"role_info\":{\"level\":5},\"gacha\":{\"gacha_info\":" + gachaInfo + "}}", root => new GameObject("level_root"));
		Transform nodes = UIManager.Instance._uiNodeRoot;
		s_cover = nodes.FindChild("UIGachaCoverPage").GetComponent<UIGachaCoverPage>();
		s_detail = nodes.FindChild("UIGachaDetailPage").GetComponent<UIGachaDetailPage>();
		s_result = nodes.FindChild("UIGachaResultPage").GetComponent<UIGachaResultPage>();
		Timer.TrySyncServerTime(new Hashtable { { "server_time", Now } });
		// What choosing the role does (SelectChar): the offers and the role's counters.
		GachaManager.Instance.WriteDataFromRecord();
	}

	static string Text(Component page, string path)
	{
		return page.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	static void OpenOffer()
	{
		EconomyKit.TellHud("goddess");
		GameObject card = s_cover.transform.FindChild("CardList/ScrollView/Grid").GetChild(1).FindChild("ClickableCollider").gameObject;
		UIEventListener.Get(card).onClick(card);
		EngineHost.Step(0.02f);
	}

	[Fact]
	public void AFreeDrawFromTownShowsTheDrawnCardAndThenThePrice()
	{
		Town();
		EconomyKit.TellHud("goddess");
		Assert.Equal("UIGachaCoverPage", UIManager.Instance.CurrentOpenNodeName);
		Transform card = s_cover.transform.FindChild("CardList/ScrollView/Grid").GetChild(1);
		Assert.Equal("IDS_G_HC", Text(card, "Normal/TypeLabel"));
		Assert.True(card.FindChild("Normal/BottomPart/NowFreeLabel").GetComponent<UILabel>().enabled);

		OpenOffer();
		Assert.Equal("UIGachaDetailPage", UIManager.Instance.CurrentOpenNodeName);
		Assert.Equal("IDS_BUTTON_FREE", Text(s_detail, "BottomPart/BuyButton/CostLabel"));
		Assert.Equal("270", Text(s_detail, "BottomPart/BatchBuyButton/CostLabel"));
		Assert.Equal("10", Text(s_detail, "GuaranteePanel/Guarantee/NTimes"));

		s_detail.SendMessage("Message_BuyButton");
		Hashtable sent = Assert.Single(EconomyKit.Requests("gacha.buy_gacha"));
		Assert.Equal("g_hc", sent["gacha_id"]);
		Assert.Equal("free", sent["cost_type"]);
		// The drawn item lands in the bag.
		InventoryItem drawn = Assert.Single(new InventoryStorage().GetAllItemsByType());

		// The result page opens over the detail page and plays the gate; the card shows when it ends.
		Assert.True(s_result.gameObject.activeSelf);
		UIGachaAnim anim = Object.FindObjectOfType<UIGachaAnim>();
		Assert.NotNull(anim);
		Assert.False(s_result.transform.FindChild("Frame/Items").gameObject.activeSelf);
		anim.SendMessage("OnTimeLineFinish");
		for (int i = 0; i < 30; i++)
			EngineHost.Step(0.05f);
		Transform slot = s_result.transform.FindChild("Frame/Items/Slot0");
		Assert.True(slot.gameObject.activeSelf);
		Assert.Equal(UIUtils.GetItemBgSpriteName(drawn.rareLevel), slot.GetComponent<UISprite>().spriteName);
		Assert.False(s_result.transform.FindChild("Frame/Items/Slot1").gameObject.activeSelf);
		Assert.True(s_result.transform.FindChild("Frame/ContinueButton").gameObject.activeSelf);
		Assert.Null(EngineHost.LastException);

		// Back on the detail page: the next free draw is FreeDrawInterval minutes away, so the draw costs 30 HC.
		s_result.SendMessage("Message_ContinueButton");
		Assert.False(s_result.gameObject.activeSelf);
		Assert.Equal("30", Text(s_detail, "BottomPart/BuyButton/CostLabel"));
		Assert.Equal("9", Text(s_detail, "GuaranteePanel/Guarantee/NTimes"));
		Assert.Equal("1/10", Text(s_detail, "GuaranteePanel/Guarantee/ProgressLabel"));
	}

	// A used free draw counts down on the cover card (FreeDrawInterval minutes) and then shows "free" again.
	[Fact]
	public void TheCoverCardCountsDownToTheNextFreeDraw()
	{
		EngineHost.RealtimeFromSteps = true;
		try
		{
			Town("{\"g_hc\":{\"free_count\":[" + (Now - (long)GameTables.Shipped("GachaItemData")["g_hc"]["FreeDrawInterval"] * 60 + 30) + ",1]}}");
			EconomyKit.TellHud("goddess");
			Transform card = s_cover.transform.FindChild("CardList/ScrollView/Grid").GetChild(1);
			Assert.False(card.FindChild("Normal/BottomPart/NowFreeLabel").GetComponent<UILabel>().enabled);
			Assert.Equal("X30", Text(card, "Normal/BottomPart/PriceInfo/CountLabel"));
			Assert.StartsWith("IDS_NEXT_FREE", Text(card, "Normal/BottomPart/FreeIndicatorLabel"));

			for (int i = 0; i < 32; i++)
				EngineHost.Step(1f);
			Assert.True(card.FindChild("Normal/BottomPart/NowFreeLabel").GetComponent<UILabel>().enabled);
			Assert.False(card.FindChild("Normal/BottomPart/PriceInfo").gameObject.activeSelf);
			Assert.EndsWith("2/3", Text(card, "Normal/BottomPart/FreeIndicatorLabel"));
		}
		finally
		{
			EngineHost.RealtimeFromSteps = false;
		}
	}

	[Fact]
	public void ADrawShortOfHcOrRefusedByTheServerShowsNoResult()
	{
		Town("{\"g_hc\":{\"free_count\":[" + Now + ",3]}}", 29);
		OpenOffer();
		Assert.Equal("30", Text(s_detail, "BottomPart/BuyButton/CostLabel"));
		s_detail.SendMessage("Message_BuyButton");
		s_detail.SendMessage("Message_BatchBuyButton");
		Assert.Empty(EconomyKit.Requests("gacha.buy_gacha"));
		Assert.Equal(new List<string> { "IDS_HC_NOT_ENOUGH", "IDS_HC_NOT_ENOUGH" }, EconomyKit.Boxes());

		// The client counts 270 HC, the server (spent elsewhere) less: it refuses.
		EconomyKit.Restate("{\"hc\":270}");
		EconomyKit.Player["game_info"]["hc"] = 269;
		OpenOffer();
		s_detail.SendMessage("Message_BatchBuyButton");
		Hashtable request = Assert.Single(EconomyKit.Requests("gacha.buy_gacha"));
		Assert.Equal(10, System.Convert.ToInt32(request["count"]));
		Assert.Equal("hc", request["cost_type"]);
		Assert.False(s_result.gameObject.activeSelf);
		Assert.Equal(270, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
	}

	// The draw that reaches the guarantee round: the guaranteed item is kept off the result cards and
	// shown by the guarantee panel when the player comes back, which then starts the next cycle.
	[Fact]
	public void TheGuaranteedItemIsShownByTheGuaranteePanelNotAmongTheDrawnCards()
	{
		Town("{\"g_hc\":{\"reward_info\":9,\"total_count\":9,\"free_count\":[" + Now + ",3]}}");
		OpenOffer();
		Assert.Equal("1", Text(s_detail, "GuaranteePanel/Guarantee/NTimes"));
		s_detail.SendMessage("Message_BuyButton");
		EconomyKit.Settle();
		Assert.Equal(270, PlayerAccountManager.Instance.accountInfo.HCCount);
		s_result.SendMessage("Message_SkipButton");
		Assert.True(s_result.transform.FindChild("Frame/Items/Slot0").gameObject.activeSelf);
		Assert.False(s_result.transform.FindChild("Frame/Items/Slot1").gameObject.activeSelf);

		s_result.SendMessage("Message_ContinueButton");
		for (int i = 0; i < 200; i++)
			EngineHost.Step(0.05f);
		Transform gift = s_detail.transform.FindChild("GuaranteePanel/TargetPosition/Grid").GetChild(0);
		// The gift: the item the server gave last.
		Assert.Equal(UIUtils.GetItemBgSpriteName(new InventoryStorage().GetAllItemsByType().OrderBy(i => i.slot).Last().rareLevel), gift.GetComponent<UISprite>().spriteName);
		Assert.Equal("10", Text(s_detail, "GuaranteePanel/Guarantee/NTimes"));
		Assert.Equal("0/10", Text(s_detail, "GuaranteePanel/Guarantee/ProgressLabel"));
		Assert.Null(EngineHost.LastException);
	}
}
