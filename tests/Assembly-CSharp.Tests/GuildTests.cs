using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// Guild: GuildManager keeps the player's guild, role and members from the server's guild info,
// gates the officer requests on the role, and joins the guild's chat room.
public class GuildTests
{
	static Hashtable GuildInfo(string id, string name, int maxSize, params object[] memberRoles)
	{
		Hashtable members = new Hashtable();
		for (int i = 0; i < memberRoles.Length; i += 2)
			members[memberRoles[i]] = Table("role", memberRoles[i + 1], "nickname", "n" + memberRoles[i]);
		return Table("guild_id", id, "guild_name", name, "members", members, "max_size", maxSize);
	}

	static void Start()
	{
		EngineHost.Reset();
		SocialEdge.Reset();
		Managers();
	}

	[Fact]
	public void AnAcceptedInvitationLoadsTheGuildJoinsItsRoomAndTellsTheMembers()
	{
		Start();
		GuildManager.Instance.AcceptInviteGuild();
		Hashtable body = Answer(Table("guild", Table("guild_info", GuildInfo("g1", "Owls", 2, "p1", 7, "p2", 9))));

		Assert.Equal("guild.get_guild", body["messageType"]);
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		Assert.Equal("g1", account.guildId);
		Assert.Equal("Owls", account.guildName);
		Assert.True(GuildManager.Instance.IsHaveGuild());
		Assert.Equal((int)GuildManager.GuildAccess.ROLE_GUILD_MEMBER, GuildManager.Instance.role);
		Assert.True(GuildManager.Instance.isGuildMember("p2"));
		Assert.True(GuildManager.Instance.IsFull());

		List<string> sent = ChatSent();
		Assert.Equal("JOIN g1 reason", sent[0]);
		Assert.StartsWith("NORMAL g1 ", sent[1]);
		UIChatMessage notice = UIChatMessage.UnpackJsonMessage(sent[1].Substring("NORMAL g1 ".Length));
		UIChatGuildNewMember extra = Assert.IsType<UIChatGuildNewMember>(notice.extraObject);
		Assert.Equal("Owls", extra.guildName);
		Assert.Equal("knight", extra.guildMemberName);
		Assert.Equal("p1", notice.playerId);
	}

	[Fact]
	public void OfficerRequestsGoOutOnlyForOwnersAndManagersOfAGuild()
	{
		Start();
		GuildManager guild = GuildManager.Instance;
		Hashtable got = null;
		// Without a guild, nothing is asked.
		guild.GetGuildInfo(r => got = r);
		guild.LeaveGuild(r => got = r);
		Assert.Equal(0, Pending);

		guild.UpdateGuildHT(GuildInfo("g1", "Owls", 30, "p1", 7, "p2", 8));
		guild.InviteGuild("p5", r => got = r);
		guild.KickGuildMemberRole("p2", r => got = r);
		guild.EditGuildMessage("hi", r => got = r);
		Assert.Equal(0, Pending);

		guild.UpdateGuildHT(GuildInfo("g1", "Owls", 30, "p1", 8, "p2", 9));
		guild.InviteGuild("p5", r => got = r);
		Hashtable body = Answer(Table("ok", 1));
		Assert.Equal("guild.invite_guild", body["messageType"]);
		Assert.Equal("p5", body["invitee_player_id"]);
		Assert.Equal(1.0, System.Convert.ToDouble(got["ok"]));

		guild.RejectAllApply(null);
		body = Answer(Table());
		Assert.Equal("guild.manage_apply", body["messageType"]);
		Assert.Equal(1.0, System.Convert.ToDouble(body["reject_all"]));
		Assert.Equal(0.0, System.Convert.ToDouble(body["is_approve"]));
	}

	[Fact]
	public void AGuildIdInAReplyJoinsThatGuildsRoomOnce()
	{
		Start();
		SydanoClient.Instance().SendBnMessage(CGSGenerator.GetMails(), null);
		Answer(Table(), Table("guild_id", "g4"));
		Assert.Equal("g4", PlayerAccountManager.Instance.accountInfo.guildId);
		Assert.Equal(new[] { "JOIN g4 reason" }, ChatSent());

		GuildManager.Instance.UpdateApplys(Table("g8", "1200.7"));
		Assert.Equal(1200, GuildManager.Instance.GetApplyTime("g8"));
		Assert.Equal(-1, GuildManager.Instance.GetApplyTime("g4"));
	}
}
