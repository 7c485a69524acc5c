using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The social screens as their prefabs hold them (only the children that the scripts look up), under
// the town's UI root, with the managers of SocialEdge and message boxes that show.
internal static class SocialScreens
{
	/// <summary>A fresh engine and edge/chat client; the managers; a UI root with the screens (made by the given builders), the town HUD and the currency bar.</summary>
	public static UIManager World(params System.Func<GameObject>[] screens)
	{
		EngineHost.Reset();
		SocialEdge.Reset();
		typeof(SingletonPtr<UIEventManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(SingletonPtr<ReceiveItemsManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// The word checker's lists (an asset bundle of the game's) as small ones of the tests.
		WorldKit.Table("Assets/Data/WordChecker/BadWords.txt", "damn");
		WorldKit.Table("Assets/Data/WordChecker/BadCharactors.txt", "");
		GameObject managers = SocialEdge.Managers();
		managers.AddComponent<IAPManager>();
		managers.AddComponent<SoundManager>();
		managers.AddComponent<GeneralTipsManager>();
		EngineHost.BeginBuild();
		UIMessageBoxManager boxes = managers.GetComponent<UIMessageBoxManager>();
		MessageBoxCamera camera = new GameObject("MessageBoxCamera").AddComponent<MessageBoxCamera>();
		camera._uiCamera = camera.gameObject.AddComponent<Camera>();
		boxes._MB_OK = Box("MB_OK");
		boxes._MB_OKCANCEL = Box("MB_OKCANCEL");
		boxes._MB_Text = Box("MB_Text");
		UIManager ui = EconomyKit.TownUI(System.Array.ConvertAll(screens, make => make()));
		WorldKit.CurrencyBar().transform.parent = ui.transform;
		EngineHost.EndBuild();
		SydanoCore.Instance().OpenBlock = () => { };
		SydanoCore.Instance().CloseBlock = () => { };
		EngineHost.Step(0.02f);
		return ui;
	}

	static GameObject Box(string name)
	{
		GameObject prefab = EngineHost.CreatePrefab(name);
		prefab.AddComponent<UIPanel>();
		UIMessageBox box = prefab.AddComponent<UIMessageBox>();
		box._caption = EconomyKit.Label<UILabel>(prefab.transform, "Panel/Caption");
		box._text = EconomyKit.Label<UILabel>(prefab.transform, "Panel/Text");
		return prefab;
	}

	/// <summary>The texts of the message boxes on screen.</summary>
	public static List<string> Boxes()
	{
		List<string> texts = new List<string>();
		foreach (UIMessageBox box in MessageBoxCamera.Instance.GetComponentsInChildren<UIMessageBox>())
			texts.Add(box._text.text);
		return texts;
	}

	public static T Add<T>(Transform parent, string path) where T : Component
	{
		return EconomyKit.Label<T>(parent, path);
	}

	public static GameObject Child(Transform parent, string path)
	{
		return EconomyKit.Child(parent, path);
	}

	/// <summary>A button of a screen pressed: the screen gets Message_&lt;button name&gt;.</summary>
	public static void Press(UINodeDelegate screen, string button)
	{
		screen.Message(new GameObject(button));
	}

	// ---- UIChat ----

	/// <summary>The chat screen: two room lists (each a scroll view with a table and its item template), tabs, tip, input, player pop-up.</summary>
	public static GameObject Chat()
	{
		GameObject go = new GameObject("UIChat");
		Transform frame = Child(go.transform, "Container/Frame").transform;
		foreach (string list in new[] { "TownListPanel", "GuildListPanel" })
		{
			GameObject panel = Child(frame, "List/" + list);
			panel.AddComponent<UIPanel>();
			panel.AddComponent<UIScrollView>();
			panel.AddComponent<UIChatList>();
			Add<UITable>(panel.transform, "Table");
			Transform item = Child(panel.transform, "Table/Item").transform;
			foreach (string label in new[] { "Normal/Name", "Normal/Level", "Normal/VIP", "Normal/Content", "Normal/Time", "System/Title", "System/Content" })
				Add<UILabel>(item, label);
		}
		Child(frame, "List/GuildTip");
		Add<UIToggle>(frame, "Tabs/Guild");
		Add<UIToggle>(frame, "Tabs/Town");
		Add<UIWidget>(frame, "TipPanel/Tip");
		Add<UILabel>(frame, "TipPanel/Tip/cnt");
		Add<UIInput>(frame, "Input/InputBox");
		Add<UILabel>(frame, "TipPanel/Pop/Frame/Title/name");
		Add<UIButton>(frame, "TipPanel/Pop/Frame/Buttons/Invite");
		Add<UILabel>(frame, "TipPanel/Pop/Frame/Buttons/Invite/Label");
		go.AddComponent<UIChat>();
		return go;
	}

	/// <summary>The lines a chat list shows (its active items' content labels, top to bottom).</summary>
	public static List<string> ChatLines(UIChat chat, string list)
	{
		List<string> lines = new List<string>();
		Transform table = chat.transform.FindChild("Container/Frame/List/" + list + "/Table");
		foreach (Transform item in table)
			if (item.gameObject.activeSelf && item.name != "Item")
				lines.Add(item.FindChild("Normal/Name").GetComponent<UILabel>().text + ": " + item.FindChild("Normal/Content").GetComponent<UILabel>().text);
		return lines;
	}

	// ---- UIMailBox, UIMailDetail ----

	/// <summary>The mail box: the filter buttons, and a scroll view whose list container clones the row prefab into its grid.</summary>
	public static GameObject MailBox()
	{
		GameObject go = new GameObject("UIMailBox");
		Add<UISprite>(go.transform, "BG").width = 1100;
		Child(go.transform, "BG/Circle");
		GameObject view = Child(go.transform, "MailsScrollView");
		view.AddComponent<UIPanel>();
		view.AddComponent<UIScrollView>();
		Child(view.transform, "TouchBg");
		Add<UIGrid>(view.transform, "Grid");
		UIListContainer list = view.AddComponent<UIListContainer>();
		list._controlType = UIListContainer.ListControlType.UIGrid;
		list.template = MailRow();
		foreach (string button in new[] { "AllButton", "SystemButton", "InvitationButton" })
			Add<UILabel>(Add<UIButton>(go.transform, "Buttons/" + button).transform, "Label");
		go.AddComponent<UIMailBox>();
		return go;
	}

	static GameObject MailRow()
	{
		GameObject row = EngineHost.CreatePrefab("MailItem");
		row.AddComponent<UISprite>();
		row.AddComponent<TweenAlpha>();
		row.AddComponent<TweenPosition>();
		Add<UISprite>(row.transform, "IconBGSprite/NewSprite");
		Add<UISprite>(row.transform, "IconBGSprite/IconSprite");
		foreach (string label in new[] { "TitleLabel", "FromLabel", "CountDownLabel", "SentDateLabel" })
			Add<UILabel>(row.transform, label);
		foreach (string button in new[] { "OKButton", "ClaimButton", "AcceptButton", "RejectButton" })
			Add<UIButton>(row.transform, "Buttons/" + button);
		for (int i = 0; i < 3; i++)
			GiftSlot(row.transform, "Gifts/Gift" + i);
		row.AddComponent<UIMailListItem>();
		return row;
	}

	/// <summary>A gift slot: its background sprite, the count, the icon with its groove sprite.</summary>
	static void GiftSlot(Transform parent, string path)
	{
		Transform slot = Add<UISprite>(parent, path).transform;
		Add<UILabel>(slot, "Count");
		Add<UISprite>(Add<UITexture>(slot, "Icon").transform, "Groove");
	}

	/// <summary>The mail shown open: its labels, the buttons of each kind of mail, the gift slots.</summary>
	public static GameObject MailDetail()
	{
		GameObject go = new GameObject("UIMailDetail");
		Transform frame = Child(go.transform, "Frame").transform;
		Add<UIPanel>(frame, "ContentPanel").gameObject.AddComponent<UIScrollView>();
		Add<UISprite>(frame, "ContentBG");
		foreach (string button in new[] { "CloseButton", "OKButton", "ClaimButton", "DeleteButton", "RejectButton", "AcceptButton" })
			Add<UIButton>(frame, button);
		foreach (string label in new[] { "TitleLabel", "SenderLabel", "SentDateLabel", "ContentPanel/ContentLabel", "DecorationPanel/ExpireLabel" })
			Add<UILabel>(frame, label);
		for (int i = 0; i < 4; i++)
			GiftSlot(frame, "Gifts/Gift" + i);
		go.AddComponent<UIMailDetail>();
		return go;
	}

	/// <summary>The rows the mail box shows, top to bottom.</summary>
	public static List<UIMailListItem> MailRows(UIManager ui)
	{
		List<UIMailListItem> rows = new List<UIMailListItem>();
		foreach (Transform row in ui._uiNodeRoot.FindChild("UIMailBox/MailsScrollView/Grid"))
			if (row.gameObject.activeSelf)
				rows.Add(row.GetComponent<UIMailListItem>());
		return rows;
	}

	// ---- UIFriends ----

	/// <summary>The friends screen: tabs, counts, the two tables (the row template in the first), the search field, the hints.</summary>
	public static GameObject Friends()
	{
		GameObject go = new GameObject("UIFriends");
		Transform c = Child(go.transform, "Container").transform;
		foreach (string tab in new[] { "Tabs/MyFriends", "Tabs/AddFriends" })
		{
			Transform button = Add<UIButton>(c, tab).transform;
			Child(button, "Select");
			Child(button, "UnSelect");
		}
		Add<UILabel>(c, "VIPBG/VIPLabel");
		Add<UILabel>(c, "FriendsCountLabel").gameObject.AddComponent<TweenAlpha>();
		Add<UIWidget>(c, "Contents/MyFriendsContainer");
		Add<UILabel>(c, "Contents/MyFriendsContainer/BGBoard/HintLabel");
		Transform table = Add<UITable>(c, "Contents/MyFriendsContainer/MyFriendsPanel/Table").transform;
		FriendRow(table);
		Add<UIWidget>(c, "Contents/AddFriendsContainer");
		Add<UIPanel>(c, "Contents/AddFriendsContainer/AddFriendsPanel").gameObject.AddComponent<UIScrollView>();
		Add<UILabel>(c, "Contents/AddFriendsContainer/BGBoard/HintLabel");
		Add<UITable>(c, "Contents/AddFriendsContainer/AddFriendsPanel/Table");
		Add<UIInput>(c, "Contents/AddFriendsContainer/SearchField/SearchInput").label = Add<UILabel>(c, "Contents/AddFriendsContainer/SearchField/SearchInput/Label");
		Add<UILabel>(c, "Contents/AddFriendsContainer/IndicateLabelBG/IndicateLabel");
		Add<UILabel>(c, "FloatingHintPanel/FloatingHintLabel");
		go.AddComponent<UIFriends>();
		return go;
	}

	/// <summary>A friend row with its serialized widgets set, as the prefab holds them.</summary>
	static void FriendRow(Transform table)
	{
		GameObject row = Child(table, "FriendItem");
		UIFriendItem item = row.AddComponent<UIFriendItem>();
		foreach (string[] field in new[] {
			new[] { "roleIconSprite", "RoleIcon", "UISprite" }, new[] { "levelLabel", "Level", "UILabel" },
			new[] { "vipLabel", "VIP/Label", "UILabel" }, new[] { "gsLabel", "GS", "UILabel" },
			new[] { "nameLabelsContainer", "Names", "UIWidget" }, new[] { "playerNameLabel", "Names/Player", "UILabel" },
			new[] { "guildNameLabel", "Names/Guild", "UILabel" }, new[] { "lastLoginLabel", "LastLogin", "UILabel" },
			new[] { "addButton", "AddButton", "UIButton" }, new[] { "giveEnergyButton", "GiveButton", "UIButton" },
			new[] { "receiveEnergyButton", "ReceiveButton", "UIButton" } })
		{
			GameObject part = Child(row.transform, field[1]);
			Component widget = part.GetComponent(field[2]) ?? part.AddComponent(field[2]);
			typeof(UIFriendItem).GetField(field[0], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, widget);
		}
	}

	/// <summary>The rows of a friends table that show (name label texts, top to bottom).</summary>
	public static List<GameObject> FriendRows(UIFriends friends, string container)
	{
		List<GameObject> rows = new List<GameObject>();
		foreach (Transform row in friends.transform.FindChild("Container/Contents/" + container).GetComponentInChildren<UITable>().transform)
			if (row.gameObject.activeSelf && row.name != "FriendItem")
				rows.Add(row.gameObject);
		return rows;
	}

	public static string FriendName(GameObject row)
	{
		return row.transform.FindChild("Names/Player").GetComponent<UILabel>().text;
	}
}
