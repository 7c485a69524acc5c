using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandInServer
{
	/// <summary>One request to the login server: its path ("/login", "/register", "/bind") and form fields.</summary>
	public class LoginRequest
	{
		public string Path;
		public Dictionary<string, string> Form;
	}

	/// <summary>
	/// Stand-in for the login server: an HttpListener on 127.0.0.1 that answers each form post with
	/// the status and body that the handler computes from it. SydanoHttplib reaches it with WWW (real HTTP).
	/// </summary>
	public sealed class LoginStandIn : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly Func<LoginRequest, Tuple<int, string>> _handler;

		public readonly ConcurrentQueue<LoginRequest> Received = new ConcurrentQueue<LoginRequest>();

		public int Port { get; private set; }

		public LoginStandIn(Func<LoginRequest, Tuple<int, string>> handler)
		{
			_handler = handler;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			_listener.Start();
			Task.Run(Loop);
		}

		async Task Loop()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await _listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				string body;
				using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				Dictionary<string, string> form = new Dictionary<string, string>();
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] kv = pair.Split('=', 2);
					form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
				}
				LoginRequest request = new LoginRequest { Path = ctx.Request.Url.AbsolutePath, Form = form };
				Received.Enqueue(request);
				Tuple<int, string> reply = _handler(request);
				byte[] bytes = Encoding.UTF8.GetBytes(reply.Item2 ?? string.Empty);
				ctx.Response.StatusCode = reply.Item1;
				ctx.Response.ContentType = "application/json";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		public void Dispose()
		{
			_listener.Stop();
			_listener.Close();
		}
	}
}
