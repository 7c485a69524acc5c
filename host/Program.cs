// The program's start: does what Unity does for the game and no more. It runs the stand-in server
// (stubs/Server) on 127.0.0.1, has every HTTP request of the game go to it, builds the boot scene (a
// GameObject carrying Boot), then steps the engine stand-in's frame loop; each scene the code loads
// with Application.LoadLevel is built by Scenes. It prints the scenes entered and the screens opened.
//
//   dotnet run --project host [-- until=login|none] [frames=N] [dt=SECONDS] [port=P] [fresh]
//     until=login  stop once the login screen is open (default); none: run all frames
//     frames=N     stop after N frames at most (default 3000)
//     dt=SECONDS   game time of one frame (default 0.033)
//     port=P       port of the stand-in server (default: a free one)
//     fresh        start with no saved data (PlayerPrefs, cache, the servers' accounts) from an earlier run
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using StandInServer;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string until = "login";
			int maxFrames = 3000;
			float dt = 0.033f;
			int port = 0;
			bool fresh = false;
			foreach (string arg in args)
			{
				string[] kv = arg.Split('=', 2);
				switch (kv[0])
				{
					case "until": until = kv[1]; break;
					case "frames": maxFrames = int.Parse(kv[1]); break;
					case "dt": dt = float.Parse(kv[1], System.Globalization.CultureInfo.InvariantCulture); break;
					case "port": port = int.Parse(kv[1]); break;
					case "fresh": fresh = true; break;
					default:
						Console.Error.WriteLine("unknown argument: " + arg);
						return 2;
				}
			}

			// Saved data lives beside the build output (the engine stand-in's default folders, the
			// servers' store).
			if (fresh)
			{
				File.Delete(StandIns.DefaultStateFile);
				foreach (string dir in new[] { Application.persistentDataPath, Application.temporaryCachePath })
				{
					Directory.Delete(dir, true);
					Directory.CreateDirectory(dir);
				}
			}

			StandIns servers = new StandIns(GameServer.DefaultContentRoot, StandIns.DefaultStateFile, port, line => Console.WriteLine("[server] " + line));
			GameServer server = servers.Bundle;
			// The game's TLS client checks the edge and chat certificates: trusted for this run only.
			servers.Trust();
			Console.WriteLine("[host] stand-in servers on 127.0.0.1: bundle host and login http://" + server.Authority + "/, edge port "
				+ servers.Edge.Port + ", chat port " + servers.Chat.Port);

			// The one setting that points the game at this machine: every HTTP request goes to the
			// stand-in server as its proxy (it answers by path and never connects out). The first
			// address, that of serverpost.json, is fixed in the code; the stand-in's reply then gives
			// 127.0.0.1:port for bundles and login.
			WebProxy proxy = new WebProxy("http://" + server.Authority + "/") { BypassProxyOnLocal = false };
			HttpClient.DefaultProxy = proxy;
#pragma warning disable SYSLIB0014
			WebRequest.DefaultWebProxy = proxy;
#pragma warning restore SYSLIB0014

			Scenes scenes = new Scenes();
			EngineHost.SceneNames.AddRange(Scenes.BuildOrder);
			EngineHost.SceneBuilder = scenes.Build;

			EngineHost.LoadScene(Scenes.BootScene);

			int frame = 0;
			bool reached = false;
			for (; frame < maxFrames; frame++)
			{
				EngineHost.Step(dt);
				scenes.ReportScreens();
				if (until == "login" && scenes.LoginScreenOpen)
				{
					reached = true;
					break;
				}
				if (EngineHost.QuitRequested || scenes.StoppedAtUnknownScene)
					break;
				// Gives the requests in flight (other threads) time to finish, as frames would.
				Thread.Sleep(2);
			}

			Console.WriteLine("[host] stopped after " + frame + " frames, scene \"" + Application.loadedLevelName + "\""
				+ (reached ? ", login screen open" : string.Empty)
				+ ", " + EngineHost.ErrorCount + " errors, " + EngineHost.ExceptionCount + " exceptions");
			servers.Dispose();
			return until == "login" && !reached ? 1 : 0;
		}
	}
}
