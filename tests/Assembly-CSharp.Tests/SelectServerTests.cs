using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Server selection: after email sign-up the selectServer scene opens UISelectServer; its start button
// names the server that the select-server message carries. The default choice follows the server group.
public class SelectServerTests : IDisposable
{
	public void Dispose()
	{
		LoginWorld.Clean();
	}

	static void AddSelectServer(Transform nodes)
	{
		GameObject node = new GameObject("UISelectServer");
		node.transform.parent = nodes;
		node.AddComponent<UISelectServer>();
		GameObject button = new GameObject("ChangeServerButton");
		button.transform.parent = node.transform;
		foreach (string name in new[] { "ServerNameLabel", "ServerStatusSprite", "Texture" })
		{
			GameObject child = new GameObject(name);
			child.transform.parent = name == "Texture" ? node.transform : button.transform;
			if (name == "ServerNameLabel") child.AddComponent<UILabel>();
			else if (name == "ServerStatusSprite") child.AddComponent<UISprite>();
			else child.AddComponent<UITexture>();
		}
	}

	[Fact]
	public void SignUpOpensServerSelectionAndStartSendsTheChosenServer()
	{
		using (StandIns servers = new StandIns(GameServer.DefaultContentRoot, null, 0, null))
		{
			servers.Trust();
			LoginWorld.Reset(servers.Login.Port);
			LoginWorld.AddServer("north", "normal");
			LoginWorld.AddServer("south", "new");
			LoginWorld.Build(nodes => { LoginWorld.AddLoginMain(nodes); AddSelectServer(nodes); });
			LoginWorld.BuildScene = name => { if (name == "selectServer") new GameObject("SelectServer").AddComponent<SelectServer>(); };
			UILogin ui = LoginWorld.OpenLogin();

			// Message_EmailSignUp's call once its checks pass (they read the bad-word lists from the data
			// bundles): UILogin's OnShowSelectServer is the server-selection input.
			List<bool> loggedIn = new List<bool>();
			SydanoClient.Instance().StartSydanoByEmailRegister((ok, info) => loggedIn.Add(ok), () => ui.SendMessage("OnShowSelectServer"),
				"newbie7", "pw", "newbie7@example.com");

			Transform selectServer = UIManager.Instance._uiNodeRoot.Find("UISelectServer");
			Assert.True(LoginWorld.StepUntil(() => selectServer.gameObject.activeSelf));
			Assert.Equal(new[] { "selectServer" }, LoginWorld.LoadedScenes.ToArray());
			Assert.Equal(SydanoCore.SydanoStates.GS_SelectServer, SydanoClient.Instance().CurrentSydanoState);
			Assert.Equal("newbie7@example.com", ((Hashtable)SydanoJson.jsonDecode(servers.Login.Received.Single().Form["account_info"]))["email"]);

			// The player picks the first server and presses start.
			UISelectServer.CurSelectedServerInfo = ServerpostUtil.GetServerNameInfoByName("north");
			selectServer.SendMessage("Message_StartButton");

			Assert.True(LoginWorld.StepUntil(() => loggedIn.Count > 0));
			Assert.Equal(new[] { true }, loggedIn.ToArray());
			EdgeRequest select = servers.Edge.Next();
			Assert.Equal("ssre", select.Type);
			Assert.Equal("north", ((Hashtable)SydanoJson.jsonDecode(select.Payload))["sname"]);
		}
	}

	[Fact]
	public void ARefusedServerSelectionReportsAFailedLogin()
	{
		using (EdgeStandIn edge = new EdgeStandIn(r => new EdgeReply { Type = "ssrp", Status = 432, Payload = "{}" }))
		using (LoginStandIn login = new LoginStandIn(r => Tuple.Create(200, LoginWorld.LoginReply("tok", "sess", "email", new[] { "east" }, edge.Port))))
		{
			edge.Trust();
			LoginWorld.Reset(login.Port);
			LoginWorld.AddServer("east", "normal");
			LoginWorld.Build(null);
			List<string> results = new List<string>();
			SydanoClient.Instance().StartSydanoByEmailLogin((ok, info) => results.Add(ok + ":" + info), "knight01", "pw");

			Assert.True(LoginWorld.StepUntil(() => results.Count > 0));
			// Whatever the edge answered, a refused selection is 644.
			Assert.Equal(new[] { "False:644" }, results.ToArray());
		}
	}

	[Fact]
	public void TheDefaultServerIsTheLastUsedThenTheFirstLoggedInThenTheNewest()
	{
		LoginWorld.Reset(0);
		LoginWorld.AddServer("a", "normal");
		LoginWorld.AddServer("b", "normal");
		LoginWorld.AddServer("c", "new");
		Assert.Equal("c", ServerpostUtil.GetDefaultServerInfo().serverName);
		ServerpostUtil.LoggedInServers.Add("b");
		ServerpostUtil.LoggedInServers.Add("a");
		Assert.Equal("b", ServerpostUtil.GetDefaultServerInfo().serverName);
		ServerpostUtil.LastTimeServerName = "a";
		Assert.Equal("a", ServerpostUtil.GetDefaultServerInfo().serverName);
	}
}
