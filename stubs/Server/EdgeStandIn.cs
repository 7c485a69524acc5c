using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LZ4Sharp;

namespace StandInServer
{
	/// <summary>One message the game sent to the edge server, as it came over the wire.</summary>
	public class EdgeRequest
	{
		public string Type;
		public int CompressFlag;
		public string Passthrough;
		public string Payload;
	}

	/// <summary>The edge server's answer to one request.</summary>
	public class EdgeReply
	{
		public string Type;
		public int Status;
		public string Payload = string.Empty;
		public bool Compress;
		/// <summary>Answers under another passthrough than the request's.</summary>
		public string Passthrough;
		/// <summary>Bytes written as they are instead of a frame.</summary>
		public byte[] Raw;
	}

	/// <summary>
	/// Stand-in for the edge server: TLS on 127.0.0.1 with a certificate made for this run. It reads the
	/// game's frames (payload length, type, compress flag, passthrough, payload) and writes each reply that the
	/// handler computes in the reply frame (payload length, type, compress flag, passthrough, status, payload;
	/// a compressed payload is the raw length and the LZ4 block, the flag its length plus 4).
	/// Trust() lets the game's own TLS client accept the certificate (current user's root store) until Dispose.
	/// </summary>
	public sealed class EdgeStandIn : IDisposable
	{
		// Each certificate has a subject of its own: the chain builder finds a root by its subject, and
		// the roots of other runs (left until they expire) must not stand in for this one.
		readonly string Subject = "CN=127.0.0.1, OU=Game server stand-in, O=" + Guid.NewGuid().ToString("N");
		readonly TcpListener _listener;
		readonly X509Certificate2 _cert;
		readonly Func<EdgeRequest, EdgeReply> _handler;
		readonly Action<SslStream> _session;
		readonly List<TcpClient> _clients = new List<TcpClient>();
		bool _trusted;
		volatile bool _stopped;

		public readonly ConcurrentQueue<EdgeRequest> Received = new ConcurrentQueue<EdgeRequest>();

		public EdgeStandIn(Func<EdgeRequest, EdgeReply> handler)
		{
			_handler = handler;
			using (RSA key = RSA.Create(2048))
			{
				CertificateRequest req = new CertificateRequest(Subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
				san.AddIpAddress(IPAddress.Loopback);
				req.CertificateExtensions.Add(san.Build());
				req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
				using (X509Certificate2 made = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddHours(1)))
					_cert = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
			}
			_listener = new TcpListener(IPAddress.Loopback, 0);
			_listener.Start();
			Task.Run(AcceptLoop);
		}

		/// <summary>A TLS server of another protocol: session runs each connection once its handshake is done.</summary>
		public EdgeStandIn(Action<SslStream> session) : this((Func<EdgeRequest, EdgeReply>)null)
		{
			_session = session;
		}

		public int Port
		{
			get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
		}

		public void Trust()
		{
			using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadWrite);
				// Certificates of earlier runs that ended before Dispose (they live an hour) go first.
				foreach (X509Certificate2 old in store.Certificates)
					if (old.Subject.Contains("OU=Game server stand-in") && old.NotAfter < DateTime.Now)
						store.Remove(old);
				store.Add(X509CertificateLoader.LoadCertificate(_cert.Export(X509ContentType.Cert)));
			}
			_trusted = true;
			// Waits (10 s at most) until the chain builder trusts it: the game's TLS handshake would fail
			// otherwise, and its callback throw on a pool thread.
			DateTime until = DateTime.Now.AddSeconds(10);
			using (X509Certificate2 pub = X509CertificateLoader.LoadCertificate(_cert.Export(X509ContentType.Cert)))
				while (DateTime.Now < until)
					using (X509Chain chain = new X509Chain())
					{
						chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
						if (chain.Build(pub))
							break;
						Thread.Sleep(100);
					}
		}

		/// <summary>A client connection to this server that accepts only its certificate (for tests that set the stream themselves).</summary>
		public SslStream Connect(TcpClient client)
		{
			client.Connect(IPAddress.Loopback, Port);
			SslStream ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => c != null && c.GetCertHashString() == _cert.GetCertHashString());
			ssl.AuthenticateAsClient("127.0.0.1");
			return ssl;
		}

		/// <summary>Drops every open connection from the server's side.</summary>
		public void CloseClients()
		{
			lock (_clients)
			{
				foreach (TcpClient c in _clients)
					c.Close();
				_clients.Clear();
			}
		}

		async Task AcceptLoop()
		{
			while (!_stopped)
			{
				TcpClient client;
				try
				{
					client = await _listener.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return;
				}
				lock (_clients)
					_clients.Add(client);
				// A thread of its own, not the pool's: the handshake and reads block for as long as the
				// connection lives, and the client's callbacks need the pool.
				new Thread(() => Serve(client)) { IsBackground = true, Name = "EdgeStandIn" }.Start();
			}
		}

		void Serve(TcpClient client)
		{
			try
			{
				using (SslStream ssl = new SslStream(client.GetStream(), false))
				{
					ssl.AuthenticateAsServer(_cert);
					if (_session != null)
					{
						_session(ssl);
						return;
					}
					while (!_stopped)
					{
						byte[] head = ReadExactly(ssl, 4 + 4 + 4 + 32);
						if (head == null)
							return;
						int length = BitConverter.ToInt32(head, 0);
						EdgeRequest request = new EdgeRequest
						{
							Type = Encoding.UTF8.GetString(head, 4, 4),
							CompressFlag = BitConverter.ToInt32(head, 8),
							Passthrough = Encoding.UTF8.GetString(head, 12, 32),
						};
						byte[] payload = ReadExactly(ssl, length);
						if (payload == null)
							return;
						request.Payload = Encoding.UTF8.GetString(payload);
						Received.Enqueue(request);
						EdgeReply reply = _handler(request);
						if (reply != null)
						{
							byte[] frame = reply.Raw ?? Frame(reply.Type, reply.Status, reply.Passthrough ?? request.Passthrough, reply.Payload, reply.Compress);
							ssl.Write(frame, 0, frame.Length);
							ssl.Flush();
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>A reply frame as the edge server writes it.</summary>
		public static byte[] Frame(string type, int status, string passthrough, string payload, bool compress)
		{
			byte[] raw = Encoding.UTF8.GetBytes(payload ?? string.Empty);
			byte[] body = raw;
			int flag = 0;
			if (compress)
			{
				byte[] block = new LZ4Compressor64().Compress(raw);
				body = new byte[4 + block.Length];
				BitConverter.GetBytes(raw.Length).CopyTo(body, 0);
				block.CopyTo(body, 4);
				flag = block.Length + 4;
			}
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(body.Length);
			w.Write(Encoding.UTF8.GetBytes(type));
			w.Write(flag);
			w.Write(Encoding.UTF8.GetBytes(passthrough));
			w.Write(status);
			w.Write(body);
			w.Flush();
			return ms.ToArray();
		}

		static byte[] ReadExactly(Stream s, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = s.Read(buffer, read, count - read);
				if (n == 0)
					return null;
				read += n;
			}
			return buffer;
		}

		/// <summary>Waits (a few seconds at most) for the next request that the game sends.</summary>
		public EdgeRequest Next(int timeoutMs = 5000)
		{
			DateTime until = DateTime.Now.AddMilliseconds(timeoutMs);
			EdgeRequest r;
			while (!Received.TryDequeue(out r))
			{
				if (DateTime.Now > until)
					return null;
				Thread.Sleep(5);
			}
			return r;
		}

		public void Dispose()
		{
			_stopped = true;
			try
			{
				if (_trusted)
				{
					using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
					{
						store.Open(OpenFlags.ReadWrite);
						foreach (X509Certificate2 c in store.Certificates.Find(X509FindType.FindByThumbprint, _cert.Thumbprint, false))
							store.Remove(c);
					}
				}
			}
			finally
			{
				_listener.Stop();
				CloseClients();
				_cert.Dispose();
			}
		}
	}
}
