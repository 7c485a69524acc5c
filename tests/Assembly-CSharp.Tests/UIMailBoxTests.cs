using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// The mail box screen: the town HUD's mail button fetches the box and opens it; a row opens the mail;
// a gift is claimed from the mail or from its row, and its items are handed to the receive pop-up.
public class UIMailBoxTests
{
	static Hashtable Mail(string type, double createAt, params object[] attachments)
	{
		return Table("type", type, "is_read", 0, "from", "GM", "subject", type + " " + createAt, "content", "for you",
			"create_at", createAt, "expired_datetime", 0, "attachments", new ArrayList(attachments));
	}

	static UIManager Open(Hashtable mails)
	{
		UIManager ui = SocialScreens.World(SocialScreens.MailBox, SocialScreens.MailDetail);
		WorldKit.Table("JsonData/CurrencyData", "{\"sc\":{\"Type\":\"currency\",\"Icon\":\"Assets/UI/Icons/sc.png\"}}");
		// The HUD on screen (its own opening needs the whole town's HUD), its mail button pressed.
		GameObject hud = ui._uiNodeRoot.FindChild("TownHUD").gameObject;
		hud.SetActive(true);
		hud.SendMessage("Message_mailbox_button");
		Assert.Equal("mail.get_mails", Answer(mails)["messageType"]);
		return ui;
	}

	static List<string> Titles(UIManager ui)
	{
		return SocialScreens.MailRows(ui).ConvertAll(r => r.transform.FindChild("TitleLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TheMailButtonOpensTheBoxAndAGiftOpenedFromItsRowIsClaimed()
	{
		UIManager ui = Open(Table("g1", Mail("gift", 200, Table("item_id", "sc", "count", 50, "currency", 1)), "n1", Mail("system_news", 100)));
		Assert.Equal("UIMailBox", ui.GetCurrentOpenNodeName());
		Assert.Equal(new[] { "gift 200", "system_news 100" }, Titles(ui));

		UIMailListItem row = SocialScreens.MailRows(ui)[0];
		row.MailItemClicked(row.gameObject);
		UIMailDetail detail = ui._uiNodeRoot.FindChild("UIMailDetail").GetComponent<UIMailDetail>();
		Assert.True(detail.gameObject.activeSelf);
		Assert.Equal("for you", detail.transform.FindChild("Frame/ContentPanel/ContentLabel").GetComponent<UILabel>().text);
		Assert.Equal("x50", detail.transform.FindChild("Frame/Gifts/Gift0/Count").GetComponent<UILabel>().text);

		SocialScreens.Press(detail, "ClaimButton");
		Hashtable body = Answer(Table("account", Table("sc", 550)));
		Assert.Equal(new ArrayList { new ArrayList { "g1" } }, body["handle_list"]);
		Assert.Equal("sc", ReceiveItemsManager.Instance.curShowItem.ItemId);
		Assert.Equal(50, ReceiveItemsManager.Instance.curShowItem.ItemCnt);
		Assert.False(detail.gameObject.activeSelf);
		Assert.Equal(new[] { "system_news 100" }, Titles(ui));
	}

	[Fact]
	public void AClaimFromTheRowWaitsForRoomInTheBagAndAFailedOneLeavesTheMail()
	{
		UIManager ui = Open(Table("g1", Mail("gift", 200, Table("item_id", "sc", "count", 5, "currency", 1))));
		UIMailListItem row = SocialScreens.MailRows(ui)[0];
		Assert.True(row.transform.FindChild("Buttons/ClaimButton").gameObject.activeSelf);

		// A bag over its hard limit: only the overflow box.
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		account.maxBagSize = 0;
		row.ClaimButtonClicked(row.gameObject);
		Assert.Equal(0, Pending);
		Assert.Equal(new[] { Localization.instance.Get("IDS_INVENTORY_OVERFLOW_TIP") }, SocialScreens.Boxes());

		account.maxBagSize = 100;
		row.ClaimButtonClicked(row.gameObject);
		Answer(null, null, 1300);
		Assert.Equal(2, SocialScreens.Boxes().Count);
		Assert.Null(ReceiveItemsManager.Instance.curShowItem);
		Assert.Equal(new[] { "gift 200" }, Titles(ui));

		// Claimed: the pop-up shows the gift and the row plays its leaving tween.
		row.ClaimButtonClicked(row.gameObject);
		Answer(Table("account", Table()));
		Assert.Equal("sc", ReceiveItemsManager.Instance.curShowItem.ItemId);
		Assert.True(row.GetComponent<TweenAlpha>().enabled);
		row.OnTweenPlayFinished(row.gameObject);
		Assert.Empty(Titles(ui));
	}
}
