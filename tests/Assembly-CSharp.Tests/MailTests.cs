using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using Xunit;

// Mail: another player's invitation lands in the box; the new-mail count rides on the reply's extra_data,
// mail.get_mails fills the box, and the mails opened go back as read with the next mail.handle_mails.
public class MailTests
{
	[Fact]
	public void AnInvitationIsCountedListedAndReportedReadWhenTheBoxCloses()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			JsonObject ann = SocialScreens.Other(world, "Ann");
			SocialScreens.Act(world, ann, "friend.invite_friend", new JsonObject { ["friend_id"] = PlayerAccountManager.Instance.accountInfo.curPlayerID });
			int heard = -1;
			MailManager.Instance.AddUpdateNewMailCallback(count => heard = count);
			bool? done = null;
			MailManager.Instance.RefreshMailBox(ok => done = ok);
			SocialScreens.Until(() => done != null, "mail.get_mails");

			Assert.True(done);
			Assert.Equal(1, heard);
			MailBase invite = Assert.Single(MailManager.Instance.GetMailListByFilter(MailManager.MailFilter.Invitation));
			Assert.Equal(MailBase.MailType.FriendInvitation, invite._type);
			Assert.Equal("Ann", invite._from);
			Assert.Empty(MailManager.Instance.GetMailListByFilter(MailManager.MailFilter.System));

			MailManager.Instance.OpenMail(invite._id);
			MailManager.Instance.CloseMailBox();
			SocialScreens.Until(() => SocialScreens.Sent(world, "mail.handle_mails") == 1 && EdgeGame.Num((JsonObject)world.Player["mails"][invite._id], "is_read") == 1, "read report");
			// Once the report is answered, nothing newly opened: closing again sends nothing.
			ServerWorld.StepUntil(() => false, 300);
			MailManager.Instance.CloseMailBox();
			ServerWorld.StepUntil(() => false, 300);
			Assert.Equal(1, SocialScreens.Sent(world, "mail.handle_mails"));
		}
	}

	static Hashtable Mail(string type, double createAt, params object[] more)
	{
		Hashtable mail = new Hashtable { { "type", type }, { "is_read", 0 }, { "from", "GM" }, { "subject", "s" }, { "content", "c" }, { "create_at", createAt }, { "expired_datetime", 0 } };
		for (int i = 0; i < more.Length; i += 2)
			mail[more[i]] = more[i + 1];
		return mail;
	}

	// The box keeps its own copy of a mail it holds; each type is built from its fields; a mail for
	// another class shows only once that class is played.
	[Fact]
	public void AddMailsKeepsHeldMailsAndBuildsEachType()
	{
		EngineHost.Reset();
		GameObject managers = new GameObject("GlobalManager");
		managers.AddComponent<PlayerAccountManager>();
		MailManager mails = managers.AddComponent<MailManager>();
		PlayerAccountManager.Instance.accountInfo.curRoleType = EW_CONST.ROLETYPE.WARRIOR;
		mails.AddMails(new Hashtable { { "a", Mail("gift", 1, "attachments", new ArrayList {
			new Hashtable { { "item_id", "w" }, { "count", 1 }, { "class", "warrior" } }, new Hashtable { { "item_id", "m" }, { "count", 1 }, { "class", "mage" } } }) } });
		mails.OpenMail("a");
		mails.AddMails(new Hashtable { { "a", Mail("gift", 1) },
			{ "b", Mail("GUILD_INVITE", 2, "extra_data", new Hashtable { { "guild_id", "g7" }, { "guild_name", "Owls" } }) },
			{ "d", Mail("system_news", 4, "role_id", "mage") }, { "e", Mail("news_of_tomorrow", 5) } });

		List<MailBase> all = mails.GetMailListByFilter();
		Assert.Equal(new[] { "b", "a" }, all.ConvertAll(m => m._id));
		MailGift gift = (MailGift)all[1];
		Assert.True(gift._isRead);
		Assert.Equal("w", Assert.Single(gift._mailGiftItemList)._itemId);
		Assert.Equal("g7", ((MailGuildInvitation)all[0])._guildID);
		PlayerAccountManager.Instance.accountInfo.curRoleType = EW_CONST.ROLETYPE.MAGE;
		Assert.Equal(new[] { "d", "b", "a" }, mails.GetMailListByFilter().ConvertAll(m => m._id));
	}
}
