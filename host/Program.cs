// The program's start: does what Unity does for the game and no more. It runs the stand-in server
// (stubs/Server) on 127.0.0.1, has every HTTP request of the game go to it, builds the boot scene (a
// GameObject carrying Boot), then steps the engine stand-in's frame loop; each scene the code loads
// with Application.LoadLevel is built by Scenes. It prints the scenes entered and the screens opened.
// With input (standard input redirected, or the argument input) it then plays the player's typed
// commands (TypedInput), stepping frames between them and while none is typed, until the end of input.
//
//   dotnet run --project host [-- until=login|none] [frames=N] [dt=SECONDS] [port=P] [fresh] [input]
//     until=login  stop (or, with input, start the commands) once the login screen is open (default);
//                  none: run all frames (with input: start the commands at once)
//     frames=N     stop after N frames at most before the commands (default 3000)
//     dt=SECONDS   game time of one frame (default 0.033)
//     port=P       port of the stand-in server (default: a free one)
//     fresh        start with no saved data (PlayerPrefs, cache, the servers' accounts) from an earlier run
//     input        read commands from standard input even from a terminal (e.g. printf 'show\n' | dotnet run --project host)
using System;
using System.Collections.Concurrent;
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
			bool typed = Console.IsInputRedirected;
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
					case "input": typed = true; break;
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

			// The one setting that points the game at this machine: every HTTP request to another
			// machine goes to the stand-in server as its proxy (it answers by path and never connects
			// out); those to 127.0.0.1 (the login stand-in) go straight. The first
			// address, that of serverpost.json, is fixed in the code; the stand-in's reply then gives
			// 127.0.0.1:port for bundles and login.
			WebProxy proxy = new WebProxy("http://" + server.Authority + "/") { BypassProxyOnLocal = true };
			HttpClient.DefaultProxy = proxy;
#pragma warning disable SYSLIB0014
			WebRequest.DefaultWebProxy = proxy;
#pragma warning restore SYSLIB0014

			Scenes scenes = new Scenes();
			EngineHost.SceneNames.AddRange(Scenes.BuildOrder);
			EngineHost.SceneBuilder = scenes.Build;

			EngineHost.LoadScene(Scenes.BootScene);

			TypedInput input = typed ? new TypedInput(dt) : null;
			int frame = 0;
			bool reached = false;
			bool stopped = false;
			// One frame of the game; false once the game quits or enters a scene the host does not build.
			Func<bool> step = () =>
			{
				if (input != null)
					input.BeforeFrame();
				EngineHost.Step(dt);
				frame++;
				if (input != null)
					input.AfterFrame();
				scenes.ReportScreens();
				stopped = EngineHost.QuitRequested || scenes.StoppedAtUnknownScene;
				return !stopped;
			};
			// The start-up (all frames without input and until=none; with input and until=none, none).
			bool startUp = input == null || until == "login";
			while (startUp && frame < maxFrames)
			{
				if (!step())
					break;
				if (until == "login" && scenes.LoginScreenOpen)
				{
					reached = true;
					break;
				}
				// Gives the requests in flight (other threads) time to finish, as frames would.
				Thread.Sleep(2);
			}

			if (input != null && !stopped && (reached || until != "login"))
			{
				BlockingCollection<string> lines = new BlockingCollection<string>();
				new Thread(() =>
				{
					string line;
					while ((line = Console.In.ReadLine()) != null)
						lines.Add(line);
					lines.CompleteAdding();
				}) { IsBackground = true }.Start();
				while (true)
				{
					string line;
					if (input.FramesDue == 0 && lines.TryTake(out line))
					{
						input.Run(line);
						continue;
					}
					if (input.FramesDue == 0 && !input.Pending && lines.IsCompleted)
						break;
					if (!step())
						break;
					// The game runs in real time, so a wait lets its seconds pass for the servers too.
					Thread.Sleep((int)(dt * 1000));
				}
			}

			Console.WriteLine("[host] stopped after " + frame + " frames, scene \"" + Application.loadedLevelName + "\""
				+ (reached ? ", login screen open" : string.Empty)
				+ ", " + EngineHost.ErrorCount + " errors, " + EngineHost.ExceptionCount + " exceptions");
			servers.Dispose();
			// The player's process ends with its threads (the edge and chat send threads wait forever).
			Environment.Exit(until == "login" && !reached ? 1 : 0);
			return 0;
		}
	}
}
