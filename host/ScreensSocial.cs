// The social screens, as their prefabs hold them (the children that the scripts look up, the serialized
// fields a prefab sets, the row templates they clone): the mail box and an open mail, the friends
// screen and a player's details, the guild screens, the chat and the leaderboards. Their buttons send
// the screen Message_<name> (a row's buttons call the screen's handler with the row), so they are
// played by taps; the town HUD's chat line opens the chat.
using System.Reflection;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>The social screens under the node root, and the prefabs they load by path.</summary>
		public static void BuildSocialScreens(Transform nodes)
		{
			BuildMailBox(nodes);
			BuildMailDetail(nodes);
			BuildFriends(nodes);
			BuildGuild(nodes);
			BuildGuildInfo(nodes);
			BuildChat(nodes);
			BuildLeaderBoardCommon(nodes);
			BuildEventLeaderBoard(nodes);
			RegisterPlayerDetailPrefab();
			RegisterLeaderBoardPrefabs();
			// The HUD's chat line: a tap opens the chat (its background's On Click).
			Transform chatLine = nodes.Find("TownHUD/Chat");
			if (chatLine != null)
			{
				chatLine.gameObject.AddComponent<BoxCollider>();
				chatLine.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(chatLine.parent.GetComponent<UITownHUD>(), "OnChatBgTap"));
			}
		}

		/// <summary>Every button of a screen without a click of its own sends the screen its name (with a collider to take taps).</summary>
		static void SocialTaps(UINodeDelegate screen)
		{
			foreach (UIButton button in screen.GetComponentsInChildren<UIButton>(true))
			{
				if (button.GetComponent<Collider>() == null)
					button.gameObject.AddComponent<BoxCollider>();
				if (button.onClick.Count == 0)
					button.onClick.Add(new EventDelegate(screen, "Message") { parameters = new[] { new EventDelegate.Parameter(button.gameObject, null) } });
			}
		}

		/// <summary>A button (with a collider) whose click calls method(argument) on the target, as an NGUI On Click entry.</summary>
		static void SocialClick(Component button, MonoBehaviour target, string method, Object argument)
		{
			if (button.GetComponent<Collider>() == null)
				button.gameObject.AddComponent<BoxCollider>();
			UIButton b = button.GetComponent<UIButton>() ?? button.gameObject.AddComponent<UIButton>();
			EventDelegate call = new EventDelegate(target, method);
			call.parameters[0].obj = argument;
			b.onClick.Add(call);
		}

		/// <summary>A script's empty serialized references as its prefab holds them: a child named after the
		/// field (capitalized, e.g. applyButton -> "ApplyButton", so a button sends Message_ApplyButton) with
		/// that component, or the child itself for a GameObject field.</summary>
		public static void SocialFields(MonoBehaviour owner, params string[] skip)
		{
			foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				object value = f.GetValue(owner);
				if (System.Array.IndexOf(skip, f.Name) >= 0 || (value is Object && (Object)value))
					continue;
				string name = char.ToUpper(f.Name[0]) + f.Name.Substring(1);
				if (f.FieldType == typeof(GameObject))
					f.SetValue(owner, Under(owner.transform, name));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
				{
					GameObject part = Under(owner.transform, name);
					f.SetValue(owner, part.GetComponent(f.FieldType) ?? part.AddComponent(f.FieldType));
				}
			}
		}

		// ---- UIMailBox, UIMailDetail ----

		/// <summary>The mail box: the filter and close buttons, and a scroll view whose list container clones the row prefab into its grid.</summary>
		public static UIMailBox BuildMailBox(Transform nodes)
		{
			GameObject go = Node("UIMailBox", nodes);
			Under<UISprite>(go.transform, "BG").width = 1100;
			Under(go.transform, "BG/Circle");
			GameObject view = Under(go.transform, "MailsScrollView");
			view.AddComponent<UIPanel>();
			view.AddComponent<UIScrollView>();
			Under(view.transform, "TouchBg");
			Under<UIGrid>(view.transform, "Grid");
			UIListContainer list = view.AddComponent<UIListContainer>();
			foreach (string button in new[] { "AllButton", "SystemButton", "InvitationButton" })
				Under<UILabel>(Under<UIButton>(go.transform, "Buttons/" + button).transform, "Label");
			Under<UIButton>(go.transform, "CloseMailBoxButton");
			UIMailBox box = go.AddComponent<UIMailBox>();
			SocialTaps(box);
			list._controlType = UIListContainer.ListControlType.UIGrid;
			list.template = MailRow(box);
			return box;
		}

		/// <summary>A mail row: a tap opens the mail; its buttons (ok, claim, accept, reject) call the box with the row.</summary>
		static GameObject MailRow(UIMailBox box)
		{
			GameObject row = EngineHost.CreatePrefab("MailItem");
			row.AddComponent<UISprite>();
			row.AddComponent<TweenAlpha>();
			row.AddComponent<TweenPosition>();
			Under<UISprite>(row.transform, "IconBGSprite/NewSprite");
			Under<UISprite>(row.transform, "IconBGSprite/IconSprite");
			foreach (string label in new[] { "TitleLabel", "FromLabel", "CountDownLabel", "SentDateLabel" })
				Under<UILabel>(row.transform, label);
			for (int i = 0; i < 3; i++)
				GiftSlot(row.transform, "Gifts/Gift" + i);
			UIMailListItem item = row.AddComponent<UIMailListItem>();
			SocialClick(row.transform, item, "MailItemClicked", row);
			foreach (string button in new[] { "OKButton", "ClaimButton", "AcceptButton", "RejectButton" })
				SocialClick(Under<UIButton>(row.transform, "Buttons/" + button), item, button + "Clicked", row);
			return row;
		}

		/// <summary>A gift slot: its background sprite, the count, the icon with its groove sprite.</summary>
		static void GiftSlot(Transform parent, string path)
		{
			Transform slot = Under<UISprite>(parent, path).transform;
			Under<UILabel>(slot, "Count");
			Under<UISprite>(Under<UITexture>(slot, "Icon").transform, "Groove");
		}

		/// <summary>The mail shown open: its labels, the buttons of each kind of mail, the gift slots.</summary>
		public static UIMailDetail BuildMailDetail(Transform nodes)
		{
			GameObject go = Node("UIMailDetail", nodes);
			Transform frame = Under(go.transform, "Frame").transform;
			Under<UIPanel>(frame, "ContentPanel").gameObject.AddComponent<UIScrollView>();
			Under<UISprite>(frame, "ContentBG");
			foreach (string button in new[] { "CloseButton", "OKButton", "ClaimButton", "DeleteButton", "RejectButton", "AcceptButton" })
				Under<UIButton>(frame, button);
			foreach (string label in new[] { "TitleLabel", "SenderLabel", "SentDateLabel", "ContentPanel/ContentLabel", "DecorationPanel/ExpireLabel" })
				Under<UILabel>(frame, label);
			for (int i = 0; i < 4; i++)
				GiftSlot(frame, "Gifts/Gift" + i);
			UIMailDetail detail = go.AddComponent<UIMailDetail>();
			SocialTaps(detail);
			return detail;
		}

		// ---- UIFriends ----

		/// <summary>The friends screen: tabs, counts, the two tables (the row template in the first), the search field and button, the hints.</summary>
		public static UIFriends BuildFriends(Transform nodes)
		{
			GameObject go = Node("UIFriends", nodes);
			Transform c = Under(go.transform, "Container").transform;
			UIButton[] tabs = new UIButton[2];
			string[] tabNames = { "Tabs/MyFriends", "Tabs/AddFriends" };
			for (int i = 0; i < 2; i++)
			{
				tabs[i] = Under<UIButton>(c, tabNames[i]);
				Under(tabs[i].transform, "Select");
				Under(tabs[i].transform, "UnSelect");
			}
			Under<UILabel>(c, "VIPBG/VIPLabel");
			Under<UILabel>(c, "FriendsCountLabel").gameObject.AddComponent<TweenAlpha>();
			Under<UIWidget>(c, "Contents/MyFriendsContainer");
			Under<UILabel>(c, "Contents/MyFriendsContainer/BGBoard/HintLabel");
			Transform table = Under<UITable>(c, "Contents/MyFriendsContainer/MyFriendsPanel/Table").transform;
			GameObject row = FriendRow(table);
			Under<UIWidget>(c, "Contents/AddFriendsContainer");
			Under<UIPanel>(c, "Contents/AddFriendsContainer/AddFriendsPanel").gameObject.AddComponent<UIScrollView>();
			Under<UILabel>(c, "Contents/AddFriendsContainer/BGBoard/HintLabel");
			Under<UITable>(c, "Contents/AddFriendsContainer/AddFriendsPanel/Table");
			Under<UIInput>(c, "Contents/AddFriendsContainer/SearchField/SearchInput").label = Under<UILabel>(c, "Contents/AddFriendsContainer/SearchField/SearchInput/Label");
			Under<BoxCollider>(c, "Contents/AddFriendsContainer/SearchField/SearchInput");
			Under<UIButton>(c, "Contents/AddFriendsContainer/SearchField/SearchButton");
			Under<UILabel>(c, "Contents/AddFriendsContainer/IndicateLabelBG/IndicateLabel");
			Under<UILabel>(c, "FloatingHintPanel/FloatingHintLabel");
			Under<UIButton>(c, "Close");
			UIFriends friends = go.AddComponent<UIFriends>();
			foreach (UIButton tab in tabs)
				SocialClick(tab, friends, "TabButtonClicked", tab);
			SocialClick(row.transform, friends, "FriendItemClicked", row);
			SocialClick(row.transform.Find("AddButton"), friends, "AddFriendButtonClicked", row);
			SocialTaps(friends);
			return friends;
		}

		/// <summary>A friend row with its serialized widgets set, as the prefab holds them.</summary>
		static GameObject FriendRow(Transform table)
		{
			GameObject row = Under(table, "FriendItem");
			UIFriendItem item = row.AddComponent<UIFriendItem>();
			foreach (string[] field in new[] {
				new[] { "roleIconSprite", "RoleIcon", "UISprite" }, new[] { "levelLabel", "Level", "UILabel" },
				new[] { "vipLabel", "VIP/Label", "UILabel" }, new[] { "gsLabel", "GS", "UILabel" },
				new[] { "nameLabelsContainer", "Names", "UIWidget" }, new[] { "playerNameLabel", "Names/Player", "UILabel" },
				new[] { "guildNameLabel", "Names/Guild", "UILabel" }, new[] { "lastLoginLabel", "LastLogin", "UILabel" },
				new[] { "addButton", "AddButton", "UIButton" }, new[] { "giveEnergyButton", "GiveButton", "UIButton" },
				new[] { "receiveEnergyButton", "ReceiveButton", "UIButton" } })
			{
				GameObject part = Under(row.transform, field[1]);
				Component widget = part.GetComponent(field[2]) ?? part.AddComponent(field[2]);
				typeof(UIFriendItem).GetField(field[0], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, widget);
			}
			return row;
		}

		/// <summary>The player-details page's prefab (UIPlayerDetail.CreateInstance loads it): the roles panel
		/// with its labels, friend and guild buttons and character list, the gears panel with its detail panel,
		/// the preview with its camera.</summary>
		static void RegisterPlayerDetailPrefab()
		{
			UICharacterAttributeList attributes = ScriptableObject.CreateInstance<UICharacterAttributeList>();
			attributes.groups = new UICharacterAttributeGroup[0];
			Resources.RegisterPrefab("Assets/UI/ScriptObjects/CharacterAttributeList.asset", attributes);

			GameObject prefab = EngineHost.CreatePrefab("UIPlayerDetail");
			prefab.AddComponent<UIPanel>();
			Transform roles = Under<UIPanel>(prefab.transform, "RolesPanel").transform;
			Under<UIWidget>(roles, "Container");
			foreach (string label in new[] { "VIPLabel", "PlayerNameLabel", "GuildNameLabel" })
				Under<UILabel>(roles, "Container/BG/Top/" + label);
			foreach (string button in new[] { "AddFriendButton", "DeleteFriendButton", "InviteToGuildButton" })
				Under<UIButton>(roles, "Container/Buttons/" + button);
			Transform item = Under(Under<UITable>(roles, "Container/ScrollView/Table").transform, "Item").transform;
			Under<UILabel>(item, "LevelLabel");
			Under<UILabel>(item, "GSLabel");
			Under<UISprite>(item, "RoleIcon");
			Under(item, "Highlight");
			roles.gameObject.AddComponent<UIPlayerRolesPanel>();
			Transform gears = Under<UIPanel>(prefab.transform, "GearsPanel").transform;
			Under<UIWidget>(gears, "Container");
			// A slot per part that can be worn: a sprite with the gear's icon and a highlight, tapped for its details.
			Transform grid = Under(gears, "Container/ContentBG/Grid").transform;
			for (int i = 0; i < RoleInfo.equipmentPartNames.Length - 1; i++)
			{
				Transform slot = Under<UISprite>(grid, "Gear" + i).transform;
				slot.gameObject.AddComponent<BoxCollider>();
				Under<UITexture>(slot, "Icon");
				Under(slot, "Highlight");
			}
			Under<UIPanel>(gears, "Container/GearDetailPanel");
			Under<UIWidget>(gears, "Container/GearDetailPanel/Container");
			Under<UILabel>(gears, "Container/GearDetailPanel/Container/NameLabel");
			Under<UILabel>(gears, "Container/GearDetailPanel/Container/PSLabel");
			Under<UIPanel>(gears, "Container/GearDetailPanel/Container/DescList").gameObject.AddComponent<UIListContainer>();
			gears.gameObject.AddComponent<UIPlayerGearsPanel>();
			UIPreview preview = Under<UIPreview>(prefab.transform, "PreviewAnchor/PreviewCtrl");
			preview.gameObject.AddComponent<BoxCollider>();
			preview._playerCamera = Under<Camera>(preview.transform, "Camera");
			Under<UIButton>(prefab.transform, "Close");
			SocialTaps(prefab.AddComponent<UIPlayerDetail>());
			Resources.RegisterPrefab("Assets/UI/UINodes/PlayerDetail/UIPlayerDetail.prefab", prefab);
		}

		// ---- UIGuild, UIGuildInfoPage ----

		/// <summary>The guild screen (no guild yet): the apply and create tabs (each calls TabButtonClicked
		/// with itself), the search field, the guild list with its row prefab, the create form.</summary>
		public static UIGuild BuildGuild(Transform nodes)
		{
			GameObject go = Node("UIGuild", nodes);
			UIGuild guild = go.AddComponent<UIGuild>();
			GameObject row = EngineHost.CreatePrefab("GuildItem");
			UIGuildItem item = row.AddComponent<UIGuildItem>();
			SocialFields(item);
			item.guildIntroContainer.width = 1000;
			Under<UILabel>(item.applyButton.transform, "ApplyButtonLabel");
			SocialClick(item.applyButton, item, "Message", item.applyButton.gameObject);
			guild.guildItemPrefab = row;
			guild.addGuildScrollView = Under<UIScrollView>(go.transform, "ApplyGuildContainer/ScrollView");
			guild.addGuildScrollView.gameObject.AddComponent<UIPanel>();
			guild.addGuildGrid = Under<UIGrid>(guild.addGuildScrollView.transform, "Grid");
			SocialFields(guild);
			guild.searchInput.label = Under<UILabel>(guild.searchInput.transform, "Label");
			foreach (UIInput input in new[] { guild.searchInput, guild.guildNameInput, guild.guildIntroInput })
				if (input != null && input.label == null)
					input.label = Under<UILabel>(input.transform, "Label");
			foreach (UIButton tab in new[] { guild.applyGuildTabButton, guild.createGuildTabButton })
			{
				Under(tab.transform, "Select");
				Under(tab.transform, "UnSelect");
				SocialClick(tab, guild, "TabButtonClicked", tab);
			}
			guild.guildIntroInput.onChange.Add(new EventDelegate(guild, "GuildIntroChangedCallBack"));
			Under<UIButton>(go.transform, "Close");
			Under<UIButton>(go.transform, "SearchButton");
			Under<UIButton>(go.transform, "CreateButton");
			SocialTaps(guild);
			return guild;
		}

		/// <summary>The guild's page: info, applications and members panels, the row templates (inactive
		/// children, cloned into their grids), the background and contents hidden under a player's details.</summary>
		public static UIGuildInfoPage BuildGuildInfo(Transform nodes)
		{
			GameObject go = Node("UIGuildInfo", nodes);
			UIGuildInfoPage page = go.AddComponent<UIGuildInfoPage>();
			page.guildApplicationScrollView = Under<UIScrollView>(go.transform, "ApplicationContainer/ScrollView");
			page.guildApplicationGrid = Under<UIGrid>(page.guildApplicationScrollView.transform, "Grid");
			page.guildMemberScrollView = Under<UIScrollView>(go.transform, "MemberContainer/ScrollView");
			page.guildMemberGrid = Under<UIGrid>(page.guildMemberScrollView.transform, "Grid");
			SocialFields(page, "lastSelectedItem", "selfItem");
			UIGuildApplicationItem application = page.guildApplicationPrefab.AddComponent<UIGuildApplicationItem>();
			SocialFields(application);
			UIGuildMemberItem member = page.guildMemberPrefab.AddComponent<UIGuildMemberItem>();
			SocialFields(member);
			// The kick button's sprite, whose anchors UpdateBtn moves.
			member.kickButton.gameObject.AddComponent<UISprite>();
			// The row's manage buttons call the page with their row, and the intro's return key sends it, as the prefab's On Click / On Submit entries do.
			SocialClick(member.kickButton, page, "KickMember", member.gameObject);
			SocialClick(member.promoteOfficerButton, page, "PromoteMember", member.gameObject);
			SocialClick(member.promoteMemberButton, page, "PromoteMember", member.gameObject);
			SocialClick(member.demoteButton, page, "DemoteMember", member.gameObject);
			page.guildMessageInput.onSubmit.Add(new EventDelegate(page, "SubmitGuildMessage"));
			member.gameObject.AddComponent<RowName>().label = member.nameLabel;
			foreach (string button in new[] { "Close", "CloseApplication", "CloseMember", "ChatButton", "ApplicationsButton", "MemberButton", "RejectAllButton", "QuitButton" })
				Under<UIButton>(go.transform, "Buttons/" + button);
			SocialTaps(page);
			return page;
		}

		/// <summary>Names a cloned row after the player its label shows, so that a typed path tells the rows of a list apart.</summary>
		public class RowName : MonoBehaviour
		{
			public UILabel label;

			void Update()
			{
				if (label != null && label.text.Length > 0)
					gameObject.name = label.text;
			}
		}

		// ---- UIChat ----

		/// <summary>The chat screen: two room lists (each a scroll view with a table and its item template), tabs, tip, input and send, player pop-up.</summary>
		public static UIChat BuildChat(Transform nodes)
		{
			GameObject go = Node("UIChat", nodes);
			Transform frame = Under(go.transform, "Container/Frame").transform;
			foreach (string list in new[] { "TownListPanel", "GuildListPanel" })
			{
				GameObject panel = Under(frame, "List/" + list);
				panel.AddComponent<UIPanel>();
				panel.AddComponent<UIScrollView>();
				panel.AddComponent<UIChatList>();
				Under<UITable>(panel.transform, "Table");
				Transform item = Under(panel.transform, "Table/Item").transform;
				foreach (string label in new[] { "Normal/Name", "Normal/Level", "Normal/VIP", "Normal/Content", "Normal/Time", "System/Title", "System/Content" })
					Under<UILabel>(item, label);
			}
			Under(frame, "List/GuildTip");
			Under<UIButton>(frame, "Tabs/Guild");
			Under<UIToggle>(frame, "Tabs/Guild");
			Under<UIButton>(frame, "Tabs/Town");
			Under<UIToggle>(frame, "Tabs/Town");
			Under<UIWidget>(frame, "TipPanel/Tip");
			Under<UILabel>(frame, "TipPanel/Tip/cnt");
			UIInput input = Under<UIInput>(frame, "Input/InputBox");
			input.label = Under<UILabel>(input.transform, "Label");
			Under<UIButton>(frame, "Input/Send");
			Under<UIButton>(frame, "Close");
			Under<UILabel>(frame, "TipPanel/Pop/Frame/Title/name");
			Under<UIButton>(frame, "TipPanel/Pop/Frame/Buttons/Invite");
			Under<UILabel>(frame, "TipPanel/Pop/Frame/Buttons/Invite/Label");
			UIChat chat = go.AddComponent<UIChat>();
			SocialTaps(chat);
			return chat;
		}

		// ---- UILeaderBoardCommon ----

		/// <summary>The leaderboard screen: the tabs (player, guild, fame; each a selected and an unselected
		/// look, the unselected one a button), the back button, the anchor the boards' prefab is added to.</summary>
		public static UILeaderBoardCommon BuildLeaderBoardCommon(Transform nodes)
		{
			GameObject go = Node("UILeaderBoardCommon", nodes);
			UILeaderBoardCommon screen = go.AddComponent<UILeaderBoardCommon>();
			screen._player_Select = Under(go.transform, "Tabs/player_select");
			screen._player_Unselect = Under<UIButton>(go.transform, "Tabs/player_unselect").gameObject;
			screen._guild_Select = Under(go.transform, "Tabs/guild_select");
			screen._guild_Unselect = Under<UIButton>(go.transform, "Tabs/guild_unselect").gameObject;
			screen._fame_Select = Under(go.transform, "Tabs/fame_select");
			screen._fame_Unselect = Under<UIButton>(go.transform, "Tabs/fame_unselect").gameObject;
			screen._boardAnchor = Under(go.transform, "BoardAnchor");
			Under<UIButton>(go.transform, "back_button");
			SocialTaps(screen);
			return screen;
		}

		/// <summary>The boards' prefab (a scroll view and grid per kind of board, the player's and the guild's rank and
		/// value, the class filter's label) and the player row prefab it loads.</summary>
		static void RegisterLeaderBoardPrefabs()
		{
			// A row prefab per kind of board: its script's widgets (children named after the fields), a collider for taps.
			foreach (System.Type kind in new[] { typeof(LeaderboardItemPlayer), typeof(LeaderboardItemGuild), typeof(LeaderboardItemEventPlayer),
				typeof(LeaderboardItemEventGuild), typeof(LeaderboardItemPVP), typeof(LeaderboardItemFame) })
			{
				string name = "UILeaderBoard" + kind.Name.Replace("Leaderboard", string.Empty);
				GameObject row = EngineHost.CreatePrefab(name);
				row.AddComponent<BoxCollider>().size = new Vector3(400, 45, 0);
				SocialFields((MonoBehaviour)row.AddComponent(kind));
				Resources.RegisterPrefab("Assets/UI/UINodes/LeaderBoard/" + name + ".prefab", row);
			}

			GameObject boards = EngineHost.CreatePrefab("LeaderBoard");
			LeaderBoardComponent board = boards.AddComponent<LeaderBoardComponent>();
			Transform t = boards.transform;
			foreach (string kind in new[] { "PSPlayer", "PSGuild", "EventPlayer", "EventGuild", "PVP", "Fame" })
			{
				UIScrollView view = Under<UIScrollView>(t, kind + "/ScrollView");
				view.gameObject.AddComponent<UIPanel>();
				typeof(LeaderBoardComponent).GetField("_scrollView" + kind).SetValue(board, view);
				typeof(LeaderBoardComponent).GetField("_grid" + kind).SetValue(board, Under<UIGrid>(view.transform, "Grid"));
			}
			board._psPlayer = t.Find("PSPlayer").gameObject;
			board._psGuild = t.Find("PSGuild").gameObject;
			board._eventPlayer = t.Find("EventPlayer").gameObject;
			board._eventGuild = t.Find("EventGuild").gameObject;
			board._pvp = t.Find("PVP").gameObject;
			board._fame = t.Find("Fame").gameObject;
			board._myPSPlayerRank = Under<UILabel>(t, "PSPlayer/MyRank");
			board._myPSPlayerValue = Under<UILabel>(t, "PSPlayer/MyValue");
			board._player_ClassLabel = Under<UILabel>(t, "PSPlayer/ClassLabel");
			board._myPSGuildRank = Under<UILabel>(t, "PSGuild/MyRank");
			board._myPSGuildValue = Under<UILabel>(t, "PSGuild/MyValue");
			Resources.RegisterPrefab("Assets/UI/UINodes/LeaderBoard/LeaderBoards.prefab", boards);
		}

		/// <summary>
		/// An event's leaderboard (the world map's leaderboard button in event mode opens it): the player
		/// and guild tabs, the my-rank button and its label, the time left, the anchor the boards' prefab is
		/// added to, and the rewards list (a table, the templates of a title, of a row of three item slots
		/// and of a line).
		/// </summary>
		public static UIEventLeaderBoard BuildEventLeaderBoard(Transform nodes)
		{
			GameObject go = Node("UIEventLeaderBoard", nodes);
			UIEventLeaderBoard screen = go.AddComponent<UIEventLeaderBoard>();
			screen._player_Select = Under(go.transform, "Tabs/player_select");
			screen._player_Unselect = Under<UIButton>(go.transform, "Tabs/PlayerUnselectButton").gameObject;
			screen._guild_Select = Under(go.transform, "Tabs/guild_select");
			screen._guild_Unselect = Under<UIButton>(go.transform, "Tabs/GuildUnselectButton").gameObject;
			screen._myRankLabel = Under<UILabel>(Under<UIButton>(go.transform, "my_rank_button").transform, "Label");
			screen._boardAnchor = Under(go.transform, "BoardAnchor");
			screen._remainTime = Under<UILabel>(go.transform, "RemainTime");
			UICommonRewards rewards = Under<UICommonRewards>(go.transform, "Rewards");
			SocialFields(rewards);
			Transform slots = rewards.itemsGridTemplate.transform;
			for (int i = 0; i < 3; i++)
			{
				Transform slot = Under<UISprite>(slots, "Item" + i).transform;
				Under<UISprite>(Under<UITexture>(slot, "Texture").transform, "ExtraSprite");
				Under<UILabel>(slot, "Count");
			}
			screen.rewards = rewards;
			Under<UIButton>(go.transform, "Close");
			SocialTaps(screen);
			return screen;
		}
	}
}
