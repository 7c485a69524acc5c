// The town's own screens, as their prefabs hold them: the achievements (UIAchievement, the town HUD's
// achievement_button: the arena's and the boss event's tabs, a row template with its claim button),
// the received item (UIRecieveItems, which ReceiveItemsManager opens on top for each reward: it fades
// out and hands on to the next), the login rewards (UILoginRewards, opened by the HUD on entering the
// town and by its rewards_button, with the prefab of its day cells) and an item's tip (UIGeneralTips,
// opened by GeneralTipsManager when an item's icon is pressed, with the row of its attribute list).
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		public const string LoginRewardItemPath = "Assets/UI/UINodes/LoginReward/UILoginRewardItem.prefab";

		/// <summary>The town's screens under the nodes, their prefabs registered.</summary>
		public static void BuildTownScreens(Transform nodes)
		{
			BuildAchievement(nodes);
			BuildRecieveItems(nodes);
			BuildLoginRewards(nodes);
			BuildGeneralTips(nodes);
		}

		/// <summary>The achievements: the list (scroll view, table with the row template and its claim
		/// button), the two tabs with their "Select" and "UnSelect" looks and count badges, the close button.</summary>
		public static UIAchievement BuildAchievement(Transform nodes)
		{
			UIAchievement a = Screen<UIAchievement>("UIAchievement", nodes);
			a.table.transform.parent = a.scrollView.transform;
			UIAchievementItem row = a.itemTemplate;
			row.transform.parent = a.table.transform;
			row.progressBar.foregroundWidget = Under<UISprite>(row.progressBar.transform, "foreground");
			row.claimButton.gameObject.AddComponent<BoxCollider>();
			row.claimButton.onClick.Add(new EventDelegate(row, "ClaimButtonClicked"));
			AchievementTab(a.pvpTabButton, a, "PvPTabButtonClicked");
			AchievementTab(a.eventBossTabButton, a, "EventBossTabButtonClicked");
			a.pvpAchieventCountLabels = new[] { Under<UILabel>(a.pvpTabButton.transform, "count") };
			a.eventBossAchieventCountLabels = new[] { Under<UILabel>(a.eventBossTabButton.transform, "count") };
			Clickable(a.transform, "Close", a);
			return a;
		}

		/// <summary>A tab of a screen: its two looks, a click calls the screen's method.</summary>
		static void AchievementTab(UIButton tab, MonoBehaviour screen, string method)
		{
			Under(tab.transform, "Select");
			Under(tab.transform, "UnSelect");
			tab.gameObject.AddComponent<BoxCollider>();
			tab.onClick.Add(new EventDelegate(screen, method));
		}

		/// <summary>The received item: its frame, which scales in, shows the icon (with its background and
		/// groove), the name and count, and fades out after a while; then the next item follows (OnDisappear).</summary>
		public static UIRecieveItems BuildRecieveItems(Transform nodes)
		{
			GameObject go = Node(ReceiveItemsManager.NodeName, nodes);
			TweenAlpha fade = Under<TweenAlpha>(go.transform, "Frame");
			fade.from = 1f;
			fade.to = 0f;
			fade.delay = 2f;
			fade.duration = 0.5f;
			Transform frame = fade.transform;
			frame.gameObject.AddComponent<TweenScale>().duration = 0.2f;
			Under<UISprite>(Under<UITexture>(frame, "icon").transform, "bg");
			Under<UISprite>(frame, "icon/extra_sprite");
			Under<UILabel>(frame, "namecount");
			UIRecieveItems screen = go.AddComponent<UIRecieveItems>();
			fade.onFinished.Add(new EventDelegate(screen, "OnDisappear"));
			return screen;
		}

		/// <summary>The login rewards: the scroll view with the grid of the month's day cells (the cell
		/// prefab's, named by their day; the screen makes more from it where the grid has fewer), the
		/// description, the claim and close buttons.</summary>
		public static UILoginRewards BuildLoginRewards(Transform nodes)
		{
			UILoginRewardItem cell = Prefab<UILoginRewardItem>(LoginRewardItemPath, c => c.gameObject.AddComponent<UISprite>());
			UILoginRewards screen = Screen<UILoginRewards>("UILoginRewards", nodes, s => s._uiScrollView.gameObject.AddComponent<UIPanel>());
			screen._uiRewardGrids.transform.parent = screen._uiScrollView.transform;
			for (int day = 1; day <= 31; day++)
				NGUITools.AddChild(screen._uiRewardGrids.gameObject, cell.gameObject).name = "day" + day;
			ScreenButton(screen._uiClaimButton.gameObject, "Claim_Button", screen);
			Clickable(screen.transform, "Close_Button", screen);
			return screen;
		}

		/// <summary>An item's tip: its panel, the frame with its title, the gear's level, power score and
		/// attribute list (a row template: attribute, value, separator), another item's description.</summary>
		public static UIGeneralTips BuildGeneralTips(Transform nodes)
		{
			GameObject go = Node("UIGeneralTips", nodes);
			go.AddComponent<UIPanel>();
			Transform frame = Under<UIWidget>(go.transform, "Frame").transform;
			Under<UILabel>(frame, "TitleLabel");
			Under<UIWidget>(frame, "bottom");
			Under<UILabel>(frame, "bottom/lvVal");
			Under<UISprite>(frame, "bottom/GS");
			Under<UILabel>(frame, "bottom/GS/gsVal");
			Under<UILabel>(frame, "OtherDesc");
			Under<UIWidget>(frame, "ContentBG");
			Under<UIWidget>(frame, "bg");
			GameObject list = Under(frame, "ContentBG/DescList");
			Under<UITable>(list.transform, "Table");
			UIListContainer container = list.AddComponent<UIListContainer>();
			container._controlType = UIListContainer.ListControlType.UITable;
			GameObject row = EngineHost.CreatePrefab("UIGeneralTipsAttrItem");
			Under<UILabel>(row.transform, "AttributeLabel/AttributeVal");
			row.transform.Find("AttributeLabel").gameObject.AddComponent<UILabel>();
			Under<UISprite>(row.transform, "Sprite");
			row.AddComponent<UIGeneralTipsAttrItem>();
			container.template = row;
			return go.AddComponent<UIGeneralTips>();
		}
	}
}
