using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Server selection: after email sign-up the selectServer scene opens UISelectServer, whose list
// (UIServerList) offers the server group's servers; its start button names the server that the
// select-server message carries. The default choice follows the server group.
public class SelectServerTests : IDisposable
{
	public void Dispose()
	{
		LoginWorld.Clean();
	}

	static UIInput Input(Transform signUp, string name)
	{
		return signUp.Find(name).GetComponent<UIInput>();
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
			LoginWorld.Build();
			UILogin ui = LoginWorld.OpenLogin();

			// Sign-up: its checks pass (a new name of 6 to 12 letters and digits, no bad word).
			LoginWorld.Tap(ui, "ButtonGroup/Account");
			LoginWorld.Tap(ui, "LoginSignUpContainer/SignUpOrLogin/Tab/SignUpTab");
			Transform signUp = ui.transform.Find("LoginSignUpContainer/SignUpOrLogin/Tab/SignUpContent");
			Input(signUp, "Account").value = "newbie7";
			Input(signUp, "Email").value = "newbie7@example.com";
			Input(signUp, "Password").value = "pw";
			Input(signUp, "PasswordConfirm").value = "pw";
			LoginWorld.Tap(signUp, "EmailSignUp");

			Transform selectServer = UIManager.Instance._uiNodeRoot.Find("UISelectServer");
			Assert.True(LoginWorld.StepUntil(() => selectServer.gameObject.activeSelf));
			Assert.Equal(new[] { "selectServer" }, LoginWorld.LoadedScenes.ToArray());
			Assert.Equal(SydanoCore.SydanoStates.GS_SelectServer, SydanoClient.Instance().CurrentSydanoState);
			Assert.Equal("newbie7@example.com", ((Hashtable)SydanoJson.jsonDecode(servers.Login.Received.Single().Form["account_info"]))["email"]);
			// No server used before: the newest is chosen.
			UILabel chosen = selectServer.Find("ChangeServerButton/ServerNameLabel").GetComponent<UILabel>();
			Assert.Equal("IDS_SERVER_NAME_SOUTH", chosen.text);

			// The player opens the list (a button per server, and the recent and newest ones) and picks the first server.
			LoginWorld.Tap(selectServer, "ChangeServerButton");
			Transform list = UIManager.Instance._uiNodeRoot.Find("UIServerList");
			Assert.True(list.gameObject.activeSelf);
			UIButton[] pageButtons = list.Find("ServerList/ContentPanel/ServerPagesGrid").GetComponentsInChildren<UIButton>();
			Assert.Equal(new[] { "IDS_SERVER_NAME_NORTH", "IDS_SERVER_NAME_SOUTH" }, pageButtons.Select(b => b.GetComponentInChildren<UILabel>().text).ToArray());
			pageButtons[0].SendMessage("OnClick");
			EngineHost.Step(0.033f);
			Assert.False(list.gameObject.activeSelf);
			Assert.Equal("IDS_SERVER_NAME_NORTH", chosen.text);

			// Start: the select-server message names it; the account's info then leads on to character selection.
			LoginWorld.Tap(selectServer, "StartButton");
			Assert.True(LoginWorld.StepUntil(() => LoginWorld.LoadedScenes.Contains("selectChar")));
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
			LoginWorld.Build();
			List<string> results = new List<string>();
			SydanoClient.Instance().StartSydanoByEmailLogin((ok, info) => results.Add(ok + ":" + info), "knight01", "pw");

			Assert.True(LoginWorld.StepUntil(() => results.Count > 0));
			// Whatever the edge answered, a refused selection is 644.
			Assert.Equal(new[] { "False:644" }, results.ToArray());
		}
	}

	[Fact]
	public void AnEdgeServerThatRefusesTheConnectionShowsTheConnectionError()
	{
		// A port nobody listens on: the connect is refused.
		System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		closed.Start();
		int port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		using (LoginStandIn login = new LoginStandIn(r => Tuple.Create(200, LoginWorld.LoginReply("tok", "sess", "email", new[] { "east" }, port))))
		{
			LoginWorld.Reset(login.Port);
			LoginWorld.AddServer("east", "normal");
			LoginWorld.Build();
			SydanoClient.Instance().StartSydanoByEmailLogin((ok, info) => { }, "knight01", "pw");

			Assert.True(LoginWorld.StepUntil(() => LoginWorld.OpenBox() != null));
			Assert.Equal(CGSErrorCodeManager.GetString(601), LoginWorld.OpenBox()._text.text);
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
