// Stand-in for UnityEngine.WWW (the Unity engine is not rebuilt): a real HTTP request (HttpClient) that
// starts when it is made; a coroutine may yield it until isDone. error is null on success, else
// "<status> <reason>" for an HTTP error status or the failure's message.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

		readonly object _lock = new object();
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		readonly string _url;
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
		Texture2D _texture;

		public WWW(string url) : this(url, (byte[])null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers)
		{
		}

		/// <summary>POST when postData is given, else GET.</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			}
			catch (Exception e)
			{
				Fail(e.Message);
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request, _cancel.Token).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					lock (_lock)
					{
						_bytes = body;
						_responseHeaders = headers;
						if (!response.IsSuccessStatusCode)
							_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (OperationCanceledException)
			{
				lock (_lock)
					_error = _cancel.IsCancellationRequested ? "Aborted" : "Request timeout";
			}
			catch (Exception e)
			{
				lock (_lock)
					_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				request.Dispose();
			}
			_done = true;
		}

		void Fail(string message)
		{
			_error = message;
			_done = true;
		}

		public string url
		{
			get { return _url; }
		}

		public bool isDone
		{
			get { return _done; }
		}

		public float progress
		{
			// Only 0 or 1 is reported here, while Unity gives fractional download progress in
			// between.
			get { return _done ? 1f : 0f; }
		}

		public string error
		{
			get
			{
				if (!_done)
					return null;
				lock (_lock)
					return _error;
			}
		}

		public byte[] bytes
		{
			get
			{
				if (!_done)
					return new byte[0];
				lock (_lock)
					return _bytes;
			}
		}

		public string text
		{
			get
			{
				if (!_done)
					return "";
				byte[] b = bytes;
				return Encoding.UTF8.GetString(b);
			}
		}

		/// <summary>The downloaded image as a plain texture (nothing is decoded or drawn).</summary>
		public Texture2D texture
		{
			get
			{
				// The same blank 2x2 texture object is returned on every read here, while Unity
				// allocates a new Texture2D each time texture is read.
				if (_texture == null)
					_texture = new Texture2D(2, 2);
				return _texture;
			}
		}

		public void Dispose()
		{
			if (!_done)
				_cancel.Cancel();
		}
	}
}
