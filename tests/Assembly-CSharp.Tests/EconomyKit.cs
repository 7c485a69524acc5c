using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;

// What the economy tests (inventory, growth, gacha, shop) share: the program's data tables, read by
// the client and the edge stand-in (GameTables); the stand-ins of stubs/Server with a
// player signed in through the client in the host's world (ServerWorld), whose state the test names and
// changes on the server; the test's screens among the host's; and the requests over the client's socket.
static class EconomyKit
{
	static readonly FieldInfo s_userQueue = typeof(SydanoCore).GetField("_sendingUserMessageBuffer", BindingFlags.NonPublic | BindingFlags.Instance);
	static readonly FieldInfo s_sentQueue = typeof(SydanoCore).GetField("_sentMessageBuff", BindingFlags.NonPublic | BindingFlags.Instance);

	static ServerWorld s_world;

	/// <summary>How many requests had reached the edge stand-in at the last sign-in or Restate.</summary>
	static int s_seen;

	/// <summary>A fresh start: no world, the program's own tables.</summary>
	public static void Start()
	{
		End();
		EngineHost.Reset();
		// A new start: no screen of an earlier scene still listens for UI events.
		typeof(SingletonPtr<UIEventManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>After a test: the world's stand-ins stopped, the client disconnected, the program's own tables again.</summary>
	public static void End()
	{
		if (s_world != null)
			s_world.Dispose();
		s_world = null;
	}

	/// <summary>
	/// The stand-ins up and a player signed in through the client in the host's world: a new player's
	/// values, past the host's tutorial, with gameInfo (keys of game_info) and role (sections of role_profile) merged in, loaded by the
	/// client as a login loads them. screens: the test's screens, built under the host's UI root among its
	/// own. Returns the role as the client has it.
	/// </summary>
	public static RoleInfo SignIn(string gameInfo = null, string role = null, Action<Transform> screens = null)
	{
		s_world = new ServerWorld(EW_CONST.ROLETYPE.WARRIOR, () =>
		{
			// The host's UI root again, with these screens among its own (UIManager knows the nodes it wakes with).
			if (screens != null)
			{
				UnityEngine.Object.DestroyImmediate(UIManager.Instance.gameObject);
				EngineHost.BeginBuild();
				screens(Host.Scenes.BuildUIRoot());
				EngineHost.EndBuild();
			}
		});
		// past the host's tutorial
		Profile()["role_info"]["tutorial"] = JsonNode.Parse(SydanoJson.jsonEncode(BattleKit.TutorialsDone()));
		return Restate(gameInfo, role);
	}

	/// <summary>Sets a key of the store's object to json (whatever it held).</summary>
	public static void Set(JsonObject into, string key, string json)
	{
		into[key] = JsonNode.Parse(json);
	}

	/// <summary>Merges json (an object) into the store's object: objects key by key, other values replaced.</summary>
	public static void Merge(JsonObject into, string json)
	{
		if (json != null)
			Merge(into, (JsonObject)JsonNode.Parse(json));
	}

	static void Merge(JsonObject into, JsonObject from)
	{
		foreach (KeyValuePair<string, JsonNode> pair in from.ToList())
		{
			if (pair.Value is JsonObject part && into[pair.Key] is JsonObject old)
				Merge(old, part);
			else
				into[pair.Key] = pair.Value?.DeepClone();
		}
	}

	/// <summary>The signed-in player as the edge stand-in keeps it.</summary>
	public static JsonObject Player
	{
		get { return s_world.Player; }
	}

	/// <summary>The current role as the edge stand-in keeps it (role_profile).</summary>
	public static JsonObject Profile()
	{
		return (JsonObject)s_world.Player["roles"]["warrior"];
	}

	/// <summary>The client asks for the account and the role again (after the test changed them on the server).</summary>
	public static void Reload()
	{
		// As PlayerAccountManager.RequestAccountInfo, without starting the chat again.
		BnMessage account = s_world.Send(new Hashtable { { "messageType", "account.get_user_info" } });
		PlayerAccountManager.Instance.TryRetrieveAccountRoleData(account.GetRecvReturnData());
		s_world.SignInAs(EW_CONST.ROLETYPE.WARRIOR);
	}

	/// <summary>
	/// The same world again with the player changed on the server (gameInfo: keys of game_info; role:
	/// sections of role_profile, merged in) and loaded by the client again; no message box left open.
	/// </summary>
	public static RoleInfo Restate(string gameInfo, string role = null)
	{
		UIMessageBoxManager.Instance.CloseAllMessageBox();
		Merge(s_world.Player["game_info"] as JsonObject, gameInfo);
		Merge(Profile(), role);
		Reload();
		EngineHost.Step(0.02f);
		s_seen = s_world.Servers.Edge.Received.Count;
		return PlayerAccountManager.Instance.accountInfo.curRoleInfo;
	}

	/// <summary>Sends a request (a CGSGenerator builder's) as a manager does and steps frames until its reply is handled.</summary>
	public static BnMessage Send(Hashtable payload)
	{
		return s_world.Send(payload);
	}

	/// <summary>Steps frames until every request the client made is answered and its reply handled.</summary>
	public static void Settle()
	{
		SydanoCore core = SydanoCore.Instance();
		Xunit.Assert.True(ServerWorld.StepUntil(() => ((List<BnMessage>)s_userQueue.GetValue(core)).Count == 0
			&& ((List<BnMessage>)s_sentQueue.GetValue(core)).TrueForAll(m => m.Type != BnMessage.BnMessageType.BNRE)), "unanswered requests");
		EngineHost.Step(0.02f);
	}

	/// <summary>The payloads of the requests of a type that reached the edge stand-in since the sign-in or the last Restate, oldest first.</summary>
	public static List<Hashtable> Requests(string messageType)
	{
		Settle();
		return s_world.Servers.Edge.Received.ToArray().Skip(s_seen).Select(r => SydanoJson.jsonDecode(r.Payload) as Hashtable)
			.Where(p => p != null && (string)p["messageType"] == messageType).ToList();
	}

	/// <summary>The town's UI root, as the host builds it (its screens, the town HUD among them), with the
	/// given screens under its node root (call between BeginBuild and EndBuild).</summary>
	public static UIManager TownUI(params GameObject[] screens)
	{
		Transform nodes = Host.Scenes.BuildUIRoot();
		Town(nodes, screens);
		return nodes.GetComponentInParent<UIManager>();
	}

	/// <summary>Screens put under a UI root's nodes.</summary>
	public static void Town(Transform nodes, params GameObject[] screens)
	{
		foreach (GameObject screen in screens)
			screen.transform.parent = nodes;
	}

	/// <summary>The host's screen of that name under the UI root's nodes.</summary>
	public static T Screen<T>(string name) where T : Component
	{
		return UIManager.Instance._uiNodeRoot.FindChild(name).GetComponent<T>();
	}

	/// <summary>The player touches the town's NPC of that name (the HUD's TellMe, as the NPC bar sends it).</summary>
	public static void TellHud(string npc)
	{
		UIManager.Instance._uiNodeRoot.FindChild("TownHUD").GetComponent<UITownHUD>().TellMe(new GameObject(npc));
		EngineHost.Step(0.02f);
	}

	public static T Add<T>() where T : Component
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	/// <summary>A child object at a path such as "FrameBG/ContentBG/HC" (made as needed).</summary>
	public static GameObject Child(Transform parent, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform next = parent.FindChild(name);
			if (next == null)
			{
				GameObject go = new GameObject(name);
				go.transform.parent = parent;
				next = go.transform;
			}
			parent = next;
		}
		return parent.gameObject;
	}

	public static T Label<T>(Transform parent, string path) where T : Component
	{
		GameObject go = Child(parent, path);
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	/// <summary>The texts of the message boxes on screen.</summary>
	public static List<string> Boxes()
	{
		List<string> texts = new List<string>();
		foreach (UIMessageBox box in UnityEngine.Object.FindObjectsOfType(typeof(UIMessageBox)))
			texts.Add(box._text.text);
		return texts;
	}
}
