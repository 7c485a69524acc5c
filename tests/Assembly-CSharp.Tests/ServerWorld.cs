using System;
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;

/// <summary>
/// A player signed in to the game's servers as the program reaches them: the stand-ins of stubs/Server
/// (a store in memory), their certificate trusted for the test, the client pointed at them as the
/// serverpost reply would point it, a guest login through the client over HTTP and TLS, the game server
/// "s1" entered, the account's info and a role's info asked for by PlayerAccountManager.
/// </summary>
public sealed class ServerWorld : IDisposable
{
	public const string ServerName = "s1";

	public readonly StandIns Servers;

	/// <summary>A new role's bag as the program gives it (server.json's newPlayer.role.inventory).</summary>
	public JsonNode StartingBag;

	/// <summary>prepare: what the test puts over the host's world (its tables and assets, more screens) before the sign-in.</summary>
	public ServerWorld(EW_CONST.ROLETYPE role = EW_CONST.ROLETYPE.WARRIOR, Action prepare = null)
	{
		Servers = new StandIns(GameServer.DefaultContentRoot, null, 0, null);
		// A test's new role starts with an empty bag, each test giving it what it needs; the program's new
		// role wears server.json's starting outfit (StartingBag).
		StartingBag = Servers.Game.NewPlayerTemplate["role"]["inventory"].DeepClone();
		Servers.Game.NewPlayerTemplate["role"]["inventory"] = JsonNode.Parse("{\"item\":{},\"equipment\":{}}");
		Servers.Trust();
		LoginWorld.Reset(Servers.Login.Port);
		SydanoChatConfigs.SydaNoChatHostDefault = "127.0.0.1";
		SydanoChatConfigs.SydaNoChatPortDefault = Servers.Chat.Port;
		LoginWorld.AddServer(ServerName, "normal");
		LoginWorld.Build();
		if (prepare != null)
			prepare();
		// SydanoManager.Start sets the client up on the first frame.
		EngineHost.Step(0.033f);

		string failed = null;
		SydanoClient.Instance().StartSydanoByGuest((ok, info) => failed = ok ? null : info);
		Require(() => SydanoClient.Instance().CurrentSydanoState == SydanoCore.SydanoStates.GS_Connected, () => "guest login: " + failed + " state " + SydanoClient.Instance().CurrentSydanoState + " login requests " + Servers.Login.Received.Count + " edge " + Servers.Edge.Received.Count);

		PlayerAccountManager.Instance.RequestAccountInfo();
		Require(() => !string.IsNullOrEmpty(PlayerAccountManager.Instance.accountInfo.curPlayerID), () => "account info");
		SignInAs(role);
	}

	/// <summary>Asks for a role's info (made on the server when the account has none), as character selection does.</summary>
	public void SignInAs(EW_CONST.ROLETYPE role)
	{
		bool updated = false;
		Action done = () => updated = true;
		PlayerAccountManager.Instance.accountInfo.curRoleType = role;
		PlayerAccountManager.Instance.RegisterCallbackOnRoleUpdated(done);
		PlayerAccountManager.Instance.RequestRoleInfo();
		Require(() => updated, () => "role info of " + role);
		PlayerAccountManager.Instance.DeregisterCallbackOnRoleUpdated(done);
	}

	/// <summary>The signed-in player as the edge stand-in keeps it.</summary>
	public JsonObject Player
	{
		get { return Servers.Data.Players(ServerName).First(p => (string)p["player_id"] == PlayerAccountManager.Instance.accountInfo.curPlayerID); }
	}

	/// <summary>Sends a request as a manager does and steps frames until its reply has been handled.</summary>
	public BnMessage Send(Hashtable payload)
	{
		BnMessage reply = null;
		SydanoClient.Instance().SendBnMessage(payload, message => reply = message);
		Require(() => reply != null, () => "a reply to " + payload["messageType"]);
		return reply;
	}

	/// <summary>Steps frames (real time, for the sockets) until done() holds, as LoginWorld.StepUntil.</summary>
	public static bool StepUntil(Func<bool> done, int maxMs = 10000)
	{
		return LoginWorld.StepUntil(done, maxMs);
	}

	static void Require(Func<bool> done, Func<string> what)
	{
		if (!LoginWorld.StepUntil(done))
			throw new InvalidOperationException("no answer in time: " + what());
	}

	public void Dispose()
	{
		LoginWorld.Clean();
		Servers.Dispose();
	}
}
