using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using Xunit;

// The guild screens: the town HUD's guild button asks for the player's guild and opens the guild list
// (UIGuild: recommended guilds, search, apply, create) without one, or the guild's page
// (UIGuildInfoPage: info, applications, members, leave) with one.
public class UIGuildTests
{
	/// <summary>
	/// The rank numbers that GuildManager.Instance.role and the server's guild "role" field hold;
	/// the tests compare against these rather than against literals.
	/// </summary>
	const int Leader = 9, Officer = 8, Member = 7;

	static ServerWorld Town()
	{
		// Each test disposes the returned world in a using block, so no server state carries over
		// into the next test.
		return SocialScreens.World();
	}

	/// <summary>Without a guild: the guild button opens the list on the recommended guilds.</summary>
	static UIGuild OpenList()
	{
		// The HUD's guild button starts the request for the player's guild; the list opens because
		// the player has none.
		SocialScreens.Hud("guild_button");
		UIGuild guild = UIManager.Instance._uiNodeRoot.FindChild("UIGuild").GetComponent<UIGuild>();
		// The indicator only reads the recommended text once the list reply has been handled, so
		// rows read after this come from the server.
		SocialScreens.Until(() => guild.indicateLabel.text == L("IDS_GUILD_MANAGEMENT_RECOMMENDED"), "the recommended guilds");
		return guild;
	}

	/// <summary>With a guild: the guild button opens its page, which loads it again.</summary>
	static UIGuildInfoPage OpenPage()
	{
		SocialScreens.Hud("guild_button");
		UIGuildInfoPage page = UIManager.Instance._uiNodeRoot.FindChild("UIGuildInfo").GetComponent<UIGuildInfoPage>();
		// A non-empty guild name is taken as the sign that the get_guild reply has filled the
		// page.
		SocialScreens.Until(() => page.guildNameLabel.text != string.Empty, "the guild's page");
		return page;
	}

	/// <summary>A page's panel closed: the page loads the guild again.</summary>
	static void Reload(ServerWorld world, UIGuildInfoPage page, string close)
	{
		// The request count is read before the press, so the wait below only passes on a get_guild
		// sent by this close.
		int asked = SocialScreens.Sent(world, "guild.get_guild");
		SocialScreens.Press(page, close);
		SocialScreens.Until(() => SocialScreens.Sent(world, "guild.get_guild") > asked, "the reload");
		// The count only proves that the request left. This runs 200 steps with a condition that
		// never holds, so the reply has time to come back and redraw the panels before the caller
		// reads them.
		ServerWorld.StepUntil(() => false, 200);
	}

	/// <summary>
	/// Rows come in the grid's child order; inactive children are skipped because the screens hide
	/// rows instead of destroying them.
	/// </summary>
	static List<T> Rows<T>(Component grid) where T : Component
	{
		List<T> rows = new List<T>();
		foreach (Transform row in grid.transform)
			if (row.gameObject.activeSelf)
				rows.Add(row.GetComponent<T>());
		return rows;
	}

	/// <summary>The newest message box's OK.</summary>
	static void Ok()
	{
		// The last box in child order is treated as the newest; with no box open this throws.
		UIMessageBox[] boxes = MessageBoxCamera.Instance.GetComponentsInChildren<UIMessageBox>();
		boxes[boxes.Length - 1].OnClickOK();
	}

	static string L(string id)
	{
		// Every expected text goes through the localization table, so the asserts hold whatever
		// wording the table carries.
		return Localization.instance.Get(id);
	}

	static void Set(ServerWorld world, JsonObject player, string key, JsonNode value)
	{
		// The guild's info is edited inside the given player's own "guild" node, e.g. Set(world,
		// bats, "max_size", 1) caps the guild that bats leads.
		lock (world.Servers.Data.Lock)
			player["guild"]["info"][key] = value;
	}

	// A full guild takes no application; one that filled up after the list came refuses it, and the row
	// stays open to apply. The search field lists guilds by name.
	[Fact]
	public void WithoutAGuildTheGuildButtonListsGuildsToApplyToOrSearchFor()
	{
		using (ServerWorld world = Town())
		{
			JsonObject owls = SocialScreens.Other(world, "Lead", "paladin", 20, 1000, 5000), bats = SocialScreens.Other(world, "Bat", "mage", 20, 1000, 5000),
				wolves = SocialScreens.Other(world, "Wolf", "mage", 20, 1000, 5000);
			string owlery = SocialScreens.Guild(world, owls, "Owlery");
			SocialScreens.Guild(world, bats, "Batcave");
			SocialScreens.Guild(world, wolves, "Wolfden");
			// With its leader as its only member, a cap of 1 makes Batcave full before the list is
			// fetched.
			Set(world, bats, "max_size", 1);
			UIGuild guild = OpenList();
			List<UIGuildItem> rows = Rows<UIGuildItem>(guild.addGuildGrid);
			System.Func<string, UIGuildItem> row = name => rows.Find(r => r.nameLabel.text.StartsWith(name));
			// The name label carries the member count, green while there is room (1/30) and red
			// when full (1/1); the full guild is expected last in the list.
			Assert.Equal("Owlery[00ff00](1/30)[-]", row("Owlery").nameLabel.text);
			Assert.Equal("Batcave[ff0000](1/1)[-]", rows.Last().nameLabel.text);
			Assert.True(row("Owlery").applyButton.isEnabled);
			// Apply is only enabled on a row whose guild has room.
			Assert.False(row("Batcave").applyButton.isEnabled);

			// Tapping apply first shows a warning box; OK in Ok() is what sends the application.
			row("Owlery").Message(row("Owlery").applyButton.gameObject);
			Assert.Equal(new[] { L("IDS_GUILD_MANAGEMENT_APPLY_WARNING") }, SocialScreens.Boxes());
			Ok();
			// Once the server accepts, the row locks its button and shows the applied text and an
			// expiry time.
			SocialScreens.Until(() => !row("Owlery").applyButton.isEnabled, "the application");
			Assert.Equal(L("IDS_GUILD_MANAGEMENT_APLLIED"), row("Owlery").applyButton.transform.FindChild("ApplyButtonLabel").GetComponent<UILabel>().text);
			Assert.NotEqual(string.Empty, row("Owlery").expireTimeLabel.text);
			lock (world.Servers.Data.Lock)
				Assert.NotNull(world.Player["guild"]["apply_info"][owlery]);

			// Wolfden fills up after the list was drawn, so its row still offers apply and the
			// server's refusal is what the next steps check.
			Set(world, wolves, "max_size", 1);
			row("Wolfden").Message(row("Wolfden").applyButton.gameObject);
			Ok();
			SocialScreens.Until(() => SocialScreens.Boxes().Count == 1, "the refusal");
			// The refused row is left open, with its apply label restored.
			Assert.True(row("Wolfden").applyButton.isEnabled);
			Assert.Equal(L("IDS_GUILD_MANAGEMENT_APPLY"), row("Wolfden").applyButton.transform.FindChild("ApplyButtonLabel").GetComponent<UILabel>().text);
			Ok();

			// A search lists the guilds whose names hold the text, or says there is none; the same query is not sent twice.
			guild.searchInput.value = "bat";
			// The lowercase "bat" finds "Batcave", so the search ignores case.
			SocialScreens.Press(guild, "SearchButton");
			SocialScreens.Until(() => guild.indicateLabel.text == L("IDS_SEARCH_RESULT"), "the search");
			Assert.Equal("Batcave[ff0000](1/1)[-]", Assert.Single(Rows<UIGuildItem>(guild.addGuildGrid)).nameLabel.text);
			// Pressing search again with the same text sends no new request, which is why the
			// count stays at 1.
			SocialScreens.Press(guild, "SearchButton");
			Assert.Equal(1, SocialScreens.Sent(world, "guild.search_guild"));
			guild.searchInput.value = "Zzz";
			SocialScreens.Press(guild, "SearchButton");
			// A search with no match clears the grid and shows the no-such-guild hint.
			SocialScreens.Until(() => guild.hintLabel.text == L("IDS_GUILD_NO_SUCH_GUILD"), "the empty search");
			Assert.Empty(Rows<UIGuildItem>(guild.addGuildGrid));
			Assert.Null(EngineHost.LastException);
		}
	}

	[Fact]
	public void AGuildCreatedFromTheCreateTabOpensItsPageAndJoinsItsChatRoom()
	{
		using (ServerWorld world = Town())
		{
			// Grow's first argument is the role's level; 10 meets the creation note's required
			// level, while the next test's 9 falls one short.
			SocialScreens.Grow(world, 10, 1000, 6000);
			UIGuild guild = OpenList();
			guild.createGuildTabButton.SendMessage("OnClick");
			Assert.True(guild.createGuildContainer.activeSelf);
			guild.guildNameInput.value = "Owlery";
			guild.guildIntroInput.value = "Hoot";
			SocialScreens.Press(guild, "CreateButton");
			UIGuildInfoPage page = UIManager.Instance._uiNodeRoot.FindChild("UIGuildInfo").GetComponent<UIGuildInfoPage>();
			// Creating swaps the list for the new guild's page; the wait ends when the page shows
			// the new name.
			SocialScreens.Until(() => page.guildNameLabel.text == "Owlery", "the guild's page");

			Assert.Contains(L("IDS_GUILD_CREATE_SUCCESS"), SocialScreens.Boxes());
			Assert.False(guild.gameObject.activeSelf);
			Assert.Equal("Hoot", page.guildMessageInput.value);
			// The creator is the only member, against a default cap of 30.
			Assert.Equal(string.Format(L("IDS_GUILD_MANAGEMENT_MEMBERS"), "1", "30"), page.guildMemberNumLabel.text);
			Assert.Equal(Leader, GuildManager.Instance.role);
			Assert.Equal(1000, PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc);
			// The guild id names the guild's chat room, so joining it is checked on the chat
			// server under that id.
			string id = PlayerAccountManager.Instance.accountInfo.guildId;
			SocialScreens.Until(() => world.Servers.Chat.Members(id).Contains(SocialScreens.Me), "the guild's room");
			// the intro's return key sends it
			page.guildMessageInput.value = "Hoot hoot";
			// Submit acts as the return key on the intro field; the new intro must reach the
			// server's guild info.
			page.guildMessageInput.Submit();
			SocialScreens.Until(() => { lock (world.Servers.Data.Lock) return (string)world.Player["guild"]["info"]["intro"] == "Hoot hoot"; }, "the new intro");
			Assert.Null(EngineHost.LastException);
		}
	}

	// The name must have the table's length (6 to 12 here), letters and digits only, no bad word; the
	// role must reach the level and power score asked for; the intro must fit. Each refusal shows why.
	[Fact]
	public void ACreationThatBreaksARuleIsRefusedOnTheFormWithoutAsking()
	{
		using (ServerWorld world = Town())
		{
			SocialScreens.Grow(world, 9, 1000, 6000);
			UIGuild guild = OpenList();
			guild.createGuildTabButton.SendMessage("OnClick");
			// One message covers every name rule, formatted with the 6 to 12 length range.
			string special = string.Format(L("IDS_CONTAIN_SPECIAL_CHARACTERS"), 6, 12);
			// The cases cover empty, 5 letters, 13 letters, a space, and a bad word with digits.
			// The valid "Owlery" then fails on the role's level, and the error it shows is the
			// note's own text.
			foreach (string[] c in new[] {
				new[] { "", L("IDS_GUILD_MANAGEMENT_NAME_INPUT") }, new[] { "Owls1", special }, new[] { "Owlsowlsowlso", special },
				new[] { "Owl ery", special }, new[] { "damn12", special }, new[] { "Owlery", guild.guildNoteLabel.text } })
			{
				// The error is hidden before each press, so seeing it active proves that this
				// press raised it.
				guild.HideErrMsg();
				guild.guildNameInput.value = c[0];
				SocialScreens.Press(guild, "CreateButton");
				Assert.True(guild.errMsgObj.activeSelf);
				Assert.Equal(c[1], guild.errMsgLabel.text);
			}
			// In the note, the unmet level 10 is red and the met score of 1000 green.
			Assert.StartsWith(string.Format(L("IDS_GUILD_MANAGEMENT_NOTE_CONTENT"), "[ff0000]" + L("IDS_GUILD_MEMBER_LV") + "10[-]", "[00ff00]1000[-]"), guild.guildNoteLabel.text);

			// The level is raised on the client only, so the check passes the level rule and
			// reaches the intro's length rule.
			PlayerAccountManager.Instance.accountInfo.curRoleInfo.level = 10;
			// 141 characters is one over the 140 limit; the counter turns red as "141/140".
			guild.guildIntroInput.value = new string('o', 141);
			Assert.Equal(UIUtils.GetRedString("141/140"), guild.guildIntroLengthLabel.text);
			SocialScreens.Press(guild, "CreateButton");
			Assert.Equal(L("IDS_GUILD_DES_TOO_LONG"), guild.errMsgLabel.text);
			// No create_guild request was sent for any case above; every refusal happened on the
			// form.
			Assert.Equal(0, SocialScreens.Sent(world, "guild.create_guild"));
			Assert.Null(EngineHost.LastException);
		}
	}

	// A full guild takes nobody, but its officers may still turn applicants down; with room, the
	// approved applicant joins and the guild is told.
	[Fact]
	public void ALeaderTurnsDownOrAcceptsApplicationsAsTheGuildHasRoom()
	{
		using (ServerWorld world = Town())
		{
			string id = SocialScreens.LeadGuild(world, "Owlery");
			JsonObject seven = SocialScreens.Other(world, "Seven", "paladin", 12), eight = SocialScreens.Other(world, "Eight");
			foreach (JsonObject applicant in new[] { seven, eight })
				SocialScreens.Act(world, applicant, "guild.apply_guild", new JsonObject { ["guild_id"] = id });
			// A cap of 1 makes the guild full with only its leader in it.
			Set(world, world.Player, "max_size", 1);
			UIGuildInfoPage page = OpenPage();
			Assert.True(page.applicationTip.activeSelf);
			SocialScreens.Press(page, "ApplicationsButton");
			List<UIGuildApplicationItem> rows = Rows<UIGuildApplicationItem>(page.guildApplicationGrid);
			Assert.Equal(new[] { "Eight", "Seven" }, rows.ConvertAll(r => r.playerNameLabel.text).OrderBy(n => n).ToArray());
			// While full, approve is disabled on every row but reject stays available.
			Assert.True(rows.TrueForAll(r => !r.approveButton.isEnabled && r.rejectButton.isEnabled));
			UIGuildApplicationItem eightRow = rows.Find(r => r.playerNameLabel.text == "Eight");
			page.Message(eightRow.rejectButton.gameObject);
			SocialScreens.Until(() => !eightRow.gameObject.activeSelf, "the refusal");

			// The cap is raised on the server; the page only learns of it after the reload that
			// closing the panel triggers.
			Set(world, world.Player, "max_size", 30);
			Reload(world, page, "CloseApplication");
			SocialScreens.Press(page, "ApplicationsButton");
			// Only Seven is left, since Eight's application was rejected.
			UIGuildApplicationItem sevenRow = Assert.Single(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
			page.Message(sevenRow.approveButton.gameObject);
			SocialScreens.Until(() => !sevenRow.gameObject.activeSelf, "the approval");
			lock (world.Servers.Data.Lock)
			{
				Assert.Equal(id, (string)seven["game_info"]["guild_id"]);
				// A rejection removes the application from the applicant's own record.
				Assert.Empty(eight["guild"]["apply_info"].AsObject());
			}
			// Lines the chat server received from this player as NORMAL messages into the guild's
			// room, which is named by the guild id.
			string prefix = SocialScreens.Me + ": NORMAL " + id + " ";
			SocialScreens.Until(() => world.Servers.Chat.Received.Any(l => l.StartsWith(prefix) && l.Contains("Seven")), "the announcement");
			// The announcement's body after the prefix unpacks to a message whose extra object
			// names the new member.
			UIChatMessage notice = UIChatMessage.UnpackJsonMessage(world.Servers.Chat.Received.Last(l => l.StartsWith(prefix)).Substring(prefix.Length));
			Assert.Equal((string)seven["player_id"], Assert.IsType<UIChatGuildNewMember>(notice.extraObject).guildMemberId);
			Assert.Null(EngineHost.LastException);
		}
	}

	// Members show online first (connected to the chat server), higher ranks first; only a lower rank
	// (or oneself) can be opened, and what may be done to them depends on both ranks.
	[Fact]
	public void TheMemberListOrdersByPresenceAndRankAndOffersOnlyWhatTheRankAllows()
	{
		using (ServerWorld world = Town())
		using (System.Net.Sockets.TcpClient memSocket = new System.Net.Sockets.TcpClient())
		{
			SocialScreens.LeadGuild(world, "Owlery");
			JsonObject offi = SocialScreens.Other(world, "Offi"), mem = SocialScreens.Other(world, "Mem"), away = SocialScreens.Other(world, "Away");
			// The true flag admits Offi as an officer; Mem and Away join as plain members.
			SocialScreens.Admit(world, offi, true);
			SocialScreens.Admit(world, mem);
			SocialScreens.Admit(world, away);
			// Only Mem connects to the chat server, so Mem counts as online and Away does not.
			world.Servers.Chat.Connect(memSocket, (string)mem["session"]);
			SocialScreens.Until(() => world.Servers.Chat.Connected((string)mem["player_id"]), "Mem online");
			UIGuildInfoPage page = OpenPage();
			SocialScreens.Press(page, "MemberButton");
			List<UIGuildMemberItem> rows = Rows<UIGuildMemberItem>(page.guildMemberGrid);
			string me = PlayerAccountManager.Instance.accountInfo.nickName;
			// Expected order: the leader (online), then online Mem ahead of the higher-ranked but
			// offline Offi, then Away.
			Assert.Equal(new[] { me, "Mem", "Offi", "Away" }, rows.ConvertAll(r => r.nameLabel.text).ToArray());

			// Opens a row's actions by its visit button and lists which action buttons are
			// visible.
			System.Func<UIGuildMemberItem, string> shown = r =>
			{
				page.Message(r.visitButton.gameObject);
				return string.Join(",", new[] { r.quitButton, r.kickButton, r.demoteButton, r.promoteOfficerButton, r.promoteMemberButton }
					.Where(b => b.gameObject.activeSelf).Select(b => b.name));
			};
			Assert.Equal("QuitButton", shown(rows[0]));
			Assert.Equal("KickButton,PromoteMemberButton", shown(rows[1]));
			// Opening Mem's row leaves the player's own row with its buttons closed.
			Assert.False(rows[0].buttonsFiled.activeSelf);
			// The leader may demote Offi or make Offi leader.
			Assert.Equal("DemoteButton,PromoteOfficerButton", shown(rows[2]));

			page.Message(rows[1].visitButton.gameObject);
			rows[1].kickButton.SendMessage("OnClick");
			// The kick removes Mem's row, leaving three.
			SocialScreens.Until(() => Rows<UIGuildMemberItem>(page.guildMemberGrid).Count == 3, "the kick");
			lock (world.Servers.Data.Lock)
				Assert.Equal(string.Empty, (string)mem["game_info"]["guild_id"]);
			// The kicked member gets a notice mail.
			Assert.NotNull(SocialScreens.MailOf(world, mem, "notice"));
			Assert.Null(EngineHost.LastException);
		}
	}

	// A leader with members must hand the guild on first: only the notice shows. Made leader, an
	// officer's reply roles apply to everyone; the former leader, now an officer, may leave.
	[Fact]
	public void ALeaderHandsTheGuildToAnOfficerBeforeLeavingAndIsBackInTown()
	{
		using (ServerWorld world = Town())
		{
			string id = SocialScreens.LeadGuild(world, "Owlery");
			JsonObject offi = SocialScreens.Other(world, "Offi");
			SocialScreens.Admit(world, offi, true);
			UIGuildInfoPage page = OpenPage();
			// With an officer in the guild, the leader's quit only shows the notice, and no leave
			// request is sent.
			SocialScreens.Press(page, "QuitButton");
			Assert.Equal(new[] { L("IDS_GUILD_MANAGEMENT_LEADER_IF_QUIT") }, SocialScreens.Boxes());
			Ok();
			Assert.Equal(0, SocialScreens.Sent(world, "guild.leave_guild"));

			SocialScreens.Press(page, "MemberButton");
			UIGuildMemberItem offiRow = Rows<UIGuildMemberItem>(page.guildMemberGrid).Find(r => r.nameLabel.text == "Offi");
			// Promoting an officer asks to hand over the leadership, and OK confirms it.
			page.PromoteMember(offiRow.gameObject);
			Assert.Equal(string.Format(L("IDS_GUILD_PROMOTION_TO_LEADER"), "Offi"), SocialScreens.Boxes().Last());
			Ok();
			// The player's own rank drops to officer once the server's reply is handled.
			SocialScreens.Until(() => GuildManager.Instance.role == Officer, "the new ranks");
			Assert.Equal(L("IDS_GUILD_RANK_1000"), offiRow.guildPositionLabel.text);
			// Offi now outranks the player, so that row can no longer be opened.
			Assert.False(offiRow.visitButton.isEnabled);
			string prefix = SocialScreens.Me + ": NORMAL " + id + " ";
			SocialScreens.Until(() => world.Servers.Chat.Received.Any(l => l.StartsWith(prefix) && l.Contains("Offi")), "the announcement");

			// The reload brings the new ranks into the page, which lets the next quit go through.
			Reload(world, page, "CloseMember");
			Assert.Null(EngineHost.LastException);
			SocialScreens.Press(page, "QuitButton");
			Ok();
			SocialScreens.Until(() => !GuildManager.Instance.IsHaveGuild(), "the leave");
			// Leaving closes the guild page and returns to the town HUD.
			Assert.Equal("TownHUD", UIManager.Instance.CurrentOpenNodeName);
			lock (world.Servers.Data.Lock)
				Assert.Equal(Leader, EdgeGame.Num(offi["guild"].AsObject(), "role"));
		}
	}

	// A plain member can manage no application; removed from the guild, the page's next reload is
	// refused and the client forgets the guild.
	[Fact]
	public void AMemberCannotManageApplicationsAndAReloadAfterAKickForgetsTheGuild()
	{
		using (ServerWorld world = Town())
		{
			JsonObject lead = SocialScreens.Other(world, "Lead", "paladin", 20, 1000, 5000);
			string id = SocialScreens.Guild(world, lead, "Owlery");
			// The player joins Lead's guild as a plain member.
			SocialScreens.JoinGuild(world, lead);
			SocialScreens.Act(world, SocialScreens.Other(world, "Seven"), "guild.apply_guild", new JsonObject { ["guild_id"] = id });
			UIGuildInfoPage page = OpenPage();
			SocialScreens.Press(page, "ApplicationsButton");
			UIGuildApplicationItem seven = Assert.Single(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
			// A plain member gets no approve, reject or reject-all.
			Assert.False(seven.approveButton.isEnabled);
			Assert.False(seven.rejectButton.isEnabled);
			Assert.False(page.rejectAllButton.isEnabled);

			// The kick happens on the server while the page is still open.
			SocialScreens.Act(world, lead, "guild.kick_player", new JsonObject { ["kick_player_id"] = SocialScreens.Me });
			// Closing the panel reloads the guild; the server refuses, and the client drops the
			// guild and shows one box.
			SocialScreens.Press(page, "CloseApplication");
			SocialScreens.Until(() => !GuildManager.Instance.IsHaveGuild(), "the refused reload");
			Assert.Single(SocialScreens.Boxes());
			Assert.Null(EngineHost.LastException);
		}
	}

	// A tapped applicant's details (account.get_player_info) cover the page, which comes back when they
	// close; a failed lookup shows the error and leaves the page as it was.
	[Fact]
	public void AnApplicantsDetailsCoverThePageUntilClosedAndAFailedLookupLeavesThePage()
	{
		using (ServerWorld world = Town())
		{
			string id = SocialScreens.LeadGuild(world, "Owlery");
			JsonObject seven = SocialScreens.Other(world, "Seven", "paladin", 12);
			SocialScreens.Act(world, seven, "guild.apply_guild", new JsonObject { ["guild_id"] = id });
			UIGuildInfoPage page = OpenPage();
			SocialScreens.Press(page, "ApplicationsButton");
			UIGuildApplicationItem row = Assert.Single(Rows<UIGuildApplicationItem>(page.guildApplicationGrid));
			// Tapping the applicant asks the server for the player's details; the page's contents
			// hide when they arrive.
			page.ClickPlayerItem(row.gameObject);
			SocialScreens.Until(() => !page.Contents.activeSelf, "the details");
			UIPlayerDetail detail = page.GetComponentInChildren<UIPlayerDetail>();
			Assert.Equal("Seven", detail.transform.FindChild("RolesPanel/Container/BG/Top/PlayerNameLabel").GetComponent<UILabel>().text);
			// The page's background hides with its contents, so the details cover the whole page.
			Assert.False(page.BG.activeSelf);
			SocialScreens.Press(detail, "Close");
			Assert.False(detail.gameObject.activeSelf);
			Assert.True(page.Contents.activeSelf);

			// The applicant's account is gone: the lookup is refused.
			lock (world.Servers.Data.Lock)
				world.Servers.Data.Accounts.Remove(world.Servers.Data.Accounts.First(a => a["players"]?[ServerWorld.ServerName] == seven));
			page.ClickPlayerItem(row.gameObject);
			SocialScreens.Until(() => SocialScreens.Boxes().Count == 1, "the refusal");
			// After the refusal the details stay closed and the page's contents stay shown.
			Assert.False(detail.gameObject.activeSelf);
			Assert.True(page.Contents.activeSelf);
			Assert.Null(EngineHost.LastException);
		}
	}
}
