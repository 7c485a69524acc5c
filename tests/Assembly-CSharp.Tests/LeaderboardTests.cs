using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// Leaderboards: choosing a board asks for the player's own rank and ranks 1-100, then fills the
// header and one row per rank, the player's own row highlighted and not clickable.
public class LeaderboardTests
{
	static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static GameObject PlayerRowPrefab()
	{
		GameObject row = EngineHost.CreatePrefab("UILeaderBoardItemPlayer");
		LeaderboardItemPlayer item = row.AddComponent<LeaderboardItemPlayer>();
		row.AddComponent<BoxCollider>().size = new Vector3(400, 45, 0);
		item._top = Child<UISprite>(row.transform, "Top").gameObject;
		item._second = Child<UISprite>(row.transform, "Second").gameObject;
		item._third = Child<UISprite>(row.transform, "Third").gameObject;
		item._highlight = Child<UISprite>(row.transform, "Highlight").gameObject;
		item._rankLabel = Child<UILabel>(row.transform, "Rank");
		item._nickName = Child<UILabel>(row.transform, "Nick");
		item._vip = Child<UILabel>(row.transform, "Vip");
		item._guildName = Child<UILabel>(row.transform, "Guild");
		item._ps = Child<UILabel>(row.transform, "PS");
		return row;
	}

	static LeaderBoardComponent Board()
	{
		EngineHost.Reset();
		SocialEdge.Reset();
		Managers(EW_CONST.ROLETYPE.WARRIOR, "me");
		Resources.RegisterPrefab("Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemPlayer.prefab", PlayerRowPrefab());
		EngineHost.BeginBuild();
		LeaderBoardComponent board = new GameObject("LeaderBoard").AddComponent<LeaderBoardComponent>();
		Transform t = board.transform;
		foreach (string kind in new[] { "PSPlayer", "PSGuild", "EventPlayer", "EventGuild", "PVP", "Fame" })
		{
			GameObject node = new GameObject(kind);
			node.transform.parent = t;
			UIScrollView view = Child<UIScrollView>(node.transform, "ScrollView");
			view.gameObject.AddComponent<UIPanel>();
			UIGrid grid = Child<UIGrid>(view.transform, "Grid");
			typeof(LeaderBoardComponent).GetField("_scrollView" + kind).SetValue(board, view);
			typeof(LeaderBoardComponent).GetField("_grid" + kind).SetValue(board, grid);
		}
		board._psPlayer = t.Find("PSPlayer").gameObject;
		board._psGuild = t.Find("PSGuild").gameObject;
		board._eventPlayer = t.Find("EventPlayer").gameObject;
		board._eventGuild = t.Find("EventGuild").gameObject;
		board._pvp = t.Find("PVP").gameObject;
		board._fame = t.Find("Fame").gameObject;
		board._myPSPlayerRank = Child<UILabel>(t, "MyRank");
		board._myPSPlayerValue = Child<UILabel>(t, "MyValue");
		board._player_ClassLabel = Child<UILabel>(t, "ClassLabel");
		EngineHost.EndBuild();
		return board;
	}

	static Hashtable Row(int rank, int value, string owner, string nick)
	{
		return Table("rank", rank, "value", value, "owner_id", owner,
			"extra_data", Table("vip", 2, "nickname", nick, "guild_name", ""));
	}

	[Fact]
	public void ChoosingThePowerBoardShowsMyRankAndTheRowsWithMineHighlighted()
	{
		LeaderBoardComponent board = Board();
		board.CurType = LeaderBoardComponent.LeaderboardTypes.PS_Player;
		Assert.True(board._psPlayer.activeSelf);
		Assert.False(board._pvp.activeSelf);

		BnMessage mine = Take();
		BnMessage list = Take();
		Assert.Equal("leaderboard.get_player_leaderboard", Body(mine)["messageType"]);
		Assert.Equal(new ArrayList { "me" }, Body(mine)["owner_id_list"]);
		Assert.Equal("player_ps_lb", Body(list)["leaderboard_name"]);
		Assert.Equal("100", Body(list)["rank_end"]);

		Reply(mine, new ArrayList { Table("rank", 2, "value", 1500) });
		Reply(list, new ArrayList { Row(1, 2000, "x", "Ace"), Row(2, 1500, "me", "knight"), Row(7, 900, "y", "Yan") });

		Assert.Equal("2", board._myPSPlayerRank.text);
		Assert.Equal("1500", board._myPSPlayerValue.text);
		LeaderboardItemPlayer[] rows = board._gridPSPlayer.GetComponentsInChildren<LeaderboardItemPlayer>();
		Assert.Equal(3, rows.Length);
		Assert.True(rows[0]._top.activeSelf);
		Assert.True(rows[1]._highlight.activeSelf);
		Assert.Null(rows[1].onItemClick);
		Assert.False(rows[0]._highlight.activeSelf);
		Assert.Equal("7", rows[2]._rankLabel.text);
		Assert.Equal("VIP 2", rows[2]._vip.text);
		Assert.Equal(-6 * 48f, rows[2].transform.localPosition.y);
		// Fewer than five rows: the list does not scroll.
		Assert.False(board._scrollViewPSPlayer.enabled);
	}
}
