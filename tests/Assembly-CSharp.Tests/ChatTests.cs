using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Chat: SydanoChat identifies with the session and joins the world room (game_info.chat_room); what the
// chat server sends reaches the listeners of its room (the guild's room: GuildTests).
public class ChatTests
{
	static string UserMessage(string playerId, string nick, string text)
	{
		return SydanoJson.jsonEncode(new System.Collections.Hashtable { { "text", text }, { "level", 12 }, { "vip", "2.0" }, { "playerId", playerId }, { "senderNick", nick }, { "senderTime", "100" } });
	}

	/// <summary>How many IDENTITY lines the chat server has read (one a connection the game made).</summary>
	static int Identities(ServerWorld world)
	{
		return world.Servers.Chat.Received.Count(l => l.Contains(": IDENTITY "));
	}

	[Fact]
	public void RoomMessagesReachThatRoomsListenersAndLateListenersGetTheHistory()
	{
		using (ServerWorld world = SocialScreens.World())
		using (TcpClient socket = new TcpClient())
		{
			// Identified with the session, in the world room that game_info names.
			string room = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
			Assert.Contains(": IDENTITY " + SystemInfo.deviceUniqueIdentifier + " " + SydanoConfigs.SessionId, world.Servers.Chat.Received);
			SocialScreens.Until(() => UIChatManager.Instance.IsInRoom(room), "the world room");
			List<UIChatMessage> heard = new List<UIChatMessage>(), guild = new List<UIChatMessage>();
			UIChatManager chat = UIChatManager.Instance;
			chat.RegChatMessageListener(chat, room, heard.Add);
			chat.RegChatMessageListener(chat, "g1", guild.Add);

			JsonObject bob = SocialScreens.Other(world, "Bob");
			StreamWriter bobSays = world.Servers.Chat.Connect(socket, (string)bob["session"]);
			bobSays.WriteLine("JOIN " + room + " reason");
			bobSays.WriteLine("NORMAL " + room + " " + UserMessage((string)bob["player_id"], "Bob", "hi all"));
			SocialScreens.Until(() => heard.Count == 1, "Bob's line");
			chat.SendWorldMessage("hey");
			bobSays.WriteLine("NORMAL " + room + " not a user message");
			SocialScreens.Until(() => heard.Count == 2, "the echo of the player's line");
			ServerWorld.StepUntil(() => false, 200);

			Assert.Empty(guild);
			Assert.Equal(new[] { "hi all", "hey" }, heard.ConvertAll(m => m.content));
			Assert.Equal(UIChatMessage.ChatType.WORLD, heard[0].msgType);
			Assert.Equal("Bob", heard[0].senderName);
			Assert.False(heard[0].IsFromMe());
			Assert.True(heard[1].IsFromMe());

			List<UIChatMessage> history = null;
			chat.RegChatMessageListener(chat, room, null, true, msgs => history = new List<UIChatMessage>(msgs));
			SocialScreens.Until(() => history != null, "the history");
			// (the manager keeps its rooms' history across sign-ins, so an earlier test's lines may stand before these)
			Assert.Equal(new[] { "hi all", "hey" }, history.Skip(history.Count - 2).Select(m => m.content));

			// A screen that closes stops listening.
			chat.UnRegListener(chat);
			bobSays.WriteLine("NORMAL " + room + " " + UserMessage((string)bob["player_id"], "Bob", "anyone?"));
			ServerWorld.StepUntil(() => false, 300);
			Assert.Equal(2, heard.Count);
		}
	}

	[Fact]
	public void AfterTheChatConnectsAgainThePlayersLinesEachReachTheServerOnceInOrder()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			string room = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
			string said = SocialScreens.Me + ": NORMAL " + room + " ";
			// A new sign-in starts the chat again: the connection is dropped and made anew (twice here).
			for (int i = 0; i < 2; i++)
			{
				int before = Identities(world);
				SydanoChat.Instance().StartChatService();
				SocialScreens.Until(() => Identities(world) > before && world.Servers.Chat.Members(room).Contains(SocialScreens.Me), "the chat again");
			}
			for (int i = 0; i < 30; i++)
				UIChatManager.Instance.SendWorldMessage("line " + i);
			SocialScreens.Until(() => world.Servers.Chat.Received.Count(l => l.StartsWith(said)) >= 30, "the lines");
			ServerWorld.StepUntil(() => false, 200);

			Assert.Equal(Enumerable.Range(0, 30).Select(i => "line " + i), world.Servers.Chat.Received.Where(l => l.StartsWith(said))
				.Select(l => UIChatMessage.UnpackJsonMessage(l.Substring(said.Length)).content));
		}
	}

	[Fact]
	public void AConnectionTheChatServerClosesIsMadeAgain()
	{
		using (ServerWorld world = SocialScreens.World())
		{
			string room = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
			string session = SydanoConfigs.SessionId;
			int before = Identities(world);
			// a session the chat server doesn't know: it closes the connection
			SydanoConfigs.SessionId = "unknown";
			SydanoChat.Instance().StartChatService();
			SocialScreens.Until(() => Identities(world) > before, "the refused identity");
			SydanoConfigs.SessionId = session;

			SocialScreens.Until(() => world.Servers.Chat.Members(room).Contains(SocialScreens.Me), "the chat again");
		}
	}
}
