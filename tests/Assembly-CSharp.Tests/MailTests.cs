using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// Mail: the new-mail count rides on any reply's extra_data; the box is filled by mail.get_mails and
// read or handled mails go back with mail.handle_mails.
public class MailTests
{
	static Hashtable Mail(string type, int isRead, double createAt, params object[] more)
	{
		Hashtable mail = Table("type", type, "is_read", isRead, "from", "GM", "subject", "s" + createAt,
			"content", "c", "create_at", createAt, "expired_datetime", 0);
		foreach (DictionaryEntry e in Table(more))
			mail[e.Key] = e.Value;
		return mail;
	}

	static List<string> Ids(MailManager.MailFilter filter = MailManager.MailFilter.All)
	{
		return MailManager.Instance.GetMailListByFilter(filter).ConvertAll(m => m._id);
	}

	static void Start()
	{
		EngineHost.Reset();
		SocialEdge.Reset();
		Managers();
	}

	[Fact]
	public void ANewMailNoticeLeadsToTheRefreshedBoxListingUnreadNewestFirst()
	{
		Start();
		int heard = -1;
		MailManager.Instance.AddUpdateNewMailCallback(count => heard = count);

		// Any reply may carry the count; SydanoCore hands its extra_data to MailManager.
		SydanoClient.Instance().SendBnMessage(CGSGenerator.GetFriendList(), null);
		Answer(Table(), Table("new_mails", 2, "total_mail_num", 3, "server_time", 1000));
		Assert.Equal(2, heard);
		Assert.Equal("2", MailManager.Instance.NewMailCountStr);

		bool? done = null;
		MailManager.Instance.RefreshMailBox(ok => done = ok);
		Hashtable body = Answer(Table(
			"m1", Mail("system_news", 1, 300),
			"m2", Mail("gift", 0, 100, "attachments", new ArrayList { Table("item_id", "sc", "count", 50, "currency", 1) }),
			"m3", Mail("friend_invite", 0, 200, "expired_datetime", 9000),
			"old", Mail("friend_invite", 0, 400, "expired_datetime", 900)));
		Assert.Equal("mail.get_mails", body["messageType"]);
		Assert.True(done);
		Assert.Equal(new[] { "m3", "m2", "m1" }, Ids());
		Assert.Equal(new[] { "m3" }, Ids(MailManager.MailFilter.Invitation));
		Assert.Equal(new[] { "m2", "m1" }, Ids(MailManager.MailFilter.System));

		MailManager.Instance.OpenMailBox();
		Assert.Equal(0, MailManager.Instance.NewMailCount);
	}

	[Fact]
	public void AddMailsKeepsHeldMailsAndBuildsEachType()
	{
		Start();
		MailManager mails = MailManager.Instance;
		mails.AddMails(Table("a", Mail("gift", 0, 1, "attachments", new ArrayList {
			Table("item_id", "w", "count", 1, "class", "warrior"),
			Table("item_id", "m", "count", 1, "class", "mage") })));
		mails.OpenMail("a");
		// The server's copy of a held mail (here still unread) does not replace the local one.
		mails.AddMails(Table("a", Mail("gift", 0, 1),
			"b", Mail("GUILD_INVITE", 0, 2, "extra_data", Table("guild_id", "g7", "guild_name", "Owls")),
			"c", Mail("notice", 0, 3, "extra_data", Table("guild_name", "Owls")),
			"d", Mail("system_news", 0, 4, "role_id", "mage"),
			"e", Mail("news_of_tomorrow", 0, 5)));

		List<MailBase> all = mails.GetMailListByFilter();
		Assert.Equal(new[] { "c", "b", "a" }, all.ConvertAll(m => m._id));
		MailGift gift = (MailGift)all[2];
		Assert.True(gift._isRead);
		Assert.Equal("w", Assert.Single(gift._mailGiftItemList)._itemId);
		MailGuildInvitation invite = (MailGuildInvitation)all[1];
		Assert.Equal(MailBase.MailType.GuildInvitation, invite._type);
		Assert.Equal("g7", invite._guildID);
		Assert.Equal("Owls", ((MailNotice)all[0])._guildName);

		// The mage-only mail shows once the mage is played.
		PlayerAccountManager.Instance.accountInfo.curRoleType = EW_CONST.ROLETYPE.MAGE;
		Assert.Equal(new[] { "d", "c", "b", "a" }, Ids());

		mails.AddMails(Table("z", Mail("notice", 0, 9)), true);
		Assert.Equal(new[] { "z" }, Ids());
	}

	[Fact]
	public void ReadMailsAreReportedOnCloseAndAHandledMailLeavesTheBox()
	{
		Start();
		MailManager mails = MailManager.Instance;
		mails.AddMails(Table("n", Mail("system_news", 0, 1), "i", Mail("friend_invite", 0, 2)));
		mails.OpenMail("n");
		mails.CloseMailBox();
		BnMessage sent = Take();
		Hashtable body = Body(sent);
		Assert.Equal("mail.handle_mails", body["messageType"]);
		Assert.Equal(new ArrayList { "n" }, body["read_list"]);
		Assert.Empty((ArrayList)body["handle_list"]);
		// Unanswered (failed) report: the ids go again with the next request.
		Reply(sent, null, null, 601);

		BnMessage handled = null;
		mails.HandlMailWithCallback("i", true, m => handled = m);
		body = Answer(Table("account", Table()));
		Assert.Equal(new ArrayList { "n" }, body["read_list"]);
		Assert.Equal(new ArrayList { new ArrayList { "i", true } }, body["handle_list"]);
		Assert.NotNull(handled);
		Assert.Equal(new[] { "n" }, Ids());

		// Nothing newly opened: closing sends nothing.
		mails.CloseMailBox();
		Assert.Equal(0, Pending);
		Assert.Equal(1, mails.TotalMailCount);
	}
}
