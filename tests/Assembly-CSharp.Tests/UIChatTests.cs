using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The chat screen, on the chat connection of a signed-in player: it sends what the player types to the
// world room and shows what the room's members say (the server echoes the player's own lines too); text
// that breaks the rules is not sent.
public class UIChatTests
{
	static string Said(string text, string playerId, string nick)
	{
		return SydanoJson.jsonEncode(new System.Collections.Hashtable { { "text", text }, { "level", 5 }, { "vip", 1 }, { "playerId", playerId }, { "senderNick", nick }, { "senderTime", "0" } });
	}

	/// <summary>Another player, Bob, joins the world chat room and says "hi there".</summary>
	static JsonObject BobSaysHiInTheWorldRoom(ServerWorld world, TcpClient socket)
	{
		string room = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
		JsonObject bob = SocialScreens.Other(world, "Bob");
		StreamWriter bobSays = world.Servers.Chat.Connect(socket, (string)bob["session"]);
		bobSays.WriteLine("JOIN " + room + " reason");
		bobSays.WriteLine("NORMAL " + room + " " + Said("hi there", (string)bob["player_id"], "Bob"));
		return bob;
	}

	static UIChat Open()
	{
		UIManager.Instance._uiNodeRoot.FindChild("TownHUD").GetComponent<UITownHUD>().OnChatBgTap();
		return UIManager.Instance._uiNodeRoot.FindChild("UIChat").GetComponent<UIChat>();
	}

	[Fact]
	public void TheScreenSendsTypedLinesAndShowsWhatTheRoomSays()
	{
		using (ServerWorld world = SocialScreens.World())
		using (TcpClient socket = new TcpClient())
		{
			UIChat chat = Open();
			Assert.True(chat.gameObject.activeSelf);
			UIInput input = chat.transform.FindChild("Container/Frame/Input/InputBox").GetComponent<UIInput>();
			input.value = "hello all";
			SocialScreens.Press(chat, "Send");
			Assert.Equal(string.Empty, input.value);
			SocialScreens.Until(() => SocialScreens.ChatLines(chat, "TownListPanel").Count == 1, "the echo");

			BobSaysHiInTheWorldRoom(world, socket);
			SocialScreens.Until(() => SocialScreens.ChatLines(chat, "TownListPanel").Count == 2, "Bob's line");
			Assert.Equal(new[] { PlayerAccountManager.Instance.accountInfo.nickName + ": hello all", "Bob: hi there" }, SocialScreens.ChatLines(chat, "TownListPanel"));
			Assert.Null(EngineHost.LastException);
		}
	}

	// A sender whose account is gone meanwhile: the details lookup is refused, and the chat comes back.
	[Fact]
	public void ARefusedDetailsLookupShowsTheErrorAndTheChatAgain()
	{
		using (ServerWorld world = SocialScreens.World())
		using (TcpClient socket = new TcpClient())
		{
			UIChat chat = Open();
			JsonObject bob = BobSaysHiInTheWorldRoom(world, socket);
			SocialScreens.Until(() => SocialScreens.ChatLines(chat, "TownListPanel").Count == 1, "Bob's line");
			lock (world.Servers.Data.Lock)
				world.Servers.Data.Accounts.Remove(world.Servers.Data.Accounts.First(a => a["players"]?[ServerWorld.ServerName] == bob));

			chat.GetComponentsInChildren<UIChatItem>().First(i => i.name != "Item").SendMessage("OnClick");
			SocialScreens.Press(chat, "About");
			SocialScreens.Until(() => SocialScreens.Boxes().Count == 1, "the refusal");
			Assert.True(chat.transform.FindChild("Container").gameObject.activeSelf);
			Assert.Null(EngineHost.LastException);
		}
	}

	[Fact]
	public void TextThatBreaksTheRulesIsNotSentAndWithoutAGuildTheGuildTabDropsIt()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			UIChat chat = Open();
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
			ServerWorld.StepUntil(() => false, 300);

			// The dropped guild text still started the 3 s wait between sends.
			Assert.Equal(new[] { "IDS_TEXT_SHOULD_NOT_EMPTY", "IDS_CONTAIN_BAD_WORD", "IDS_CONTAIN_BAD_WORD", "IDS_TYPED_TOO_FAST" }
				.Select(Localization.instance.Get), shown);
			Assert.DoesNotContain(world.Servers.Chat.Received, l => l.StartsWith(SocialScreens.Me + ": NORMAL "));
		}
	}
}
