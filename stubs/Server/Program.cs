// Stand-in server, run on its own: dotnet run --project stubs/Server -- [port=8123] [content=<folder>]
// Listens on 127.0.0.1 only and prints each request it serves until stopped.
using System;
using System.Threading;

namespace StandInServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8123;
			string content = GameServer.DefaultContentRoot;
			foreach (string arg in args)
			{
				if (arg.StartsWith("port=", StringComparison.Ordinal))
					port = int.Parse(arg.Substring(5));
				else if (arg.StartsWith("content=", StringComparison.Ordinal))
					content = arg.Substring(8);
			}

			GameServer server = new GameServer(content);
			server.Log = line => Console.WriteLine("[server] " + line);
			server.Start(port);
			Console.WriteLine("[server] listening on http://" + server.Authority + "/ (content " + content + ")");

			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
