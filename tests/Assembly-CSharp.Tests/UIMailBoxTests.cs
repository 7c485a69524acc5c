using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using Xunit;

// The mail box screen: the town HUD's mail button fetches the box and opens it; a row opens the mail;
// a gift (the cheat's test mail) is claimed into the wallet and its items are handed to the receive pop-up.
public class UIMailBoxTests
{
	static List<string> Titles()
	{
		return SocialScreens.MailRows(UIManager.Instance).ConvertAll(r => r.transform.FindChild("TitleLabel").GetComponent<UILabel>().text);
	}

	/// <summary>The cheat's gift mail, then the box opened from the HUD: the gift's first attachment as the store keeps it.</summary>
	static JsonNode OpenOnGift(ServerWorld world)
	{
		world.Send(CGSGenerator.TestGetGiftMail());
		SocialScreens.Hud("mailbox_button");
		SocialScreens.Until(() => UIManager.Instance.GetCurrentOpenNodeName() == "UIMailBox", "the mail box");
		lock (world.Servers.Data.Lock)
			return world.Player["mails"].AsObject().Single().Value["attachments"][0].DeepClone();
	}

	[Fact]
	public void TheMailButtonOpensTheBoxAndAGiftOpenedFromItsRowIsClaimed()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			JsonObject gift = (JsonObject)OpenOnGift(world);
			long count = EdgeGame.Num(gift, "count");
			AccountInfo account = PlayerAccountManager.Instance.accountInfo;
			int sc = account.curRoleInfo.sc;
			Assert.Equal(new[] { "Test gift" }, Titles());

			UIMailListItem row = SocialScreens.MailRows(UIManager.Instance)[0];
			row.MailItemClicked(row.gameObject);
			UIMailDetail detail = UIManager.Instance._uiNodeRoot.FindChild("UIMailDetail").GetComponent<UIMailDetail>();
			Assert.True(detail.gameObject.activeSelf);
			Assert.Equal("x" + count, detail.transform.FindChild("Frame/Gifts/Gift0/Count").GetComponent<UILabel>().text);

			SocialScreens.Press(detail, "ClaimButton");
			SocialScreens.Until(() => !detail.gameObject.activeSelf, "the claim");
			Assert.Equal("sc", (string)gift["item_id"]);
			Assert.Equal(sc + count, account.curRoleInfo.sc);
			Assert.Equal("sc", ReceiveItemsManager.Instance.curShowItem.ItemId);
			Assert.Empty(Titles());
			Assert.Null(EngineHost.LastException);
		}
	}

	[Fact]
	public void AClaimFromTheRowWaitsForRoomInTheBagAndAFailedOneLeavesTheMail()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			OpenOnGift(world);
			UIMailListItem row = SocialScreens.MailRows(UIManager.Instance)[0];
			Assert.True(row.transform.FindChild("Buttons/ClaimButton").gameObject.activeSelf);

			// A bag over its hard limit: only the overflow box, nothing asked.
			AccountInfo account = PlayerAccountManager.Instance.accountInfo;
			account.maxBagSize = 0;
			row.ClaimButtonClicked(row.gameObject);
			Assert.Equal(new[] { Localization.instance.Get("IDS_INVENTORY_OVERFLOW_TIP") }, SocialScreens.Boxes());
			Assert.Equal(0, SocialScreens.Sent(world, "mail.handle_mails"));

			// Gone from the server meanwhile: the refusal shows and the row stays.
			lock (world.Servers.Data.Lock)
				world.Player["mails"].AsObject().Clear();
			account.maxBagSize = 100;
			row.ClaimButtonClicked(row.gameObject);
			SocialScreens.Until(() => SocialScreens.Boxes().Count == 2, "the refusal");
			Assert.Null(ReceiveItemsManager.Instance.curShowItem);
			Assert.Equal(new[] { "Test gift" }, Titles());
			Assert.Null(EngineHost.LastException);
		}
	}
}
