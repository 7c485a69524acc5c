using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// What the login path needs, built as the scenes would build it: the managers that GlobalManager adds
/// (SydanoManager runs the network client each frame), the UI root with its screens, the message box
/// manager with its prefabs; settings that point the client at the test's loopback servers; and the
/// frame loop, stepped in real time since replies come over real sockets.
/// </summary>
public static class LoginWorld
{
	public static readonly List<string> LoadedScenes = new List<string>();

	/// <summary>Set per test: builds a scene that the code loads (after LoadedScenes records it).</summary>
	public static Action<string> BuildScene;

	/// <summary>A fresh engine and network client, the client pointed at the login server on loopback.</summary>
	public static void Reset(int loginPort)
	{
		EngineHost.Reset();
		LoadedScenes.Clear();
		BuildScene = null;
		EngineHost.SceneBuilder = name =>
		{
			LoadedScenes.Add(name);
			if (BuildScene != null)
				BuildScene(name);
		};

		// The client is one static object per process, as in the game: the old one is disconnected
		// and dropped, so each test starts from the state a fresh start has.
		FieldInfo core = typeof(SydanoCore).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
		SydanoCore old = (SydanoCore)core.GetValue(null);
		if (old != null)
			old.CleanConnection("test");
		core.SetValue(null, null);
		typeof(SydanoStateBase).GetField("_lastErrorCode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);

		PlayerPrefs.DeleteKey(SydanoConfigs.SydaNo_Client_LoginToken);
		SydanoConfigs.CurServerType = SydanoConfigs.ServerType.Default;
		SydanoConfigs.SydaNoLoginHostDefault = "http://127.0.0.1";
		SydanoConfigs.SydaNoLoginPortDefault = loginPort;
		SydanoConfigs.SydaNoEdgeHostDefault = string.Empty;
		SydanoConfigs.SydaNoEdgePortDefault = 0;
		SydanoChatConfigs.SydaNoChatHostDefault = string.Empty;
		SydanoConfigs.SessionId = null;
		SydanoConfigs.ServerName = string.Empty;
		ServerpostUtil.ServerNameInfoList.Clear();
		ServerpostUtil.LoggedInServers.Clear();
		ServerpostUtil.LastTimeServerName = string.Empty;
		UISelectServer.CurSelectedServerInfo = new ServerpostUtil.ServerNameInfo();
	}

	/// <summary>After a test: the client disconnected and no login token kept for the next one.</summary>
	public static void Clean()
	{
		SydanoCore.Instance().CleanConnection("test");
		PlayerPrefs.DeleteKey(SydanoConfigs.SydaNo_Client_LoginToken);
		PlayerPrefs.Save();
		EngineHost.Reset();
	}

	/// <summary>A game server of the server group (servergroup.json).</summary>
	public static void AddServer(string name, string status)
	{
		ServerpostUtil.ServerNameInfoList.Add(new ServerpostUtil.ServerNameInfo { serverName = name, serverNameIDS = "IDS_SERVER_NAME_" + name.ToUpperInvariant(), serverStats = status });
	}

	static GameObject Node(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	static T Node<T>(string name, Transform parent) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// The kept objects of the splash and ui scenes: the managers, the UI root (screens built by
	/// addScreens under its node root, plus UIConnection), the message boxes. Returns the node root.
	/// </summary>
	public static Transform Build(Action<Transform> addScreens)
	{
		EngineHost.BeginBuild();
		GameObject managers = Node("GlobalManager", null);
		foreach (string name in new[] { "EWDataManager", "PlayerAccountManager", "PluginManager", "IAPManager", "SoundManager", "MailManager", "GuildManager", "SydanoManager" })
			managers.AddComponent(name);

		UIManager manager = Node<UIManager>("UI Root", null);
		Transform nodes = Node("UINodes", manager.transform).transform;
		manager._uiNodeRoot = nodes;
		if (addScreens != null)
			addScreens(nodes);
		Node<UIConnection>("UIConnection", nodes);

		MessageBoxCamera camera = Node<MessageBoxCamera>("MessageBoxCamera", null);
		camera._uiCamera = camera.gameObject.AddComponent<Camera>();
		UIMessageBoxManager boxes = Node<UIMessageBoxManager>("UIMessageBoxManager", null);
		boxes._MB_OK = BoxPrefab("MB_OK", "Button(OK)");
		boxes._MB_OKCANCEL = BoxPrefab("MB_OKCANCEL", "Button(OK)", "Button(Cancel)");
		EngineHost.EndBuild();
		return nodes;
	}

	static GameObject BoxPrefab(string name, params string[] buttons)
	{
		GameObject box = EngineHost.CreatePrefab(name);
		box.AddComponent<UIPanel>();
		UIMessageBox mb = box.AddComponent<UIMessageBox>();
		Transform panel = Node("Panel", box.transform).transform;
		mb._caption = Node<UILabel>("Caption", panel);
		mb._text = Node<UILabel>("Text", panel);
		foreach (string b in buttons)
			Node<UILabel>("Label", Node(b, panel).transform);
		return box;
	}

	/// <summary>The login screen: the children UILogin.Awake finds by path.</summary>
	public static void AddLoginMain(Transform nodes)
	{
		GameObject main = Node("LoginMain", nodes);
		main.AddComponent<UILogin>();
		Node<UITexture>("Texture", Node("ButtonGroup", main.transform).transform);
		GameObject signUpOrLogin = Node("SignUpOrLogin", Node("LoginSignUpContainer", main.transform).transform);
		signUpOrLogin.AddComponent<UIScrollView>();
		signUpOrLogin.AddComponent<UICenterOnChild>();
		Node("CustomService", signUpOrLogin.transform);
		Transform tab = Node("Tab", signUpOrLogin.transform).transform;
		foreach (string name in new[] { "SignUpTab", "LoginTab" })
		{
			UIButton button = Node<UIButton>(name, tab);
			Node("Select", button.transform);
			Node("UnSelect", button.transform);
		}
		Node("FacebookSignIn", tab);
		Transform signUp = Node("SignUpContent", tab).transform;
		foreach (string input in new[] { "Account", "Email", "Password", "PasswordConfirm" })
			Node<UIInput>(input, signUp);
		Transform login = Node("LoginContent", tab).transform;
		foreach (string input in new[] { "Account", "Password" })
			Node<UIInput>(input, login);
	}

	/// <summary>The login scene: Login opens LoginMain on its Start.</summary>
	public static UILogin OpenLogin()
	{
		new GameObject("Login").AddComponent<Login>();
		EngineHost.Step(0.033f);
		return UIManager.Instance._uiNodeRoot.Find("LoginMain").GetComponent<UILogin>();
	}

	/// <summary>Steps frames (in real time, for the sockets) until done() holds; false after the time limit.</summary>
	public static bool StepUntil(Func<bool> done, int maxMs = 10000)
	{
		DateTime until = DateTime.Now.AddMilliseconds(maxMs);
		while (!done())
		{
			if (DateTime.Now > until)
				return false;
			EngineHost.Step(0.033f);
			Thread.Sleep(2);
		}
		return true;
	}

	/// <summary>The message box on screen (under the message box camera), or null.</summary>
	public static UIMessageBox OpenBox()
	{
		return MessageBoxCamera.Instance.GetComponentInChildren<UIMessageBox>();
	}

	/// <summary>A login reply as the login server writes it.</summary>
	public static string LoginReply(string token, string session, string lastType, string[] servers, int edgePort)
	{
		Hashtable reply = new Hashtable();
		reply["token"] = token;
		reply["session_id"] = session;
		reply["player_id"] = "p-" + session;
		reply["last_type"] = lastType;
		reply["sname"] = SydanoJson.jsonEncode(new ArrayList(servers));
		reply["address"] = "127.0.0.1";
		reply["port"] = edgePort;
		return SydanoJson.jsonEncode(reply);
	}
}
