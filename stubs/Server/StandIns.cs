// The game's servers on 127.0.0.1, started together: the bundle host (GameServer), the login server
// (LoginStandIn over LoginRoutes), the edge server (EdgeStandIn over EdgeGame) and the chat server
// (ChatStandIn), sharing one store (GameData) kept in a file. Trust() has this machine's TLS clients
// accept the edge and chat certificates until Dispose, as the game's client checks them.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public sealed class StandIns : IDisposable
	{
		public readonly GameData Data;
		public readonly GameServer Bundle;
		public readonly LoginRoutes LoginRoutes;
		public readonly LoginStandIn Login;
		public readonly EdgeGame Game;
		public readonly EdgeStandIn Edge;
		public readonly ChatStandIn Chat;

		/// <summary>Default store file: beside this assembly.</summary>
		public static string DefaultStateFile
		{
			get { return Path.Combine(AppContext.BaseDirectory, "standin-state.json"); }
		}

		/// <summary>content: the bundle host's folder; stateFile: the store (null: memory only); port: the bundle host's (0: any).</summary>
		public StandIns(string content, string stateFile, int port, Action<string> log)
		{
			Data = new GameData(stateFile);
			Game = new EdgeGame(Data) { Log = log };
			string settings = Path.Combine(content, "server.json");
			if (File.Exists(settings))
				Game.NewPlayerTemplate = (JsonNode.Parse(File.ReadAllText(settings)) as JsonObject)?["newPlayer"] as JsonObject;
			Edge = new EdgeStandIn(Game.Handle);
			Chat = new ChatStandIn(Game.ChatIdentity, Game.ChatMayJoin);
			Game.Online = Chat.Connected;
			LoginRoutes = new LoginRoutes(Data) { EdgePort = Edge.Port, Log = log };
			Login = new LoginStandIn(LoginRoutes.Handle);
			Bundle = new GameServer(content) { LoginPort = Login.Port, ChatPort = Chat.Port, Log = log };
			Bundle.Start(port);
		}

		public void Trust()
		{
			Edge.Trust();
			Chat.Trust();
		}

		public void Dispose()
		{
			Bundle.Stop();
			Login.Dispose();
			Chat.Dispose();
			Edge.Dispose();
		}
	}
}
