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
	/// <summary>A warrior signed in to the stand-ins in the host's world (its town HUD, currency bar, message boxes and social screens).</summary>
	public static ServerWorld World()
	{
		ServerWorld world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, () =>
		{
			// Fresh UI events and receive pop-ups: those of earlier tests keep their listeners and items.
			typeof(SingletonPtr<UIEventManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(SingletonPtr<ReceiveItemsManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// The host's UI root again, its screens fresh.
			Object.DestroyImmediate(UIManager.Instance.gameObject);
			EngineHost.BeginBuild();
			Host.Scenes.BuildUIRoot();
			EngineHost.EndBuild();
		});
		// The chat service (started with the account's data) in the world room, as in town; the frames
		// at the game's pace, since the chat client counts frames between its connection checks: a
		// first connection that fails is tried again only after 300, then 600 more frames.
		System.DateTime until = System.DateTime.Now.AddSeconds(60);
		while (!world.Servers.Chat.Members(PlayerAccountManager.Instance.accountInfo.curWorldChatRoom).Contains(Me))
		{
			if (System.DateTime.Now > until)
				throw new Xunit.Sdk.XunitException("not in time: the world chat room");
			EngineHost.Step(0.033f);
			System.Threading.Thread.Sleep(33);
		}
		return world;
	}

	/// <summary>Steps frames until done() holds, failing the test after a minute (a chat room joined
	/// after a failed first connection waits for the client's second connection check).</summary>
	public static void Until(System.Func<bool> done, string what)
	{
		if (!ServerWorld.StepUntil(done, 60000))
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

	/// <summary>A button of a screen pressed: the screen gets Message_&lt;button name&gt;.</summary>
	public static void Press(UINodeDelegate screen, string button)
	{
		screen.Message(new GameObject(button));
	}

	// ---- UIChat ----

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
