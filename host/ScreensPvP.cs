// The arena's screens, as their prefabs hold them: the opponents (UIPvPIntro, from the world map's
// challenge_button), the combat log with its rows (UIPVPCombatLog), the rules (UIPVPCombatRule), the
// arena's leaderboard with its rank rewards (UIPVPLeaderBoard). CommonDataManager, which
// asks for the opponents and opens UIPvPIntro, is kept with the UI root. Each screen has the children its
// code finds by path and the buttons named after its messages (UINodeDelegate.Message).
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		public const string LeaderBoardItemPVPPath = "Assets/UI/UINodes/LeaderBoard/UILeaderBoardItemPVP.prefab";

		/// <summary>The arena's screens under the nodes; the arena's data manager beside them.</summary>
		public static void BuildPvPScreens(Transform nodes)
		{
			Node<CommonDataManager>("CommonDataManager", nodes.parent);
			RegisterPvPAssets();
			BuildPvPIntro(nodes);
			BuildPvPCombatLog(nodes);
			BuildPvPRule(nodes);
			BuildPvPLeaderBoard(nodes);
		}

		/// <summary>A row of the arena's board (LeaderBoardComponent.InitList_PVP adds one per rank).</summary>
		static void RegisterPvPAssets()
		{
			GameObject row = EngineHost.CreatePrefab("UILeaderBoardItemPVP");
			LeaderboardItemPVP item = row.AddComponent<LeaderboardItemPVP>();
			row.AddComponent<BoxCollider>().size = new Vector3(400, 45, 0);
			Fill(item, 1);
			Resources.RegisterPrefab(LeaderBoardItemPVPPath, row);
		}

		/// <summary>The opponents screen: the season's title and countdown, both players' panels, three
		/// opponent slots (a click selects one), refresh, fight, and the buttons to the log, the board,
		/// the achievements, the rules and back.</summary>
		public static UIPvPIntro BuildPvPIntro(Transform nodes)
		{
			GameObject go = Node("UIPvPIntro", nodes);
			Transform t = go.transform;
			foreach (string label in new[] { "Frame/VS/Season", "Frame/VS/Season/Duration", "Frame/Bottom/Achievement/CountLabel",
				"Frame/Players/Refresh/Time", "Frame/Players/Refresh/Label" })
				Under<UILabel>(t, label);
			Under<UIWidget>(t, "Frame/Players/NoPlayers");
			foreach (string side in new[] { "Frame/LeftPlayer", "Frame/RightPlayer" })
			{
				Under<UISprite>(t, side + "/Head");
				foreach (string label in new[] { "Name", "Props/Ps", "Props/Score", "Props/Score/Text", "Props/Rank/Text" })
					Under<UILabel>(t, side + "/" + label);
			}
			string[] buttons = { "Frame/Players/Refresh", "Frame/Bottom/Fight", "Frame/Bottom/CombatLog", "Frame/Bottom/LeaderBoard",
				"Frame/Bottom/Achievement", "Frame/Bottom/Rules", "Frame/Close" };
			foreach (string button in buttons)
				Under<UIButton>(t, button);
			UIPvPIntro intro = go.AddComponent<UIPvPIntro>();
			foreach (string button in buttons)
				Clickable(t, button, intro);
			for (int i = 0; i < 3; i++)
			{
				GameObject slot = Under<UISprite>(t, "Frame/Players/Container/slot" + i).gameObject;
				Under<UILabel>(slot.transform, "Ps");
				Under(slot.transform, "Select");
				slot.AddComponent<BoxCollider>();
				slot.AddComponent<UIButton>().onClick.Add(new EventDelegate(intro, "Message_OnClickMatch") { parameters = new[] { new EventDelegate.Parameter(slot, null) } });
			}
			return intro;
		}

		/// <summary>The combat log: a vertical scroll view clipped to three rows, the wrap content with
		/// its rows (a lost defence's row shows the revenge button), the close button.</summary>
		public static UIPVPCombatLog BuildPvPCombatLog(Transform nodes)
		{
			UIPVPCombatLog log = FilledScreen<UIPVPCombatLog>("UIPVPCombatLog", nodes);
			UIPanel panel = log.scrollView.gameObject.AddComponent<UIPanel>();
			panel.clipping = UIPanel.Clipping.SoftClip;
			panel.baseClipRegion = new Vector4(0, -100, 600, 300);
			log.scrollView.movement = UIScrollView.Movement.Vertical;
			log.wrapContent.transform.parent = log.scrollView.transform;
			for (int i = 0; i < 3; i++)
			{
				UIPVPCombatLogItem row = Screen<UIPVPCombatLogItem>("row" + i, log.wrapContent.transform);
				Button("revenge_button", row.revengeContainer.transform, row, "RevengeButtonClicked");
				// the countdown shows with the button and hides with it
				row.revengeCDTimeLabel.transform.parent = row.revengeContainer.transform;
			}
			Clickable(log.transform, "CloseButton", log);
			return log;
		}

		/// <summary>The rules (opened by that name from UIPvPIntro): a paragraph template (a title, a table
		/// of content lines) that its paragraphs are cloned from, the close button.</summary>
		public static UIPVPRule BuildPvPRule(Transform nodes)
		{
			UIPVPRule rule = FilledScreen<UIPVPRule>("UIPVPCombatRule", nodes);
			rule.paragraphs = new[]
			{
				new RuleParagraph { titleIds = "IDS_PVP_RULE_TITLE_1", contentsIds = new[] { "IDS_PVP_RULE_1_1", "IDS_PVP_RULE_1_2" } },
				new RuleParagraph { titleIds = "IDS_PVP_RULE_TITLE_2", contentsIds = new[] { "IDS_PVP_RULE_2_1" } },
			};
			Transform template = rule.paragraphTemplate.transform;
			Under<UILabel>(template, "TitleLabel");
			Under<UITable>(template, "Table");
			Under<UILabel>(template, "Table/Content/ContentLabel");
			rule.scrollView.gameObject.AddComponent<UIPanel>();
			Clickable(rule.transform, "CloseButton", rule);
			return rule;
		}

		/// <summary>The arena's board: the anchor the boards' prefab is added to, the rank rewards of the
		/// season (their templates), the player's rank and time left, and its buttons.</summary>
		public static UIPVPLeaderBoard BuildPvPLeaderBoard(Transform nodes)
		{
			UIPVPLeaderBoard board = FilledScreen<UIPVPLeaderBoard>("UIPVPLeaderBoard", nodes);
			UICommonRewards rewards = board.rewards;
			rewards.scrollView.gameObject.AddComponent<UIPanel>();
			// a row of three reward slots (UICommonRewards.UpdateItems: background, icon with its extra sprite, count)
			for (int i = 0; i < 3; i++)
			{
				Transform slot = Under<UISprite>(rewards.itemsGridTemplate.transform, "slot" + i).transform;
				Under<UISprite>(slot, "Texture/ExtraSprite");
				Under<UITexture>(slot, "Texture");
				Under<UILabel>(slot, "Count");
			}
			foreach (Component template in new Component[] { rewards.titleLabelTemplate, rewards.itemsGridTemplate, rewards.lineTemplate })
				template.gameObject.SetActive(false);
			foreach (string button in new[] { "Close", "my_rank_button", "hall_of_fame_button" })
				Clickable(board.transform, button, board);
			return board;
		}
	}
}
