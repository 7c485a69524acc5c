using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// What the login path needs, built by the host's scenes: the managers that GlobalManager adds
/// (SydanoManager runs the network client each frame), the UI root with its screens, the message box
/// manager with its prefabs, and each scene the code loads; settings that point the client at the
/// test's loopback servers; and the frame loop, stepped in real time since replies come over real sockets.
/// </summary>
public static class LoginWorld
{
	/// <summary>The scenes the code loaded after the login scene, in order.</summary>
	public static readonly List<string> LoadedScenes = new List<string>();

	/// <summary>A fresh engine and network client, the client pointed at the login server on loopback.</summary>
	public static void Reset(int loginPort)
	{
		EngineHost.Reset();
		LoadedScenes.Clear();
		Host.Scenes scenes = new Host.Scenes();
		EngineHost.SceneBuilder = name =>
		{
			LoadedScenes.Add(name);
			scenes.Build(name);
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
		SelectChar.NeedShowSelectChar = false;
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

	/// <summary>
	/// The kept objects of the splash and ui scenes, as the host builds them (with the assets the
	/// scenes load): GlobalManager with its managers, the UI root with its screens, the message boxes.
	/// Returns the UI root's node root.
	/// </summary>
	public static Transform Build()
	{
		EngineHost.BeginBuild();
		Host.Scenes.RegisterAssets();
		Host.Scenes.BuildGlobalManager();
		Transform nodes = Host.Scenes.BuildUIRoot();
		Host.Scenes.BuildMessageBoxManager();
		EngineHost.EndBuild();
		return nodes;
	}

	/// <summary>The login scene (Login opens LoginMain on its Start); the scenes loaded from here on are recorded.</summary>
	public static UILogin OpenLogin()
	{
		Application.LoadLevel("login");
		EngineHost.Step(0.033f);
		EngineHost.Step(0.033f);
		LoadedScenes.Clear();
		return UIManager.Instance._uiNodeRoot.Find("LoginMain").GetComponent<UILogin>();
	}

	/// <summary>A tap on the button (or toggle) at the path under the screen: the click it gets, then a frame.</summary>
	public static void Tap(Component screen, string path)
	{
		screen.transform.Find(path).SendMessage("OnClick");
		EngineHost.Step(0.033f);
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

	/// <summary>The newest message box on screen (under the message box camera), or null.</summary>
	public static UIMessageBox OpenBox()
	{
		UIMessageBox[] boxes = MessageBoxCamera.Instance.GetComponentsInChildren<UIMessageBox>();
		return boxes.Length == 0 ? null : boxes[boxes.Length - 1];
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
