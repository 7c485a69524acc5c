// Stand-in server part: a small HTTP/1.1 server on the loopback address (no outside HTTP stack). It
// reads one request per connection (origin form "/path" or, when the game's client is set to use it
// as its proxy, absolute form "http://name/path"), hands it to a handler and writes the reply. It
// never connects anywhere else: a request for another host name is answered here by its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandInServer
{
	/// <summary>
	/// Turns requests read byte by byte from a loopback TCP stream into HttpRequest, passes each to
	/// the handler given at construction, and writes its HttpResponse back with Content-Length and
	/// no-cache headers. Each accepted connection gets its own background thread and is served
	/// request after request until the client closes it or sends Connection: close. A body is read
	/// only when Content-Length gives one. CONNECT gets 405 without reaching the handler. A handler
	/// exception becomes a 500 carrying its type and message. A HEAD reply keeps its headers but
	/// drops the body.
	/// </summary>
	public class HttpRequest
	{
		public string Method;
		public string Target;
		public string Host;
		public string Path;
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];

		internal static Dictionary<string, string> ParseQuery(string text)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(text))
				return result;
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				result[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
			return result;
		}
	}

	public class HttpResponse
	{
		public int Status = 200;
		public string ContentType = "application/octet-stream";
		public byte[] Body = new byte[0];

		public static HttpResponse Json(string json)
		{
			return new HttpResponse { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json) };
		}

		public static HttpResponse Text(int status, string text)
		{
			return new HttpResponse { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
		}

		public static HttpResponse NotFound(string path)
		{
			return Text(404, "not found: " + path);
		}
	}

	public class HttpServer
	{
		readonly Func<HttpRequest, HttpResponse> _handler;
		TcpListener _listener;
		Thread _thread;
		volatile bool _running;

		/// <summary>Called with one line for each request served (method, path, status).</summary>
		public Action<string> Log;

		public HttpServer(Func<HttpRequest, HttpResponse> handler)
		{
			_handler = handler;
		}

		public int Port { get; private set; }

		/// <summary>Listens on 127.0.0.1 at the given port (0 picks a free one; see Port).</summary>
		public void Start(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			_running = true;
			_thread = new Thread(AcceptLoop) { IsBackground = true, Name = "StandInServer" };
			_thread.Start();
		}

		public void Stop()
		{
			_running = false;
			try { _listener.Stop(); } catch (SocketException) { }
		}

		void AcceptLoop()
		{
			while (_running)
			{
				TcpClient client;
				try
				{
					client = _listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				// A thread of its own, not the pool's (see EdgeStandIn.AcceptLoop).
				new Thread(() => Serve(client)) { IsBackground = true, Name = "StandInServer" }.Start();
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					stream.ReadTimeout = 30000;
					// Keep-alive: serve requests on this connection until the client closes it.
					while (true)
					{
						HttpRequest request = ReadRequest(stream);
						if (request == null)
							return;
						HttpResponse response;
						try
						{
							response = request.Method == "CONNECT"
								? HttpResponse.Text(405, "tunnels are not served")
								: _handler(request);
						}
						catch (Exception e)
						{
							response = HttpResponse.Text(500, e.GetType().Name + ": " + e.Message);
						}
						if (Log != null)
							Log(request.Method + " " + request.Path + " -> " + response.Status);
						bool close = request.Headers.TryGetValue("Connection", out string connection)
							&& connection.Equals("close", StringComparison.OrdinalIgnoreCase);
						WriteResponse(stream, request, response, close);
						if (close)
							return;
					}
				}
				catch (IOException) { }
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}
		}

		static string ReadLine(Stream stream)
		{
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				int b = stream.ReadByte();
				if (b < 0)
					return sb.Length == 0 ? null : sb.ToString();
				if (b == '\n')
					break;
				if (b != '\r')
					sb.Append((char)b);
			}
			return sb.ToString();
		}

		static HttpRequest ReadRequest(Stream stream)
		{
			string line = ReadLine(stream);
			while (line != null && line.Length == 0)
				line = ReadLine(stream);
			if (line == null)
				return null;
			string[] parts = line.Split(' ');
			if (parts.Length < 2)
				return null;

			HttpRequest request = new HttpRequest { Method = parts[0].ToUpperInvariant(), Target = parts[1] };
			while (true)
			{
				string header = ReadLine(stream);
				if (string.IsNullOrEmpty(header))
					break;
				int colon = header.IndexOf(':');
				if (colon > 0)
					request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
			}

			if (request.Headers.TryGetValue("Content-Length", out string lengthText) && int.TryParse(lengthText, out int length) && length > 0)
			{
				request.Body = new byte[length];
				int read = 0;
				while (read < length)
				{
					int n = stream.Read(request.Body, read, length - read);
					if (n <= 0)
						throw new IOException("body cut short");
					read += n;
				}
			}

			string target = request.Target;
			request.Headers.TryGetValue("Host", out request.Host);
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Uri uri = new Uri(target);
				request.Host = uri.Authority;
				target = uri.PathAndQuery;
			}
			int q = target.IndexOf('?');
			request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
			if (q >= 0)
				request.Query = HttpRequest.ParseQuery(target.Substring(q + 1));
			return request;
		}

		static void WriteResponse(Stream stream, HttpRequest request, HttpResponse response, bool close)
		{
			StringBuilder head = new StringBuilder();
			head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
			head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
			head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
			head.Append("Cache-Control: no-cache\r\n");
			if (close)
				head.Append("Connection: close\r\n");
			head.Append("\r\n");
			byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
			stream.Write(headBytes, 0, headBytes.Length);
			if (request.Method != "HEAD")
				stream.Write(response.Body, 0, response.Body.Length);
			stream.Flush();
		}

		static string Reason(int status)
		{
			switch (status)
			{
				case 200: return "OK";
				case 400: return "Bad Request";
				case 404: return "Not Found";
				case 405: return "Method Not Allowed";
				default: return status >= 500 ? "Internal Server Error" : "Status";
			}
		}
	}
}
