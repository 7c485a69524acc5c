using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

/// <summary>
/// Test helper: a tiny HTTP server on 127.0.0.1 whose replies a test computes from each request's
/// path; it records the paths asked for. While Proxy is set to it, requests the game makes to other
/// hosts (its fixed addresses) come here too, as to a proxy (absolute-form requests).
/// </summary>
public sealed class LoopbackServer : IDisposable
{
	public delegate byte[] Handler(string path);

	/// <summary>The proxy of every HTTP request of this test run: none unless a test sets Target.</summary>
	sealed class SwitchProxy : IWebProxy
	{
		public ICredentials Credentials { get; set; }

		public Uri GetProxy(Uri destination)
		{
			return s_proxyTarget;
		}

		public bool IsBypassed(Uri host)
		{
			return s_proxyTarget == null || host.IsLoopback;
		}
	}

	static volatile Uri s_proxyTarget;

	[ModuleInitializer]
	internal static void InstallProxy()
	{
		HttpClient.DefaultProxy = new SwitchProxy();
	}

	readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
	readonly Handler _handler;
	readonly List<string> _requests = new List<string>();

	public LoopbackServer(Handler handler)
	{
		_handler = handler;
		_listener.Start();
		Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>Sends the requests for hosts other than loopback to this server.</summary>
	public LoopbackServer AsProxy()
	{
		s_proxyTarget = new Uri("http://" + Root + "/");
		return this;
	}

	public int Port { get; private set; }

	/// <summary>"127.0.0.1:port", as the game writes a server root.</summary>
	public string Root
	{
		get { return "127.0.0.1:" + Port; }
	}

	/// <summary>The paths asked for so far.</summary>
	public string[] Requests
	{
		get
		{
			lock (_requests)
				return _requests.ToArray();
		}
	}

	void Serve()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = _listener.AcceptTcpClient();
			}
			catch (Exception)
			{
				return;
			}
			ThreadPool.QueueUserWorkItem(_ => Answer(client));
		}
	}

	void Answer(TcpClient client)
	{
		using (client)
		{
			NetworkStream stream = client.GetStream();
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
			while (!string.IsNullOrEmpty(reader.ReadLine()))
			{
			}
			string target = requestLine.Length > 1 ? requestLine[1] : "/";
			string path = target.StartsWith("http", StringComparison.Ordinal) ? new Uri(target).AbsolutePath : target.Split('?')[0];
			lock (_requests)
				_requests.Add(path);
			byte[] body = null;
			try
			{
				body = _handler(path);
			}
			catch (Exception)
			{
			}
			string status = body == null ? "404 Not Found" : "200 OK";
			body = body ?? Encoding.UTF8.GetBytes("not found");
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(body, 0, body.Length);
		}
	}

	public void Dispose()
	{
		if (s_proxyTarget != null && s_proxyTarget.Port == Port)
			s_proxyTarget = null;
		_listener.Stop();
	}

	public static byte[] Text(string text)
	{
		return Encoding.UTF8.GetBytes(text);
	}

	/// <summary>A bundle as the asset bundles package reads it: a zip of files by resource path.</summary>
	public static byte[] Bundle(params string[] pathsAndTexts)
	{
		using (MemoryStream memory = new MemoryStream())
		{
			using (ZipArchive zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
			{
				for (int i = 0; i < pathsAndTexts.Length; i += 2)
				{
					using (StreamWriter writer = new StreamWriter(zip.CreateEntry(pathsAndTexts[i]).Open()))
						writer.Write(pathsAndTexts[i + 1]);
				}
			}
			return memory.ToArray();
		}
	}

	public static string Md5(byte[] data)
	{
		return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
	}

	/// <summary>Runs frames until the condition holds (requests finish on other threads).</summary>
	public static bool StepUntil(Func<bool> condition, int maxFrames = 500)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition())
				return true;
			UnityEngine.EngineHost.Step(0.033f);
			Thread.Sleep(5);
		}
		return condition();
	}
}
