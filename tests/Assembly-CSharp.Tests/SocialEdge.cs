using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Test side of the edge server for the social tests: takes the requests that managers queue through
// SydanoClient.SendBnMessage, and answers them the way SydanoCore's reader does (RecvPayload and
// CompleteRequest on the registered message), then runs SydanoCore's per-frame reply step, which
// preprocesses the reply's extra_data and calls the manager's handler.
internal static class SocialEdge
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>A fresh core with its default delegates; blocking UI is a no-op.</summary>
	public static void Reset()
	{
		typeof(SydanoCore).GetField("_instance", Private).SetValue(null, null);
		SydanoCore.Instance().InitSydanoCore();
		SydanoCore.Instance().OpenBlock = () => { };
		SydanoCore.Instance().CloseBlock = () => { };
		// As at a fresh start, no mission of an earlier test is named in analytics (a failed reply is traced).
		PluginManagerConst.MissionIDString = string.Empty;
		ChatReset();
	}

	static List<BnMessage> Queue
	{
		get { return (List<BnMessage>)typeof(SydanoCore).GetField("_sendingUserMessageBuffer", Private).GetValue(SydanoCore.Instance()); }
	}

	public static int Pending
	{
		get { return Queue.Count; }
	}

	/// <summary>Sends the next queued request (as DoSendMessage does) and returns it.</summary>
	public static BnMessage Take()
	{
		List<BnMessage> queue = Queue;
		Assert(queue.Count > 0, "no request was sent");
		BnMessage message = queue[0];
		queue.RemoveAt(0);
		message.StartReqeust();
		return message;
	}

	/// <summary>The JSON body the server gets.</summary>
	public static Hashtable Body(BnMessage message)
	{
		return SydanoJson.jsonDecode(message.SendPayload) as Hashtable;
	}

	/// <summary>Answers a taken request and runs the reply step of SydanoCore.Update.</summary>
	public static void Reply(BnMessage message, object returnData, Hashtable extraData = null, int errorCode = 0)
	{
		Hashtable payload = new Hashtable();
		if (returnData != null)
			payload["return_data"] = returnData;
		if (extraData != null)
			payload["extra_data"] = extraData;
		message.RecvPayload = SydanoJson.jsonEncode(payload);
		message.CompleteRequest(errorCode);
		typeof(SydanoCore).GetMethod("UpdateSentMessage", Private).Invoke(SydanoCore.Instance(), null);
	}

	/// <summary>Takes the next request and answers it.</summary>
	public static Hashtable Answer(object returnData, Hashtable extraData = null, int errorCode = 0)
	{
		BnMessage message = Take();
		Hashtable body = Body(message);
		Reply(message, returnData, extraData, errorCode);
		return body;
	}

	/// <summary>The managers that replies touch, as GlobalManager adds them at boot, and the message box manager of the ui scene.</summary>
	public static GameObject Managers(EW_CONST.ROLETYPE role = EW_CONST.ROLETYPE.WARRIOR, string playerId = "p1")
	{
		GameObject go = new GameObject("GlobalManager");
		go.AddComponent<PluginManager>();
		go.AddComponent<EWDataManager>();
		go.AddComponent<PlayerAccountManager>();
		go.AddComponent<MailManager>();
		go.AddComponent<FriendManager>();
		go.AddComponent<GuildManager>();
		go.AddComponent<UIChatManager>();
		Host.Scenes.BuildMessageBoxManager();
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		account.curRoleType = role;
		account.curPlayerID = playerId;
		account.nickName = "knight";
		account.roleInfoDict = new Dictionary<EW_CONST.ROLETYPE, RoleInfo>();
		account.roleInfoDict[role] = new RoleInfo();
		return go;
	}

	public static Hashtable Table(params object[] pairs)
	{
		Hashtable t = new Hashtable();
		for (int i = 0; i < pairs.Length; i += 2)
			t[pairs[i]] = pairs[i + 1];
		return t;
	}

	// ---- chat server side ----

	/// <summary>A fresh chat service (SydanoChat, its state, SydanoChatCore) and chat managers' singletons.</summary>
	public static void ChatReset()
	{
		typeof(SydanoChat).GetField("_instance", Private).SetValue(null, null);
		typeof(SydanoChatCore).GetField("_instance", Private).SetValue(null, null);
		System.Type state = typeof(SydanoChat).GetNestedType("InnerState", BindingFlags.NonPublic);
		typeof(Sydano.StateMachine<>).MakeGenericType(state).GetField("curState", Private)
			.SetValue(null, System.Enum.ToObject(state, 0));
	}

	/// <summary>The lines the chat core has queued for the chat server since the last call.</summary>
	public static List<string> ChatSent()
	{
		List<System.ArraySegment<byte>> pending = (List<System.ArraySegment<byte>>)typeof(SydanoChatCore)
			.GetField("_pendingSendBuffers", Private).GetValue(SydanoChatCore.Instance);
		List<string> lines = new List<string>();
		foreach (System.ArraySegment<byte> segment in pending)
			lines.Add(System.Text.Encoding.Default.GetString(segment.Array, segment.Offset, segment.Count).TrimEnd('\r', '\n'));
		pending.Clear();
		return lines;
	}

	/// <summary>A message from the chat server, as the core's reader hands it on.</summary>
	public static void ChatReceive(string cmd, string from, string to, string content)
	{
		SydanoChat.Instance().OnRecvMessage(SydanoJson.jsonEncode(Table("cmd", cmd, "from", from, "to", to,
			"content", content, "timestamp", "2015-06-01 10:00:00")));
	}

	/// <summary>The chat core reports that it is connected (what SydanoChatCore calls after TLS).</summary>
	public static void ChatConnected()
	{
		typeof(SydanoChat).GetMethod("OnChatServiceStarted", Private).Invoke(SydanoChat.Instance(), null);
	}

	/// <summary>One frame of the game and of the chat service (SydanoClient.Update's chat part).</summary>
	public static void Frame()
	{
		SydanoChat.Instance().Update();
		EngineHost.Step(0.02f);
	}

	static void Assert(bool ok, string what)
	{
		if (!ok)
			throw new Xunit.Sdk.XunitException(what);
	}
}
