// Stand-in for the game servers' store: the accounts of the login server and, for each account and
// game server, its player (roles, level, XP, currencies, energy, items, mails, friends, guild,
// tutorials, missions ...), kept as JSON documents that the routes read and change. It is written to
// a file after every change, so a second start of the host finds the account (auto-login).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public class GameData
	{
		readonly string _file;
		readonly object _lock = new object();
		JsonObject _root;

		/// <summary>Sessions of this run: session id -> account id (not kept across starts: a start logs in again).</summary>
		readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();

		/// <summary>file: where the store is kept (null: in memory only).</summary>
		public GameData(string file)
		{
			_file = file;
			if (_file != null && File.Exists(_file))
				_root = JsonNode.Parse(File.ReadAllText(_file)) as JsonObject;
			if (_root == null)
				_root = new JsonObject();
			if (_root["accounts"] == null)
				_root["accounts"] = new JsonArray();
			if (_root["next_id"] == null)
				_root["next_id"] = 1;
		}

		/// <summary>The lock every route holds while it reads and changes the store.</summary>
		public object Lock
		{
			get { return _lock; }
		}

		public JsonArray Accounts
		{
			get { return (JsonArray)_root["accounts"]; }
		}

		/// <summary>A new number, unique in this store (ids of accounts, players, items, mails, guilds).</summary>
		public long NextId()
		{
			long id = EdgeGame.Num(_root, "next_id");
			_root["next_id"] = id + 1;
			return id;
		}

		public JsonObject FindAccount(Func<JsonObject, bool> match)
		{
			return Accounts.OfType<JsonObject>().FirstOrDefault(match);
		}

		public JsonObject Account(string accountId)
		{
			return FindAccount(a => (string)a["id"] == accountId);
		}

		public string OpenSession(JsonObject account)
		{
			string session = Guid.NewGuid().ToString("N");
			lock (_sessions)
				_sessions[session] = (string)account["id"];
			return session;
		}

		public JsonObject AccountOfSession(string session)
		{
			string id;
			lock (_sessions)
				if (session == null || !_sessions.TryGetValue(session, out id))
					return null;
			return Account(id);
		}

		/// <summary>Every player of every account on one game server.</summary>
		public IEnumerable<JsonObject> Players(string server)
		{
			foreach (JsonObject account in Accounts.OfType<JsonObject>())
			{
				JsonObject player = account["players"]?[server] as JsonObject;
				if (player != null)
					yield return player;
			}
		}

		public JsonObject Player(string server, string playerId)
		{
			return Players(server).FirstOrDefault(p => (string)p["player_id"] == playerId);
		}

		/// <summary>Writes the store to its file.</summary>
		public void Save()
		{
			if (_file == null)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_file)));
			File.WriteAllText(_file, _root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
