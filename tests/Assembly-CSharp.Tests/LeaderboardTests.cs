using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Leaderboards: choosing a board asks for the player's own rank and ranks 1-100 (computed by the edge
// stand-in from the store's players), then fills the header and one row per rank, the player's own row
// highlighted and not clickable.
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

	/// <summary>The boards' prefab as the leaderboard screens add it (the row prefab registered where it is loaded from).</summary>
	static LeaderBoardComponent Board()
	{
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
			board.CurType = LeaderBoardComponent.LeaderboardTypes.PS_Player;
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
}
