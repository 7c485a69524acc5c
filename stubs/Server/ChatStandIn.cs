using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StandInServer
{
	/// <summary>
	/// Stand-in for the chat server, over the TLS of an EdgeStandIn (127.0.0.1, a certificate made for
	/// this run). It reads the lines the game writes ("CMD target content\r\n") and answers in its frames (an
	/// int32 length, then the JSON of cmd, from, to, content, timestamp): IDENTITY names the connection after
	/// the session's player (identify returns null to refuse: the connection is closed); JOIN (of a room that
	/// mayJoin allows the player) and QUIT change the room's members and are told to them; NORMAL goes to every
	/// member of the room, the sender too.
	/// </summary>
	public sealed class ChatStandIn : IDisposable
	{
		sealed class Client
		{
			public SslStream Stream;
			public string Player;
		}

		readonly EdgeStandIn _tls;
		readonly Func<string, string, string> _identify;
		readonly Func<string, string, bool> _mayJoin;
		readonly List<Client> _connected = new List<Client>();
		readonly Dictionary<string, List<Client>> _rooms = new Dictionary<string, List<Client>>();

		/// <summary>Each line received, as "player: line" (the player empty before IDENTITY).</summary>
		public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

		/// <summary>identify: (device id, session id) -> player id, or null; mayJoin: (player id, room) -> whether it may enter (null: any room).</summary>
		public ChatStandIn(Func<string, string, string> identify, Func<string, string, bool> mayJoin = null)
		{
			_identify = identify;
			_mayJoin = mayJoin;
			_tls = new EdgeStandIn(Serve);
		}

		public int Port
		{
			get { return _tls.Port; }
		}

		public void Trust()
		{
			_tls.Trust();
		}

		/// <summary>Another player's connection (already identified, in no room), for the test to write lines to.</summary>
		public StreamWriter Connect(TcpClient client, string session)
		{
			SslStream ssl = _tls.Connect(client);
			StreamWriter writer = new StreamWriter(ssl, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
			writer.WriteLine("IDENTITY other " + session);
			return writer;
		}

		/// <summary>Whether a player has an identified connection.</summary>
		public bool Connected(string player)
		{
			lock (_connected)
				return _connected.Exists(c => c.Player == player);
		}

		public List<string> Members(string room)
		{
			lock (_rooms)
			{
				List<string> names = new List<string>();
				List<Client> members;
				if (_rooms.TryGetValue(room, out members))
					foreach (Client c in members)
						names.Add(c.Player);
				return names;
			}
		}

		void Serve(SslStream ssl)
		{
			Client me = new Client { Stream = ssl };
			StreamReader reader = new StreamReader(ssl, new UTF8Encoding(false));
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					Received.Enqueue((me.Player ?? string.Empty) + ": " + line);
					string[] parts = line.Split(new[] { ' ' }, 3);
					string cmd = parts[0];
					string target = parts.Length > 1 ? parts[1] : string.Empty;
					string content = parts.Length > 2 ? parts[2] : string.Empty;
					if (cmd == "IDENTITY")
					{
						me.Player = _identify(target, content);
						if (me.Player == null)
							return;
						lock (_connected)
							_connected.Add(me);
						Send(me, "IDENTITY", "server", me.Player, "ok");
						continue;
					}
					if (me.Player == null)
						return;
					// Asked outside the rooms' lock: the store's lock is taken there.
					bool mayJoin = cmd != "JOIN" || _mayJoin == null || _mayJoin(me.Player, target);
					List<Client> members;
					lock (_rooms)
					{
						if (!_rooms.TryGetValue(target, out members))
							_rooms[target] = members = new List<Client>();
						if (cmd == "JOIN" && mayJoin && !members.Contains(me))
							members.Add(me);
						if (!members.Contains(me))
							continue;
						members = new List<Client>(members);
						if (cmd == "QUIT")
							_rooms[target].Remove(me);
					}
					foreach (Client member in members)
						Send(member, cmd, me.Player, target, content);
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				lock (_connected)
					_connected.Remove(me);
				lock (_rooms)
					foreach (List<Client> members in _rooms.Values)
						members.Remove(me);
			}
		}

		static void Send(Client to, string cmd, string from, string room, string content)
		{
			JsonObject message = new JsonObject { ["cmd"] = cmd, ["from"] = from, ["to"] = room, ["content"] = content,
				["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
			byte[] json = Encoding.UTF8.GetBytes(message.ToJsonString());
			byte[] frame = new byte[4 + json.Length];
			BitConverter.GetBytes(json.Length).CopyTo(frame, 0);
			json.CopyTo(frame, 4);
			lock (to)
			{
				try
				{
					to.Stream.Write(frame, 0, frame.Length);
					to.Stream.Flush();
				}
				catch (Exception)
				{
				}
			}
		}

		public void Dispose()
		{
			_tls.Dispose();
		}
	}
}
