// Stand-in servers, run on their own: dotnet run --project stubs/Server -- [port=8123] [content=<folder>] [state=<file>] [fresh]
// Listens on 127.0.0.1 only and prints each request it serves until stopped.
using System;
using System.IO;
using System.Threading;

namespace StandInServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8123;
			string content = GameServer.DefaultContentRoot;
			string state = StandIns.DefaultStateFile;
			foreach (string arg in args)
			{
				if (arg.StartsWith("port=", StringComparison.Ordinal))
					port = int.Parse(arg.Substring(5));
				else if (arg.StartsWith("content=", StringComparison.Ordinal))
					content = arg.Substring(8);
				else if (arg.StartsWith("state=", StringComparison.Ordinal))
					state = arg.Substring(6);
				else if (arg == "fresh")
					File.Delete(state);
			}

			using (StandIns servers = new StandIns(content, state, port, line => Console.WriteLine("[server] " + line)))
			{
				servers.Trust();
				Console.WriteLine("[server] bundle host on http://" + servers.Bundle.Authority + "/ (content " + content + "), login on port "
					+ servers.Login.Port + ", edge on " + servers.Edge.Port + ", chat on " + servers.Chat.Port + " (state " + state + ")");

				ManualResetEvent quit = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
				quit.WaitOne();
			}
			return 0;
		}
	}
}
