using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Leaderboards: choosing a board asks for the player's own rank and ranks 1-100 (computed by the edge
// stand-in from the store's players), then fills the header and one row per rank, the player's own row
// highlighted and not clickable.
public class LeaderboardTests
{
	/// <summary>The boards the town HUD's leaderboard button opens (UILeaderBoardCommon adds the boards' prefab).</summary>
	static LeaderBoardComponent Board()
	{
		SocialScreens.Hud("leaderboard_button");
		return UIManager.Instance._uiNodeRoot.FindChild("UILeaderBoardCommon").GetComponentInChildren<LeaderBoardComponent>();
	}

	// The power board ranks the store's players by their best role's power score (the gear it wears).
	[Fact]
	public void ChoosingThePowerBoardShowsMyRankAndTheRowsWithMineHighlighted()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			SocialScreens.Other(world, "Ace", "mage", 30, 2000);
			SocialScreens.Other(world, "Yan", "assassin", 20, 900);
			SocialScreens.Grow(world, 25, 1500, 0);
			LeaderBoardComponent board = Board();
			Assert.True(board._psPlayer.activeSelf);
			Assert.False(board._pvp.activeSelf);
			SocialScreens.Until(() => board._gridPSPlayer.GetComponentsInChildren<LeaderboardItemPlayer>().Length == 3 && board._myPSPlayerRank.text == "2", "the board");

			Assert.Equal("1500", board._myPSPlayerValue.text);
			LeaderboardItemPlayer[] rows = board._gridPSPlayer.GetComponentsInChildren<LeaderboardItemPlayer>();
			Assert.True(rows[0]._top.activeSelf);
			Assert.Equal("Ace", rows[0]._nickName.text);
			Assert.True(rows[1]._highlight.activeSelf);
			Assert.Null(rows[1].onItemClick);
			Assert.False(rows[0]._highlight.activeSelf);
			Assert.True(rows[2]._third.activeSelf);
			Assert.Equal("Yan", rows[2]._nickName.text);
			Assert.Equal(-2 * 48f, rows[2].transform.localPosition.y);
			// Fewer than five rows: the list does not scroll.
			Assert.False(board._scrollViewPSPlayer.enabled);
		}
	}

	// The guild tab ranks the server's guilds by their members' power and shows the player's guild's rank.
	[Fact]
	public void TheGuildTabListsTheGuildsByPowerWithMyGuildsRank()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			SocialScreens.Guild(world, SocialScreens.Other(world, "Ace", "mage", 30, 3000, 5000), "Aerie");
			SocialScreens.LeadGuild(world, "Owlery");
			LeaderBoardComponent board = Board();
			UIManager.Instance._uiNodeRoot.FindChild("UILeaderBoardCommon").SendMessage("Message_guild_unselect");
			SocialScreens.Until(() => board._gridPSGuild.GetComponentsInChildren<LeaderboardItemGuild>().Length == 2 && board._myPSGuildRank.text == "2", "the guild board");

			Assert.Equal("1000", board._myPSGuildValue.text);
			// the power tab's own rank hides with its tab
			Assert.False(board._myPSPlayerRank.gameObject.activeInHierarchy);
			LeaderboardItemGuild[] rows = board._gridPSGuild.GetComponentsInChildren<LeaderboardItemGuild>();
			Assert.Equal(new[] { "Aerie", "Owlery" }, new[] { rows[0]._guildName.text, rows[1]._guildName.text });
			Assert.True(rows[1]._highlight.activeSelf);
			Assert.Null(EngineHost.LastException);
		}
	}

	// The event board keeps a row per role, owned by "<player id>_<class>": the client takes the player
	// id's two parts and the class from the third, so the stand-in's ids are of that shape.
	[Fact]
	public void TheEventBoardShowsARowPerRoleWithItsClassAndMineHighlighted()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			JsonObject other = SocialScreens.Other(world, "Ace", "mage");
			lock (world.Servers.Data.Lock)
			{
				other["roles"]["mage"]["eventboss"] = JsonNode.Parse("{\"event_list\":{\"E1\":{\"total_vp\":500}}}");
				world.Player["roles"]["warrior"]["eventboss"] = JsonNode.Parse("{\"event_list\":{\"E1\":{\"total_vp\":300}}}");
			}
			PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent = new RoleInfo.BossEvent { eventId = "E1" };
			UIEventLeaderBoard.OpenNode("E1");
			LeaderBoardComponent board = UIManager.Instance._uiNodeRoot.FindChild("UIEventLeaderBoard").GetComponentInChildren<LeaderBoardComponent>();
			SocialScreens.Until(() => board._gridEventPlayer.GetComponentsInChildren<LeaderboardItemEventPlayer>().Length == 2, "the event board");

			LeaderboardItemEventPlayer[] rows = board._gridEventPlayer.GetComponentsInChildren<LeaderboardItemEventPlayer>();
			Assert.Equal(new[] { "comm_frame_role_mage", "comm_frame_role_warrior" }, new[] { rows[0]._avatar.spriteName, rows[1]._avatar.spriteName });
			Assert.Equal("300", rows[1]._vp.text);
			SocialScreens.Until(() => rows[1]._highlight.activeSelf || board._gridEventPlayer.GetComponentsInChildren<LeaderboardItemEventPlayer>()[1]._highlight.activeSelf, "my row");
			Assert.Null(EngineHost.LastException);
		}
	}
}
