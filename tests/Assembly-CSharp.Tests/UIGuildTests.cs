using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// The guild screens: the town HUD's guild button asks for the player's guild and opens the guild list
// (UIGuild: recommended guilds, search, apply, create) without one, or the guild's page
// (UIGuildInfoPage: info, applications, members, leave) with one.
public class UIGuildTests
{
	const long Now = 1700000000;
	const int Leader = 9, Officer = 8, Member = 7;

	static UIManager Town(int level = 20, int ps = 2000)
	{
		UIManager ui = SocialScreens.World(SocialScreens.Guild, SocialScreens.GuildInfo);
		WorldKit.Table("JsonData/PlayerBasicData", "{\"name_min_length\":{\"Value\":4},\"name_max_length\":{\"Value\":8},\"guild_msg_max_length\":{\"Value\":10}}");
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		role.ParseCgsResultForRole(Table("role_info", Table("ps", ps)));
		role.level = level;
		return ui;
	}

	static Hashtable Entry(string id, string name, int size, int maxSize)
	{
		return Table("guild_id", id, "guild_name", name, "size", size, "max_size", maxSize, "intro", "", "last_update_time", Now);
	}

	static Hashtable Person(string nickname, int role, int online)
	{
		return Table("nickname", nickname, "role", role, "ps", 500, "last_login_time", Now - 60, "level", 20, "role_id", "warrior", "vip", 0, "is_online", online);
	}

	static Hashtable Applicant(string nickname)
	{
		return Table("nickname", nickname, "ps", 300, "apply_time", Now - 60, "level", 12, "role_id", "paladin", "vip", 2);
	}

	static Hashtable GuildInfo(int maxSize, Hashtable members, Hashtable applies = null)
	{
		return Table("guild_id", "g1", "guild_name", "Owls", "intro", "", "members", members, "apply_info", applies ?? new Hashtable(),
			"max_size", maxSize, "ps", 1500, "owner_nickname", "Lead", "rank", 3, "owner_vip", 1);
	}

	/// <summary>The town HUD's guild button, answered with the player's guild (none when null).</summary>
	static void GuildButton(Hashtable guildInfo)
	{
		GameObject hud = UIManager.Instance._uiNodeRoot.FindChild("TownHUD").gameObject;
		hud.SetActive(true);
		hud.SendMessage("Message_guild_button");
		Assert.Equal("guild.get_guild", Answer(Table("guild", guildInfo == null ? new Hashtable() : Table("guild_info", guildInfo)))["messageType"]);
	}

	/// <summary>Without a guild: the guild list opens on the recommended guilds.</summary>
	static UIGuild OpenList(params Hashtable[] recommended)
	{
		GuildButton(null);
		Assert.Equal("UIGuild", UIManager.Instance.CurrentOpenNodeName);
		Hashtable body = Answer(Table("apply_info", new Hashtable(), "guilds", new ArrayList(recommended)), Table("server_time", Now));
		Assert.Equal("guild.get_recommend_guilds", body["messageType"]);
		return UIManager.Instance._uiNodeRoot.FindChild("UIGuild").GetComponent<UIGuild>();
	}

	/// <summary>With a guild: the guild's page opens and loads it again.</summary>
	static UIGuildInfoPage OpenPage(Hashtable guildInfo)
	{
		GuildButton(guildInfo);
		Assert.Equal("UIGuildInfo", UIManager.Instance.CurrentOpenNodeName);
		Assert.Equal("guild.get_guild", Answer(Table("guild", Table("guild_info", guildInfo)), Table("server_time", Now))["messageType"]);
		return UIManager.Instance._uiNodeRoot.FindChild("UIGuildInfo").GetComponent<UIGuildInfoPage>();
	}

	static List<T> Rows<T>(Component grid) where T : Component
	{
		List<T> rows = new List<T>();
		foreach (Transform row in grid.transform)
			if (row.gameObject.activeSelf)
				rows.Add(row.GetComponent<T>());
		return rows;
	}

	static void Click(UIButton button)
	{
		button.SendMessage("OnClick");
	}

	/// <summary>The newest message box's OK.</summary>
	static void Ok()
	{
		UIMessageBox[] boxes = MessageBoxCamera.Instance.GetComponentsInChildren<UIMessageBox>();
		boxes[boxes.Length - 1].OnClickOK();
	}

	static string L(string id)
	{
		return Localization.instance.Get(id);
	}

	[Fact]
	public void WithoutAGuildTheGuildButtonListsRecommendedGuildsAndAnApplicationIsSent()
	{
		Town();
		UIGuild guild = OpenList(Entry("g1", "Owls", 3, 20), Entry("g2", "Bats", 20, 20));
		List<UIGuildItem> rows = Rows<UIGuildItem>(guild.addGuildGrid);
		Assert.Equal(new[] { "Owls[00ff00](3/20)[-]", "Bats[ff0000](20/20)[-]" }, rows.ConvertAll(r => r.nameLabel.text).ToArray());
		Assert.True(rows[0].applyButton.isEnabled);
		Assert.False(rows[1].applyButton.isEnabled);

		rows[0].Message(rows[0].applyButton.gameObject);
		Assert.Equal(new[] { L("IDS_GUILD_MANAGEMENT_APPLY_WARNING") }, SocialScreens.Boxes());
		Ok();
		Hashtable body = Answer(Table("guild", Table("apply_info", Table("g1", Now))), Table("server_time", Now));
		Assert.Equal("guild.apply_guild", body["messageType"]);
		Assert.Equal("g1", body["guild_id"]);
		Assert.False(rows[0].applyButton.isEnabled);
		Assert.Equal(L("IDS_GUILD_MANAGEMENT_APLLIED"), rows[0].applyButton.transform.FindChild("ApplyButtonLabel").GetComponent<UILabel>().text);
		Assert.NotEqual(string.Empty, rows[0].expireTimeLabel.text);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ASearchListsTheFoundGuildsOrSaysThereIsNoneAndTheSameQueryIsNotSentTwice()
	{
		Town();
		UIGuild guild = OpenList(Entry("g1", "Owls", 3, 20));
		guild.searchInput.value = "Bat";
		SocialScreens.Press(guild, "SearchButton");
		Hashtable body = Answer(new ArrayList { Entry("g2", "Bats", 5, 20) });
		Assert.Equal("guild.search_guild", body["messageType"]);
		Assert.Equal("Bat", body["guild_name"]);
		Assert.Equal("Bats[00ff00](5/20)[-]", Assert.Single(Rows<UIGuildItem>(guild.addGuildGrid)).nameLabel.text);
		Assert.Equal(L("IDS_SEARCH_RESULT"), guild.indicateLabel.text);

		SocialScreens.Press(guild, "SearchButton");
		Assert.Equal(0, Pending);

		guild.searchInput.value = "Zzz";
		SocialScreens.Press(guild, "SearchButton");
		Answer(new ArrayList());
		Assert.Empty(Rows<UIGuildItem>(guild.addGuildGrid));
		Assert.Equal(L("IDS_GUILD_NO_SUCH_GUILD"), guild.hintLabel.text);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AGuildCreatedFromTheCreateTabOpensItsPageAndJoinsItsChatRoom()
	{
		Town();
		UIGuild guild = OpenList();
		Click(guild.createGuildTabButton);
		Assert.True(guild.createGuildContainer.activeSelf);
		Assert.False(guild.applyGuildContainer.activeSelf);
		guild.guildNameInput.value = "Owls";
		guild.guildIntroInput.value = "Hoot";
		Assert.Equal("4/10", guild.guildIntroLengthLabel.text);

		SocialScreens.Press(guild, "CreateButton");
		Hashtable info = GuildInfo(20, Table("p1", Person("knight", Leader, 1)));
		Hashtable body = Answer(Table("guild", Table("guild_info", info)));
		Assert.Equal("guild.create_guild", body["messageType"]);
		Assert.Equal("Owls", body["guild_name"]);
		Assert.Equal("Hoot", body["intro"]);
		Assert.Equal(new[] { L("IDS_GUILD_CREATE_SUCCESS") }, SocialScreens.Boxes());
		Assert.Equal("UIGuildInfo", UIManager.Instance.CurrentOpenNodeName);
		Assert.False(guild.gameObject.activeSelf);
		Assert.Equal("JOIN g1 reason", ChatSent()[0]);

		Answer(Table("guild", Table("guild_info", info)));
		UIGuildInfoPage page = UIManager.Instance._uiNodeRoot.FindChild("UIGuildInfo").GetComponent<UIGuildInfoPage>();
		Assert.Equal("Owls", page.guildNameLabel.text);
		Assert.Equal(string.Format(L("IDS_GUILD_MANAGEMENT_MEMBERS"), "1", "20"), page.guildMemberNumLabel.text);
		Assert.Equal(Leader, GuildManager.Instance.role);
		Assert.Null(EngineHost.LastException);
	}

	// The name must be 4..8 letters or digits with no bad word; the role must reach the level and
	// power score asked for; the intro must fit. Each refusal shows why and sends nothing.
	[Fact]
	public void ACreationThatBreaksARuleIsRefusedOnTheFormWithoutAsking()
	{
		Town(level: 9);
		UIGuild guild = OpenList();
		Click(guild.createGuildTabButton);
		string special = string.Format(L("IDS_CONTAIN_SPECIAL_CHARACTERS"), 4, 8);
		foreach (string[] c in new[] {
			new[] { "", L("IDS_GUILD_MANAGEMENT_NAME_INPUT") }, new[] { "Owl", special }, new[] { "Owlsowlso", special },
			new[] { "Ow ls", special }, new[] { "damn1", special }, new[] { "Owls", guild.guildNoteLabel.text } })
		{
			guild.HideErrMsg();
			guild.guildNameInput.value = c[0];
			SocialScreens.Press(guild, "CreateButton");
			Assert.True(guild.errMsgObj.activeSelf);
			Assert.Equal(c[1], guild.errMsgLabel.text);
		}
		Assert.StartsWith(string.Format(L("IDS_GUILD_MANAGEMENT_NOTE_CONTENT"), "[ff0000]" + L("IDS_GUILD_MEMBER_LV") + "10[-]", "[00ff00]1000[-]"), guild.guildNoteLabel.text);

		PlayerAccountManager.Instance.accountInfo.curRoleInfo.level = 10;
		guild.guildIntroInput.value = "Hoot hoot hoot";
		Assert.Equal(UIUtils.GetRedString("14/10"), guild.guildIntroLengthLabel.text);
		SocialScreens.Press(guild, "CreateButton");
		Assert.Equal(L("IDS_GUILD_DES_TOO_LONG"), guild.errMsgLabel.text);
		Assert.Equal(0, Pending);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AnOfficerAcceptsAnApplicationAndTheGuildIsToldOfTheNewMember()
	{
		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(20, Table("p1", Person("knight", Officer, 1), "p2", Person("Lead", Leader, 0)), Table("p7", Applicant("Seven"))));
		Assert.Equal("Owls", page.guildNameLabel.text);
		Assert.True(page.applicationTip.activeSelf);
		ChatSent();

		SocialScreens.Press(page, "ApplicationsButton");
		Assert.True(page.applicationContainer.activeSelf);
		UIGuildApplicationItem seven = Assert.Single(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
		Assert.Equal("Seven", seven.playerNameLabel.text);
		Assert.True(seven.approveButton.isEnabled);

		page.Message(seven.approveButton.gameObject);
		Hashtable body = Answer(Table("ok", 1));
		Assert.Equal("guild.manage_apply", body["messageType"]);
		Assert.Equal("p7", body["apply_player_id"]);
		Assert.Equal(1.0, System.Convert.ToDouble(body["is_approve"]));
		Assert.Empty(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
		string notice = Assert.Single(ChatSent());
		UIChatGuildNewMember extra = Assert.IsType<UIChatGuildNewMember>(UIChatMessage.UnpackJsonMessage(notice.Substring("NORMAL g1 ".Length)).extraObject);
		Assert.Equal("Seven", extra.guildMemberName);
		Assert.Equal("p7", extra.guildMemberId);
		Assert.Null(EngineHost.LastException);
	}

	// A full guild takes nobody, but its officers may still turn applicants down; a plain member
	// can do neither.
	[Fact]
	public void AFullGuildCannotApproveAndAPlainMemberCannotManageApplications()
	{
		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(2, Table("p1", Person("knight", Officer, 1), "p2", Person("Lead", Leader, 0)), Table("p7", Applicant("Seven"))));
		SocialScreens.Press(page, "ApplicationsButton");
		UIGuildApplicationItem seven = Assert.Single(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
		Assert.False(seven.approveButton.isEnabled);
		Assert.True(seven.rejectButton.isEnabled);
		Assert.True(page.rejectAllButton.isEnabled);

		SocialScreens.Press(page, "CloseApplication");
		Answer(Table("guild", Table("guild_info", GuildInfo(20, Table("p1", Person("knight", Member, 1), "p2", Person("Lead", Leader, 0)), Table("p7", Applicant("Seven"))))));
		SocialScreens.Press(page, "ApplicationsButton");
		seven = Assert.Single(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
		Assert.False(seven.approveButton.isEnabled);
		Assert.False(seven.rejectButton.isEnabled);
		Assert.False(page.rejectAllButton.isEnabled);
		Assert.Null(EngineHost.LastException);
	}

	// Members show online first, higher ranks first; only a lower rank (or oneself) can be opened,
	// and what may be done to them depends on both ranks.
	[Fact]
	public void TheMemberListOrdersByPresenceAndRankAndOffersOnlyWhatTheRankAllows()
	{
		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(20, Table("p1", Person("knight", Leader, 1), "p2", Person("Offi", Officer, 0),
			"p3", Person("Mem", Member, 1), "p4", Person("Away", Member, 0))));
		SocialScreens.Press(page, "MemberButton");
		List<UIGuildMemberItem> rows = Rows<UIGuildMemberItem>(page.guildMemberGrid);
		Assert.Equal(new[] { "knight", "Mem", "Offi", "Away" }, rows.ConvertAll(r => r.nameLabel.text).ToArray());
		Assert.True(rows.TrueForAll(r => r.visitButton.isEnabled));

		System.Func<UIGuildMemberItem, string> shown = r =>
		{
			page.Message(r.visitButton.gameObject);
			List<string> buttons = new List<string>();
			foreach (UIButton b in new[] { r.quitButton, r.kickButton, r.demoteButton, r.promoteOfficerButton, r.promoteMemberButton })
				if (b.gameObject.activeSelf)
					buttons.Add(b.name);
			return string.Join(",", buttons);
		};
		Assert.Equal("QuitButton", shown(rows[0]));
		Assert.Equal("KickButton,PromoteMemberButton", shown(rows[1]));
		Assert.False(rows[0].buttonsFiled.activeSelf);
		Assert.Equal("DemoteButton,PromoteOfficerButton", shown(rows[2]));

		// As an officer: members can only be kicked; the leader and other officers are out of reach.
		SocialScreens.Press(page, "CloseMember");
		Answer(Table("guild", Table("guild_info", GuildInfo(20, Table("p1", Person("knight", Officer, 1), "p2", Person("Offi", Officer, 0),
			"p3", Person("Mem", Member, 1), "p5", Person("Lead", Leader, 1))))));
		SocialScreens.Press(page, "MemberButton");
		rows = Rows<UIGuildMemberItem>(page.guildMemberGrid);
		Assert.Equal(new[] { "Lead", "knight", "Mem", "Offi" }, rows.ConvertAll(r => r.nameLabel.text).ToArray());
		Assert.Equal(new[] { false, true, true, false }, rows.ConvertAll(r => r.visitButton.isEnabled).ToArray());
		Assert.Equal("KickButton", shown(rows[2]));

		page.KickMember(rows[2].gameObject);
		Hashtable body = Answer(Table("ok", 1));
		Assert.Equal("guild.kick_player", body["messageType"]);
		Assert.Equal(new[] { "Lead", "knight", "Offi" }, Rows<UIGuildMemberItem>(page.guildMemberGrid).ConvertAll(r => r.nameLabel.text).ToArray());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AMemberLeavesTheGuildAfterConfirmingAndIsBackInTown()
	{
		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(20, Table("p1", Person("knight", Member, 1), "p2", Person("Lead", Leader, 0))));
		ChatSent();
		SocialScreens.Press(page, "QuitButton");
		Assert.Equal(new[] { L("IDS_GUILD_MANAGEMENT_QUIT_WARNING") }, SocialScreens.Boxes());
		Ok();
		Assert.Equal("guild.leave_guild", Answer(Table("ok", 1))["messageType"]);
		Assert.False(GuildManager.Instance.IsHaveGuild());
		Assert.Equal("TownHUD", UIManager.Instance.CurrentOpenNodeName);
		Assert.False(page.gameObject.activeSelf);
		UIChatMessage notice = UIChatMessage.UnpackJsonMessage(Assert.Single(ChatSent()).Substring("NORMAL g1 ".Length));
		Assert.Equal("p1", Assert.IsType<UIChatGuildLeaveMember>(notice.extraObject).guildMemberId);
		Assert.Null(EngineHost.LastException);
	}

	// A leader with members must hand the guild on first: only the notice shows.
	[Fact]
	public void ALeaderWithMembersIsToldToHandTheGuildOnAndNothingIsSent()
	{
		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(20, Table("p1", Person("knight", Leader, 1), "p2", Person("Mem", Member, 0))));
		SocialScreens.Press(page, "QuitButton");
		Assert.Equal(new[] { L("IDS_GUILD_MANAGEMENT_LEADER_IF_QUIT") }, SocialScreens.Boxes());
		Ok();
		Assert.Equal(0, Pending);
		Assert.True(GuildManager.Instance.IsHaveGuild());
		Assert.Null(EngineHost.LastException);
	}

	// A refused application shows the server's error and leaves the guild open to apply to; a reload
	// of the guild's page that says the player is in no guild any more makes the client forget it.
	[Fact]
	public void ARefusedApplicationLeavesTheRowAppliableAndAReloadOutOfTheGuildForgetsIt()
	{
		Town();
		UIGuild guild = OpenList(Entry("g1", "Owls", 3, 20));
		UIGuildItem owls = Assert.Single(Rows<UIGuildItem>(guild.addGuildGrid));
		owls.Message(owls.applyButton.gameObject);
		Ok();
		Answer(null, null, 1250);
		Assert.Single(SocialScreens.Boxes());
		Assert.True(owls.applyButton.isEnabled);
		Assert.Equal(L("IDS_GUILD_MANAGEMENT_APPLY"), owls.applyButton.transform.FindChild("ApplyButtonLabel").GetComponent<UILabel>().text);

		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(20, Table("p1", Person("knight", Member, 1), "p2", Person("Lead", Leader, 1))));
		SocialScreens.Press(page, "MemberButton");
		SocialScreens.Press(page, "CloseMember");
		Answer(null, null, 1261);
		Assert.Single(SocialScreens.Boxes());
		Assert.False(GuildManager.Instance.IsHaveGuild());
		Assert.Null(EngineHost.LastException);
	}

	// A tapped applicant's details cover the page, which comes back when they close; a failed
	// request shows the error and leaves the page as it was.
	[Fact]
	public void AnApplicantsDetailsCoverThePageUntilClosedAndAFailedLookupLeavesThePage()
	{
		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(20, Table("p1", Person("knight", Officer, 1)), Table("p7", Applicant("Seven"))));
		SocialScreens.PlayerDetailPrefab();
		SocialScreens.Press(page, "ApplicationsButton");
		UIGuildApplicationItem seven = Assert.Single(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
		page.ClickPlayerItem(seven.gameObject);
		Hashtable body = Answer(SocialScreens.PlayerInfo("Seven", "paladin", 12));
		Assert.Equal("p7", body["user_player_id"]);
		UIPlayerDetail detail = page.GetComponentInChildren<UIPlayerDetail>();
		Assert.Equal("Seven", detail.transform.FindChild("RolesPanel/Container/BG/Top/PlayerNameLabel").GetComponent<UILabel>().text);
		Assert.False(page.BG.activeSelf);
		Assert.False(page.Contents.activeSelf);
		SocialScreens.Press(detail, "Close");
		Assert.False(detail.gameObject.activeSelf);
		Assert.True(page.Contents.activeSelf);

		page.ClickPlayerItem(seven.gameObject);
		Answer(null, null, 1001);
		Assert.Single(SocialScreens.Boxes());
		Assert.False(detail.gameObject.activeSelf);
		Assert.True(page.Contents.activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	// Making an officer the leader asks first; the reply's roles then apply to everyone, the
	// former leader included, who can no longer manage the new leader.
	[Fact]
	public void HandingTheLeadershipToAnOfficerAsksFirstAndLeavesTheFormerLeaderAnOfficer()
	{
		Town();
		UIGuildInfoPage page = OpenPage(GuildInfo(20, Table("p1", Person("knight", Leader, 1), "p2", Person("Offi", Officer, 1))));
		ChatSent();
		SocialScreens.Press(page, "MemberButton");
		UIGuildMemberItem offi = Rows<UIGuildMemberItem>(page.guildMemberGrid)[1];
		page.PromoteMember(offi.gameObject);
		Assert.Equal(new[] { string.Format(L("IDS_GUILD_PROMOTION_TO_LEADER"), "Offi") }, SocialScreens.Boxes());
		Assert.Equal(0, Pending);
		Ok();
		Hashtable body = Answer(Table("members", Table("p1", Table("role", Officer), "p2", Table("role", Leader))));
		Assert.Equal("guild.change_role", body["messageType"]);
		Assert.Equal("p2", body["member_id"]);
		Assert.Equal("promote", body["action"]);
		Assert.Equal(Officer, GuildManager.Instance.role);
		// The rows keep their places until the page reloads.
		List<UIGuildMemberItem> rows = Rows<UIGuildMemberItem>(page.guildMemberGrid);
		Assert.Equal(new[] { L("IDS_GUILD_RANK_800"), L("IDS_GUILD_RANK_1000") }, rows.ConvertAll(r => r.guildPositionLabel.text).ToArray());
		Assert.False(rows[1].visitButton.isEnabled);
		UIChatMessage notice = UIChatMessage.UnpackJsonMessage(Assert.Single(ChatSent()).Substring("NORMAL g1 ".Length));
		Assert.Equal(string.Format(L("IDS_GUILD_MANAGEMENT_LEADER_TRANSFER"), "knight", "Offi"), Assert.IsType<UIChatGuildRoleChange>(notice.extraObject).guildMsg);
		Assert.Null(EngineHost.LastException);
	}
}
