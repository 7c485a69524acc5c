using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static SocialEdge;

// Chat from the connection to the screen: the serverpost reply names the chat server, the account info
// reply starts the chat service, SydanoChatCore connects over TLS, identifies and joins the world room;
// the chat screen sends what the player types and shows what the room's members say (the server
// echoes the player's own lines too).
public class UIChatTests : IDisposable
{
	readonly List<TcpClient> _others = new List<TcpClient>();

	public void Dispose()
	{
		foreach (TcpClient c in _others)
			c.Close();
		SydanoChatCore core = SydanoChatCore.Instance;
		core.StopChatService();
		// The chat send thread waits for this event only; the core itself never sets it.
		((EventWaitHandle)typeof(SydanoChatCore).GetField("_exitEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(core)).Set();
		EngineHost.Reset();
	}

	static bool StepUntil(Func<bool> done)
	{
		DateTime until = DateTime.Now.AddSeconds(10);
		while (!done())
		{
			if (DateTime.Now > until)
				return false;
			Frame();
			Thread.Sleep(2);
		}
		return true;
	}

	/// <summary>The serverpost reply (from the bundle host on loopback) that points the chat client at the port.</summary>
	static void ServerPost(int chatPort)
	{
		using (LoopbackServer host = new LoopbackServer(path => path.EndsWith("serverpost.json") ? LoopbackServer.Text(
			"{\"targetConfig\":\"t\",\"data_mod_ver\":\"1\",\"configs\":{\"t\":{\"bundle_address\":\"\",\"login_server_address\":\"http://127.0.0.1\","
			+ "\"login_server_port\":\"1\",\"edge_server_address\":\"127.0.0.1\",\"edge_server_port\":\"\",\"chat_server_port\":\"" + chatPort + "\"}}}") : null))
		{
			host.AsProxy();
			SydanoConfigs.CurServerType = SydanoConfigs.ServerType.Default;
			AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.Default;
			EngineHost.Reset();
			GameObject runner = new GameObject("BundleLoader");
			MonoBehaviour loader = runner.AddComponent<UIPanel>();
			ServerpostUtil post = new ServerpostUtil();
			loader.StartCoroutine(post.RequestServerPost(null));
			Assert.True(LoopbackServer.StepUntil(() => post.IsServerPostReady));
		}
	}

	/// <summary>The account info reply, which starts the chat service.</summary>
	static void SignedIn(string guildId)
	{
		SydanoConfigs.SessionId = "s1";
		PlayerAccountManager.Instance.RequestAccountInfo();
		Answer(Table("user_profile", Table("game_info", Table("player_id", "p1", "nickname", "knight",
			"chat_room", "world_3", "guild_id", guildId, "current_role", "warrior", "roles_info", new ArrayList { Table("role_id", "warrior", "level", 12) }))));
	}

	static string Said(string text, string playerId, string nick)
	{
		return SydanoJson.jsonEncode(Table("text", text, "level", 5, "vip", 1, "playerId", playerId, "senderNick", nick, "senderTime", "0"));
	}

	[Fact]
	public void TheChatConnectsOverTlsAndTheScreenShowsTypedAndReceivedLines()
	{
		using (ChatStandIn server = new ChatStandIn((device, session) => session == "s1" ? "p1" : session == "s2" ? "p2" : null))
		{
			server.Trust();
			ServerPost(server.Port);
			Assert.Equal("127.0.0.1", SydanoUtils.GetChatServerAddress());

			UIManager ui = SocialScreens.World(SocialScreens.Chat);
			SignedIn("g1");
			// World room, then the guild's room, where the player is announced.
			Assert.True(StepUntil(() => server.Members("g1").Contains("p1")));
			Assert.True(StepUntil(() => server.Received.Any(line => line.StartsWith("p1: NORMAL g1 "))));
			Assert.Contains("p1", server.Members("world_3"));

			ui._uiNodeRoot.FindChild("TownHUD").GetComponent<UITownHUD>().OnChatBgTap();
			UIChat chat = ui._uiNodeRoot.FindChild("UIChat").GetComponent<UIChat>();
			Assert.True(chat.gameObject.activeSelf);
			UIInput input = chat.transform.FindChild("Container/Frame/Input/InputBox").GetComponent<UIInput>();
			input.value = "hello all";
			SocialScreens.Press(chat, "Send");
			Assert.Equal(string.Empty, input.value);
			Assert.True(StepUntil(() => SocialScreens.ChatLines(chat, "TownListPanel").Count == 1));

			TcpClient other = new TcpClient();
			_others.Add(other);
			StreamWriter bob = server.Connect(other, "s2");
			bob.WriteLine("JOIN world_3 reason");
			bob.WriteLine("NORMAL world_3 " + Said("hi knight", "p2", "Bob"));
			Assert.True(StepUntil(() => SocialScreens.ChatLines(chat, "TownListPanel").Count == 2));
			Assert.Equal(new[] { "knight: hello all", "Bob: hi knight" }, SocialScreens.ChatLines(chat, "TownListPanel"));
			Assert.Contains(": IDENTITY " + SystemInfo.deviceUniqueIdentifier + " s1", server.Received);
		}
	}

	[Fact]
	public void TextThatBreaksTheRulesIsNotSentAndWithoutAGuildTheGuildTabDropsIt()
	{
		UIManager ui = SocialScreens.World(SocialScreens.Chat);
		PlayerAccountManager.Instance.accountInfo.curWorldChatRoom = "world_3";
		ui.OpenUINode("UIChat");
		UIChat chat = ui._uiNodeRoot.FindChild("UIChat").GetComponent<UIChat>();
		UIInput input = chat.transform.FindChild("Container/Frame/Input/InputBox").GetComponent<UIInput>();
		List<string> shown = new List<string>();
		foreach (string text in new[] { "   ", "you damn orc", "hi \U0001F600", "first", "second" })
		{
			// The text without a guild goes to the guild tab, the one after it back to the town tab.
			if (text == "first")
				SocialScreens.Press(chat, "Guild");
			if (text == "second")
				SocialScreens.Press(chat, "Town");
			input.value = text;
			SocialScreens.Press(chat, "Send");
			shown.AddRange(SocialScreens.Boxes());
			foreach (UIMessageBox box in MessageBoxCamera.Instance.GetComponentsInChildren<UIMessageBox>())
				box.OnClickOK();
			EngineHost.Step(0.02f);
		}
		// The return key on empty text says nothing.
		input.value = string.Empty;
		input.Submit();

		// The dropped guild text still started the 3 s wait between sends.
		Assert.Equal(new[] { "IDS_TEXT_SHOULD_NOT_EMPTY", "IDS_CONTAIN_BAD_WORD", "IDS_CONTAIN_BAD_WORD", "IDS_TYPED_TOO_FAST" }
			.Select(Localization.instance.Get), shown);
		Assert.Empty(ChatSent());
	}
}
