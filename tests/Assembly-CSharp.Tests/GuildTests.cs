/*
 * Tests GuildManager against a world of loopback servers, where another player leads a guild and
 * the player joins it, is promoted in it, or applies to it. Said rereads the chat server's
 * received lines until one the player sent to a room carries an extra object of the asked type.
 * Requests answer through callbacks, so each test waits on a captured reply before reading it.
 */
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using Xunit;

// Guild: GuildManager keeps the player's guild, role and members from the server's guild info, gates
// the officer requests on the role, and joins the guild's chat room.
public class GuildTests
{
	/// <summary>The chat message of a kind that the player sent to a room of the chat server, once it came.</summary>
	static T Said<T>(ServerWorld world, string room) where T : class
	{
		// Only lines with this exact sender, kind and room count; what follows the prefix is the
		// packed JSON message.
		string prefix = SocialScreens.Me + ": NORMAL " + room + " ";
		// The query rereads the whole received list on each call, so it serves both the wait and
		// the return; messages whose extra object is of another type become null and are skipped.
		System.Func<T> said = () => world.Servers.Chat.Received.Where(l => l.StartsWith(prefix))
			.Select(l => UIChatMessage.UnpackJsonMessage(l.Substring(prefix.Length)).extraObject as T).FirstOrDefault(m => m != null);
		SocialScreens.Until(() => said() != null, "a line to " + room);
		return said();
	}

	[Fact]
	public void AnAcceptedInvitationLoadsTheGuildJoinsItsRoomAndTellsTheMembers()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			JsonObject lead = SocialScreens.Other(world, "Lead", "paladin", 20, 1000, 5000);
			string guild = SocialScreens.Guild(world, lead, "Owlery");
			SocialScreens.JoinGuild(world, lead);

			AccountInfo account = PlayerAccountManager.Instance.accountInfo;
			Assert.Equal(guild, account.guildId);
			Assert.Equal("Owlery", account.guildName);
			Assert.Equal((int)GuildManager.GuildAccess.ROLE_GUILD_MEMBER, GuildManager.Instance.role);
			// The lead must appear in the member list the guild info gave.
			Assert.True(GuildManager.Instance.isGuildMember((string)lead["player_id"]));
			// In the guild's room, the newcomer is announced, then (UIChatManager, once in the room) online.
			UIChatGuildNewMember extra = Said<UIChatGuildNewMember>(world, guild);
			Assert.Equal("Owlery", extra.guildName);
			Assert.Equal(account.nickName, extra.guildMemberName);
			Said<UIChatGuildMemberOnline>(world, guild);
			Assert.True(UIChatManager.Instance.IsInRoom(guild));
			Assert.Contains(SocialScreens.Me, world.Servers.Chat.Members(guild));
		}
	}

	[Fact]
	public void OfficerRequestsGoOutOnlyForOwnersAndManagersOfAGuild()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			GuildManager guild = GuildManager.Instance;
			JsonObject lead = SocialScreens.Other(world, "Lead", "paladin", 20, 1000, 5000), nine = SocialScreens.Other(world, "Nine");
			string nineId = (string)nine["player_id"];
			// Without a guild, nothing is asked.
			guild.GetGuildInfo(null);
			guild.LeaveGuild(null);
			SocialScreens.Guild(world, lead, "Owlery");
			SocialScreens.JoinGuild(world, lead);
			// As a plain member after joining, the officer requests below are held back too.
			guild.InviteGuild(nineId, null);
			guild.KickGuildMemberRole((string)lead["player_id"], null);
			guild.EditGuildMessage("hi", null);
			// The condition never holds, so frames run for the whole limit and any request that
			// went out has reached the server before the count.
			ServerWorld.StepUntil(() => false, 300);
			Assert.Equal(0, new[] { "guild.leave_guild", "guild.invite_guild", "guild.kick_player", "guild.edit_intro" }.Sum(t => SocialScreens.Sent(world, t)));

			// Made an officer (as the guild's page learns on its reload), the player may invite.
			SocialScreens.Act(world, lead, "guild.change_role", new JsonObject { ["member_id"] = SocialScreens.Me, ["action"] = "promote" });
			Hashtable got = null;
			guild.GetGuildInfo(reply => got = reply);
			SocialScreens.Until(() => got != null, "guild.get_guild");
			// A promotion only reaches the client when the guild info is read again; UpdateGuildHT
			// takes the reply's guild.guild_info table and sets the role from it.
			guild.UpdateGuildHT((got["guild"] as Hashtable)["guild_info"] as Hashtable);
			Assert.Equal((int)GuildManager.GuildAccess.ROLE_GUILD_MANAGER, guild.role);
			got = null;
			guild.InviteGuild(nineId, reply => got = reply);
			SocialScreens.Until(() => got != null, "guild.invite_guild");
			Assert.NotNull(SocialScreens.MailOf(world, nine, "guild_invite"));
		}
	}

	[Fact]
	public void AnApprovedApplicationTellsTheApplicantItsGuildWithTheNextReply()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			JsonObject lead = SocialScreens.Other(world, "Lead", "paladin", 20, 1000, 5000);
			string guild = SocialScreens.Guild(world, lead, "Owlery");
			Hashtable applied = null;
			GuildManager.Instance.ApplyGuild(guild, reply => applied = reply);
			SocialScreens.Until(() => applied != null, "guild.apply_guild");
			// The reply's apply_info records the application, which is why GetApplyTime returns a
			// positive time for this guild.
			GuildManager.Instance.UpdateApplys((applied["guild"] as Hashtable)["apply_info"] as Hashtable);
			Assert.True(GuildManager.Instance.GetApplyTime(guild) > 0);

			SocialScreens.Act(world, lead, "guild.manage_apply", new JsonObject { ["apply_player_id"] = SocialScreens.Me, ["is_approve"] = 1, ["reject_all"] = 0 });
			// Any request will do here: the guild id comes back with the reply to whichever
			// request follows the approval.
			FriendManager.Instance.SendGetFriendListCGS(null);
			SocialScreens.Until(() => PlayerAccountManager.Instance.accountInfo.guildId == guild, "the guild id of a reply");
			SocialScreens.Until(() => world.Servers.Chat.Members(guild).Contains(SocialScreens.Me), "the guild's room");
		}
	}
}
