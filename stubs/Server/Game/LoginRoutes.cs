// Stand-in for the game's login server logic: /login, /register, /bind of SydanoHttplib's form posts
// (guest by device, email with a password, Facebook), answered from the accounts of GameData. A login
// opens a session for the edge server and points the client at the edge stand-in on 127.0.0.1.
using System;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public class LoginRoutes
	{
		readonly GameData _data;

		/// <summary>The edge stand-in's port, given to the client in each login reply.</summary>
		public int EdgePort;

		public LoginRoutes(GameData data)
		{
			_data = data;
		}

		public Tuple<int, string> Handle(LoginRequest request)
		{
			lock (_data.Lock)
			{
				return Tuple.Create(404, string.Empty);
			}
		}
	}
}
