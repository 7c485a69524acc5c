using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// What the economy tests (inventory, growth, gacha, shop) share: a fresh scene with the managers that
// the screens reach, data tables written as the test needs them, and the edge server's side of a
// request (the test reads what the program queued on SydanoCore and answers it through the reply
// handler that the program gave, as SydanoCore does when a reply comes in).
static class EconomyKit
{
	static readonly FieldInfo s_userQueue = typeof(SydanoCore).GetField("_sendingUserMessageBuffer", BindingFlags.NonPublic | BindingFlags.Instance);

	/// <summary>A fresh scene: data tables in a new folder, the managers that the jobs use, an account with a current role.</summary>
	public static void Start()
	{
		EngineHost.Reset();
		Queue().Clear();
		// A new start: no screen of an earlier scene still listens for UI events.
		typeof(SingletonPtr<UIEventManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		string root = Path.Combine(Path.GetTempPath(), "economy-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "JsonData"));
		Resources.RootPath = root;
		Table("CurrencyData", "{}");
		Table("GearData", "{}");
		Table("MaterialData", "{}");
		Table("CrystalData", "{}");
		Table("EnergyData", "{}");
		Table("ErrorCodeData", "{}");

		EngineHost.BeginBuild();
		Add<EWDataManager>();
		Add<PlayerAccountManager>();
		Add<PluginManager>();
		Add<IAPManager>();
		Add<TutorialManager>();
		Host.Scenes.BuildMessageBoxManager();
		Host.Scenes.BuildMessageBoxCamera(null);
		EngineHost.EndBuild();
		EngineHost.Step(0.02f);
	}

	/// <summary>The town's UI root, as the host builds it (its screens, the town HUD among them), with the
	/// given screens under its node root (call between BeginBuild and EndBuild).</summary>
	public static UIManager TownUI(params GameObject[] screens)
	{
		Transform nodes = Host.Scenes.BuildUIRoot();
		foreach (GameObject screen in screens)
			screen.transform.parent = nodes;
		return nodes.GetComponentInParent<UIManager>();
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

	/// <summary>Writes Resources/JsonData/&lt;name&gt;.json for the data tables the code loads.</summary>
	public static void Table(string name, string json)
	{
		File.WriteAllText(Path.Combine(Resources.RootPath, "JsonData", name + ".json"), json);
		// Also over a table that an earlier test registered under the same path (registered ones are read first).
		Resources.RegisterPrefab("JsonData/" + name, new TextAsset(json));
	}

	/// <summary>Gives the account the state the login reply gives it, with the current role's data.</summary>
	public static RoleInfo Account(string accountJson, string roleJson)
	{
		AccountInfo account = PlayerAccountManager.Instance.accountInfo;
		account.Init(SydanoJson.jsonDecode(accountJson) as Hashtable);
		RoleInfo role = account.curRoleInfo;
		role.ParseCgsResultForRole(SydanoJson.jsonDecode("{\"role_info\":" + roleJson + "}") as Hashtable);
		return role;
	}

	static List<BnMessage> Queue()
	{
		return (List<BnMessage>)s_userQueue.GetValue(SydanoCore.Instance());
	}

	/// <summary>The requests the program queued for the edge server, oldest first.</summary>
	public static List<BnMessage> Sent()
	{
		return new List<BnMessage>(Queue());
	}

	/// <summary>The request's payload as the server reads it.</summary>
	public static Hashtable Payload(BnMessage message)
	{
		return SydanoJson.jsonDecode(message.SendPayload) as Hashtable;
	}

	/// <summary>The one queued request of the given type; fails when there is none or several.</summary>
	public static BnMessage Request(string messageType)
	{
		BnMessage found = null;
		foreach (BnMessage m in Queue())
		{
			if ((string)Payload(m)["messageType"] == messageType)
			{
				Xunit.Assert.Null(found);
				found = m;
			}
		}
		Xunit.Assert.NotNull(found);
		return found;
	}

	/// <summary>Answers a request as SydanoCore does: the reply completes it and its handler runs.</summary>
	public static void Reply(BnMessage message, string returnDataJson, int errorCode = 0)
	{
		Queue().Remove(message);
		message.RecvPayload = returnDataJson == null ? "{}" : "{\"return_data\":" + returnDataJson + "}";
		message.OnMessageResponse(errorCode);
		if (message.OnResponseDelegate != null)
			message.OnResponseDelegate(message);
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
