using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using Xunit;

// The social screens as their prefabs hold them (only the children that the scripts look up), under
// the town's UI root of a player signed in to the stand-ins (ServerWorld); the other players of the
// store, whose requests go straight to the edge stand-in's logic as their own clients' would.
internal static class SocialScreens
{
	/// <summary>A warrior signed in to the stand-ins in the host's world (its town HUD, currency bar and message boxes), with the screens made by the given builders.</summary>
	public static ServerWorld World(params System.Func<GameObject>[] screens)
	{
		ServerWorld world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, () =>
		{
			// Fresh UI events and receive pop-ups: those of earlier tests keep their listeners and items.
			typeof(SingletonPtr<UIEventManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(SingletonPtr<ReceiveItemsManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// The host's UI root again, with these screens among its own.
			Object.DestroyImmediate(UIManager.Instance.gameObject);
			EngineHost.BeginBuild();
			Transform nodes = Host.Scenes.BuildUIRoot();
			foreach (System.Func<GameObject> make in screens)
				make().transform.parent = nodes;
			EngineHost.EndBuild();
		});
		// The chat service (started with the account's data) in the world room, as in town; the frames
		// at the game's pace, since the chat client counts frames between its connection checks.
		System.DateTime until = System.DateTime.Now.AddSeconds(20);
		while (!world.Servers.Chat.Members(PlayerAccountManager.Instance.accountInfo.curWorldChatRoom).Contains(Me))
		{
			if (System.DateTime.Now > until)
				throw new Xunit.Sdk.XunitException("not in time: the world chat room");
			EngineHost.Step(0.033f);
			System.Threading.Thread.Sleep(33);
		}
		return world;
	}

	/// <summary>Steps frames until done() holds, failing the test after the time limit.</summary>
	public static void Until(System.Func<bool> done, string what)
	{
		if (!ServerWorld.StepUntil(done))
			throw new Xunit.Sdk.XunitException("not in time: " + what);
	}

	/// <summary>The requests of a type that the client has sent to the edge stand-in.</summary>
	public static int Sent(ServerWorld world, string messageType)
	{
		return world.Servers.Edge.Received.Count(r => r.Payload.Contains("\"messageType\":\"" + messageType + "\""));
	}

	/// <summary>A town HUD button pressed; the HUD (its widgets not built here) leaves the screen at once, as the reply's screen would close it.</summary>
	public static void Hud(string button)
	{
		GameObject hud = UIManager.Instance._uiNodeRoot.FindChild("TownHUD").gameObject;
		hud.SetActive(true);
		hud.SendMessage("Message_" + button);
		hud.SetActive(false);
	}

	/// <summary>The signed-in player's id.</summary>
	public static string Me
	{
		get { return PlayerAccountManager.Instance.accountInfo.curPlayerID; }
	}

	/// <summary>Another player of the store: an account of its own that entered the world's game server (ssre), named, with one role of the given level, power score (worn gear) and sc.</summary>
	public static JsonObject Other(ServerWorld world, string nickname, string role = "mage", int level = 20, int ps = 0, int sc = 0)
	{
		GameData data = world.Servers.Data;
		string session;
		lock (data.Lock)
		{
			JsonObject account = new JsonObject { ["id"] = "a" + data.NextId() };
			data.Accounts.Add(account);
			session = data.OpenSession(account);
		}
		world.Servers.Game.Handle(new EdgeRequest { Type = "ssre", Payload = new JsonObject { ["session_id"] = session, ["sname"] = ServerWorld.ServerName }.ToJsonString() });
		lock (data.Lock)
		{
			JsonObject player = data.AccountOfSession(session)["players"][ServerWorld.ServerName].AsObject();
			player["session"] = session;
			player["game_info"]["nickname"] = nickname;
			player["game_info"]["current_role"] = role;
			player["roles"] = new JsonObject { [role] = Role(level, ps, sc) };
			return player;
		}
	}

	/// <summary>A role as the store keeps it: its level and sc, and (for a power score) a worn weapon of that score.</summary>
	static JsonObject Role(int level, int ps, int sc)
	{
		string weapon = ps == 0 ? "{}" : "{\"1\":{\"id\":\"w1\",\"ps\":" + ps + "}}";
		return JsonNode.Parse("{\"role_info\":{\"level\":" + level + ",\"sc\":" + sc + "},\"inventory\":{\"item\":" + weapon
			+ ",\"equipment\":" + (ps == 0 ? "{}" : "{\"1stweapon\":1}") + "}}").AsObject();
	}

	/// <summary>The signed-in warrior grown in the store (level, sc, a worn weapon of that power score), its data then asked for again as character selection does.</summary>
	public static void Grow(ServerWorld world, int level, int ps, int sc)
	{
		lock (world.Servers.Data.Lock)
			world.Player["roles"].AsObject()["warrior"] = Role(level, ps, sc);
		world.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
	}

	/// <summary>The newest mail of a type in the signed-in player's box, fetched and accepted through MailManager (as the box's accept button does).</summary>
	public static void AcceptMail(MailBase.MailType type)
	{
		bool? fetched = null;
		MailManager.Instance.RefreshMailBox(ok => fetched = ok);
		Until(() => fetched != null, "mail.get_mails");
		MailBase mail = MailManager.Instance.GetMailListByFilter().Find(m => m._type == type);
		BnMessage handled = null;
		MailManager.Instance.HandlMailWithCallback(mail._id, true, m => handled = m);
		Until(() => handled != null, "mail.handle_mails");
		Assert.True(handled.IsMessageSuccess(), "mail.handle_mails refused " + handled.ErrorCode);
	}

	/// <summary>Another player's friend invitation, accepted from the signed-in player's box.</summary>
	public static void Befriend(ServerWorld world, JsonObject other)
	{
		Act(world, other, "friend.invite_friend", new JsonObject { ["friend_id"] = Me });
		AcceptMail(MailBase.MailType.FriendInvitation);
	}

	/// <summary>The signed-in player, grown enough, leads a new guild made through GuildManager (as the create tab does): its id.</summary>
	public static string LeadGuild(ServerWorld world, string name)
	{
		Grow(world, 20, 1000, 5000);
		Hashtable made = null;
		GuildManager.Instance.CreatGuild(name, string.Empty, reply => made = reply);
		Until(() => made != null, "guild.create_guild");
		GuildManager.Instance.UpdateGuildHT((made["guild"] as Hashtable)["guild_info"] as Hashtable);
		return PlayerAccountManager.Instance.accountInfo.guildId;
	}

	/// <summary>Another player applies to the signed-in player's guild and is approved through GuildManager; an officer is then promoted once.</summary>
	public static void Admit(ServerWorld world, JsonObject other, bool officer = false)
	{
		string id = (string)other["player_id"];
		Act(world, other, "guild.apply_guild", new JsonObject { ["guild_id"] = PlayerAccountManager.Instance.accountInfo.guildId });
		Hashtable done = null;
		GuildManager.Instance.ManageGuildApply(id, true, reply => done = reply);
		Until(() => done != null, "guild.manage_apply");
		if (!officer)
			return;
		done = null;
		GuildManager.Instance.ChangeGuildMemberRole(id, true, reply => done = reply);
		Until(() => done != null, "guild.change_role");
	}

	/// <summary>The signed-in player joins another player's guild by its invitation (accepted from the box, then the guild loaded as the box does).</summary>
	public static void JoinGuild(ServerWorld world, JsonObject leader)
	{
		Act(world, leader, "guild.invite_guild", new JsonObject { ["invitee_player_id"] = Me });
		AcceptMail(MailBase.MailType.GuildInvitation);
		GuildManager.Instance.AcceptInviteGuild();
		Until(() => GuildManager.Instance.IsHaveGuild(), "guild.get_guild");
	}

	/// <summary>A guild made by another player (grown enough to lead one): its id.</summary>
	public static string Guild(ServerWorld world, JsonObject leader, string name)
	{
		return (string)Act(world, leader, "guild.create_guild", new JsonObject { ["guild_name"] = name, ["intro"] = "" })["guild"]["guild_info"]["guild_id"];
	}

	/// <summary>A request of another player's client, answered by the edge stand-in's logic: its return_data (the test fails on a refusal).</summary>
	public static JsonNode Act(ServerWorld world, JsonObject other, string messageType, JsonObject body = null)
	{
		body = body ?? new JsonObject();
		body["messageType"] = messageType;
		body["sname"] = ServerWorld.ServerName;
		lock (world.Servers.Data.Lock)
		{
			body["session_id"] = (string)other["session"];
			body["role_id"] = (string)other["game_info"]["current_role"];
		}
		EdgeReply reply = world.Servers.Game.Handle(new EdgeRequest { Type = "bnre", Payload = body.ToJsonString() });
		Assert.True(reply.Status == 0, messageType + " refused " + reply.Status);
		return JsonNode.Parse(reply.Payload)["return_data"];
	}

	/// <summary>The id of a player's first mail of a type (as the other player's client lists them).</summary>
	public static string MailOf(ServerWorld world, JsonObject player, string type)
	{
		foreach (KeyValuePair<string, JsonNode> mail in Act(world, player, "mail.get_mails").AsObject())
			if ((string)mail.Value["type"] == type)
				return mail.Key;
		return null;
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

	// ---- UIGuild, UIGuildInfo, UIPlayerDetail ----

	/// <summary>A script's empty serialized references as its prefab holds them: a child named after the
	/// field (capitalized, e.g. applyButton -> "ApplyButton", so a button sends Message_ApplyButton) with
	/// that component, or the child itself for a GameObject field.</summary>
	public static void Parts(MonoBehaviour owner, params string[] skip)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			object value = f.GetValue(owner);
			if (System.Array.IndexOf(skip, f.Name) >= 0 || (value is Object && (Object)value))
				continue;
			string name = char.ToUpper(f.Name[0]) + f.Name.Substring(1);
			if (f.FieldType == typeof(GameObject))
				f.SetValue(owner, Child(owner.transform, name));
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
			{
				GameObject part = Child(owner.transform, name);
				f.SetValue(owner, part.GetComponent(f.FieldType) ?? part.AddComponent(f.FieldType));
			}
		}
	}

	/// <summary>A button whose click calls method(its argument) on the target, as an NGUI On Click entry.</summary>
	public static void OnClick(UIButton button, MonoBehaviour target, string method, Object argument)
	{
		EventDelegate call = new EventDelegate(target, method);
		call.parameters[0].obj = argument;
		button.onClick.Add(call);
	}

	/// <summary>The guild screen (no guild yet): the apply and create tabs (each calls TabButtonClicked
	/// with itself), the search field, the guild list with its row prefab, the create form.</summary>
	public static GameObject Guild()
	{
		GameObject go = new GameObject("UIGuild");
		UIGuild guild = go.AddComponent<UIGuild>();
		GameObject row = EngineHost.CreatePrefab("GuildItem");
		UIGuildItem item = row.AddComponent<UIGuildItem>();
		Parts(item);
		item.guildIntroContainer.width = 1000;
		Add<UILabel>(item.applyButton.transform, "ApplyButtonLabel");
		guild.guildItemPrefab = row;
		guild.addGuildScrollView = Add<UIScrollView>(go.transform, "ApplyGuildContainer/ScrollView");
		guild.addGuildScrollView.gameObject.AddComponent<UIPanel>();
		guild.addGuildGrid = Add<UIGrid>(guild.addGuildScrollView.transform, "Grid");
		Parts(guild);
		guild.searchInput.label = Add<UILabel>(guild.searchInput.transform, "Label");
		foreach (UIButton tab in new[] { guild.applyGuildTabButton, guild.createGuildTabButton })
		{
			Child(tab.transform, "Select");
			Child(tab.transform, "UnSelect");
			OnClick(tab, guild, "TabButtonClicked", tab);
		}
		guild.guildIntroInput.onChange.Add(new EventDelegate(guild, "GuildIntroChangedCallBack"));
		return go;
	}

	/// <summary>The guild's page: info, applications and members panels, the row templates (inactive
	/// children, cloned into their grids), the background and contents hidden under a player's details.</summary>
	public static GameObject GuildInfo()
	{
		GameObject go = new GameObject("UIGuildInfo");
		UIGuildInfoPage page = go.AddComponent<UIGuildInfoPage>();
		page.guildApplicationScrollView = Add<UIScrollView>(go.transform, "ApplicationContainer/ScrollView");
		page.guildApplicationGrid = Add<UIGrid>(page.guildApplicationScrollView.transform, "Grid");
		page.guildMemberScrollView = Add<UIScrollView>(go.transform, "MemberContainer/ScrollView");
		page.guildMemberGrid = Add<UIGrid>(page.guildMemberScrollView.transform, "Grid");
		Parts(page, "lastSelectedItem", "selfItem");
		Parts(page.guildApplicationPrefab.AddComponent<UIGuildApplicationItem>());
		UIGuildMemberItem member = page.guildMemberPrefab.AddComponent<UIGuildMemberItem>();
		Parts(member);
		// The kick button's sprite, whose anchors UpdateBtn moves.
		member.kickButton.gameObject.AddComponent<UISprite>();
		return go;
	}

	/// <summary>The player-details page's prefab (UIPlayerDetail.CreateInstance loads it): the roles panel
	/// with its labels, friend and guild buttons and character list, the gears panel with its detail panel,
	/// the preview with its camera; no actor to show, so the preview stays empty.</summary>
	public static void PlayerDetailPrefab()
	{
		ActorList actors = ScriptableObject.CreateInstance<ActorList>();
		actors._actors = new ActorInfo[0];
		Resources.RegisterPrefab("Assets/Data/Actor/ActorList.asset", actors);
		UICharacterAttributeList attributes = ScriptableObject.CreateInstance<UICharacterAttributeList>();
		attributes.groups = new UICharacterAttributeGroup[0];
		Resources.RegisterPrefab("Assets/UI/ScriptObjects/CharacterAttributeList.asset", attributes);
		foreach (string table in new[] { "GearData", "MaterialData", "CrystalData" })
			WorldKit.Table("JsonData/" + table, "{}");

		GameObject prefab = EngineHost.CreatePrefab("UIPlayerDetail");
		prefab.AddComponent<UIPanel>();
		Transform roles = Add<UIPanel>(prefab.transform, "RolesPanel").transform;
		Add<UIWidget>(roles, "Container");
		foreach (string label in new[] { "VIPLabel", "PlayerNameLabel", "GuildNameLabel" })
			Add<UILabel>(roles, "Container/BG/Top/" + label);
		foreach (string button in new[] { "AddFriendButton", "DeleteFriendButton", "InviteToGuildButton" })
			Add<UIButton>(roles, "Container/Buttons/" + button);
		Transform item = Child(Add<UITable>(roles, "Container/ScrollView/Table").transform, "Item").transform;
		Add<UILabel>(item, "LevelLabel");
		Add<UILabel>(item, "GSLabel");
		Add<UISprite>(item, "RoleIcon");
		Child(item, "Highlight");
		roles.gameObject.AddComponent<UIPlayerRolesPanel>();
		Transform gears = Add<UIPanel>(prefab.transform, "GearsPanel").transform;
		Add<UIWidget>(gears, "Container");
		Child(gears, "Container/ContentBG/Grid");
		Add<UIPanel>(gears, "Container/GearDetailPanel");
		Add<UIWidget>(gears, "Container/GearDetailPanel/Container");
		Add<UILabel>(gears, "Container/GearDetailPanel/Container/NameLabel");
		Add<UILabel>(gears, "Container/GearDetailPanel/Container/PSLabel");
		Add<UIPanel>(gears, "Container/GearDetailPanel/Container/DescList").gameObject.AddComponent<UIListContainer>();
		gears.gameObject.AddComponent<UIPlayerGearsPanel>();
		UIPreview preview = Add<UIPreview>(prefab.transform, "PreviewAnchor/PreviewCtrl");
		preview.gameObject.AddComponent<BoxCollider>();
		preview._playerCamera = Add<Camera>(preview.transform, "Camera");
		prefab.AddComponent<UIPlayerDetail>();
		Resources.RegisterPrefab("Assets/UI/UINodes/PlayerDetail/UIPlayerDetail.prefab", prefab);
	}
}
