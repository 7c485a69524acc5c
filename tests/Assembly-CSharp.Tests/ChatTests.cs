using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SocialEdge;

// Chat: SydanoChat identifies, joins the world room, UIChatManager then joins the guild room and
// announces the player; messages from the chat server reach the listeners of their room.
public class ChatTests
{
	static string UserMessage(string playerId, string nick, string text)
	{
		return SydanoJson.jsonEncode(Table("text", text, "level", 12, "vip", "2.0", "playerId", playerId, "senderNick", nick, "senderTime", "100"));
	}

	static void Start(string guildId)
	{
		EngineHost.Reset();
		SocialEdge.Reset();
		Managers();
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		account.curWorldChatRoom = "world_3";
		account.guildId = guildId;
		account.guildName = guildId == null ? null : "Owls";
		SydanoConfigs.SessionId = "s1";
		Frame();
	}

	[Fact]
	public void AfterConnectingThePlayerJoinsTheWorldAndGuildRoomsAndIsAnnounced()
	{
		Start("g1");
		SydanoChat.Instance().StartChatService();
		ChatConnected();
		Frame();
		Assert.Equal(new[] { "IDENTITY " + SystemInfo.deviceUniqueIdentifier + " s1" }, ChatSent());

		ChatReceive("IDENTITY", "server", "p1", "ok");
		Frame();
		Assert.Equal(new[] { "JOIN world_3 reason" }, ChatSent());

		ChatReceive("JOIN", "p1", "world_3", "reason");
		Frame();
		Assert.Equal(new[] { "JOIN g1 reason" }, ChatSent());
		Assert.True(UIChatManager.Instance.IsInRoom("world_3"));

		ChatReceive("JOIN", "p1", "g1", "reason");
		Frame();
		List<string> sent = ChatSent();
		Assert.StartsWith("NORMAL g1 ", Assert.Single(sent));
		UIChatMessage online = UIChatMessage.UnpackJsonMessage(sent[0].Substring("NORMAL g1 ".Length));
		Assert.IsType<UIChatGuildMemberOnline>(online.extraObject);
		Assert.True(UIChatManager.Instance.IsInRoom("g1"));

		UIChatManager.Instance.SendWorldMessage("hello");
		sent = ChatSent();
		Assert.StartsWith("NORMAL world_3 ", Assert.Single(sent));
		Assert.Equal("hello", UIChatMessage.UnpackJsonMessage(sent[0].Substring("NORMAL world_3 ".Length)).content);
	}

	[Fact]
	public void RoomMessagesReachThatRoomsListenersAndLateListenersGetTheHistory()
	{
		Start(null);
		List<UIChatMessage> world = new List<UIChatMessage>();
		List<UIChatMessage> guild = new List<UIChatMessage>();
		UIChatManager chat = UIChatManager.Instance;
		chat.RegChatMessageListener(chat, "world_3", world.Add);
		chat.RegChatMessageListener(chat, "g1", guild.Add);

		ChatReceive("NORMAL", "p2", "world_3", UserMessage("p2", "Bob", "hi all"));
		ChatReceive("NORMAL", "p1", "world_3", UserMessage("p1", "knight", "hey"));
		ChatReceive("NORMAL", "p3", "world_3", "not a user message");
		ChatReceive("QUIT", "p2", "world_3", "bye");
		for (int i = 0; i < 5; i++)
			Frame();

		Assert.Empty(guild);
		Assert.Equal(new[] { "hi all", "hey" }, world.ConvertAll(m => m.content));
		Assert.Equal(UIChatMessage.ChatType.WORLD, world[0].msgType);
		Assert.Equal("Bob", world[0].senderName);
		Assert.False(world[0].IsFromMe());
		Assert.True(world[1].IsFromMe());

		List<UIChatMessage> history = null;
		chat.RegChatMessageListener(chat, "world_3", null, true, msgs => history = new List<UIChatMessage>(msgs));
		Frame();
		Assert.Equal(2, history.Count);

		// A screen that closes stops listening.
		chat.UnRegListener(chat);
		ChatReceive("NORMAL", "p2", "world_3", UserMessage("p2", "Bob", "anyone?"));
		for (int i = 0; i < 3; i++)
			Frame();
		Assert.Equal(2, world.Count);
	}
}
