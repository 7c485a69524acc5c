// Stand-in for the game's bundle host (the login, edge and chat servers are LoginStandIn, EdgeStandIn and
// ChatStandIn, started beside it by StandIns; serverpost points the game at their ports). Every reply is computed from the request and from what
// lies under its content folder:
//   server.json         its settings (stack name, game servers, default download groups, flags)
//   bundles/<group>/<bundle>/...   the files of each bundle; a bundle is served as a zip of them
//   datamod/<name>.json data modifications (modification.json, data_mod_ver)
//   music/...           music files
// Paths (<P> platform, <C> config type, <B> build tag, <T> asset bundle tag; any values):
//   /ew4/<P>/<C>/bundles/<B>/serverpost.json          addresses of the stack -> this server
//   /ew4/<P>/<C>/bundles/<B>/servergroup.json         the game servers of server.json
//   /ew4/<P>/<C>/bundles/<B>/autodownloadlist.json    groups not downloaded by default
//   /ew4/<P>/<C>/bundles/<B>/modification.json        datamod files, each with its md5
//   /ew4/<P>/<C>/bundles/<B>/DynamicContentInfo.json  bundle tag, groups and default download
//   /ew4/<P>/<C>/bundles/<B>/AssetBundles/<T>/index.version   name, url, md5, size, type of each bundle
//   /ew4/<P>/<C>/bundles/<B>/AssetBundles/<T>/<bundle>.unity3d  the bundle
//   /ew4/<P>/<C>/{webtexture,html}/...                files under webtexture/, html/
//   /ew4/music/index.json                             names of the files under music/
//   /ew4/music/<file>                                 a file under music/
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandInServer
{
	public class GameServer
	{
		static readonly Regex BundlePath = new Regex(@"^/ew4/(?<platform>[^/]*)/(?<config>[^/]*)/bundles/(?<build>[^/]*)/(?<rest>.*)$");
		static readonly Regex WebPath = new Regex(@"^/ew4/(?<platform>[^/]*)/(?<config>[^/]*)/(?<kind>webtexture|html)/(?<rest>.*)$");
		const string BundleExtension = ".unity3d";
		// Written as is ("<ServerRoot>", not "\u003CServerRoot\u003E").
		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly string _contentRoot;
		readonly HttpServer _http;
		readonly object _lock = new object();
		readonly Dictionary<string, CachedBundle> _bundleCache = new Dictionary<string, CachedBundle>();

		class CachedBundle
		{
			public DateTime Stamp;
			public byte[] Bytes;
			public string Md5;
		}

		class BundleSource
		{
			public string Group;
			public string Name;
			public string Folder;
		}

		public GameServer(string contentRoot)
		{
			_contentRoot = Path.GetFullPath(contentRoot);
			_http = new HttpServer(Handle);
		}

		public int Port { get { return _http.Port; } }

		/// <summary>Address of this server as the game writes a server root: "127.0.0.1:port".</summary>
		public string Authority { get { return "127.0.0.1:" + Port; } }

		/// <summary>Ports of the login and chat stand-ins that serverpost names (0: this server / the settings').</summary>
		public int LoginPort;
		public int ChatPort;

		public Action<string> Log
		{
			get { return _http.Log; }
			set { _http.Log = value; }
		}

		public void Start(int port)
		{
			_http.Start(port);
		}

		public void Stop()
		{
			_http.Stop();
		}

		/// <summary>Default content folder: ServerContent beside this assembly.</summary>
		public static string DefaultContentRoot
		{
			get { return Path.Combine(AppContext.BaseDirectory, "ServerContent"); }
		}

		HttpResponse Handle(HttpRequest request)
		{
			Match m = BundlePath.Match(request.Path);
			if (m.Success)
				return HandleBundlePath(m.Groups["rest"].Value);

			m = WebPath.Match(request.Path);
			if (m.Success)
				return ServeFile(Path.Combine(_contentRoot, m.Groups["kind"].Value), m.Groups["rest"].Value, request.Path);

			if (request.Path == "/ew4/music/index.json")
				return HttpResponse.Json(MusicIndex());
			if (request.Path.StartsWith("/ew4/music/", StringComparison.Ordinal))
				return ServeFile(Path.Combine(_contentRoot, "music"), request.Path.Substring("/ew4/music/".Length), request.Path);

			return HttpResponse.NotFound(request.Path);
		}

		HttpResponse HandleBundlePath(string rest)
		{
			switch (rest)
			{
				case "serverpost.json": return HttpResponse.Json(ServerPost());
				case "servergroup.json": return HttpResponse.Json(ServerGroup());
				case "autodownloadlist.json": return HttpResponse.Json(AutoDownloadList());
				case "modification.json": return HttpResponse.Json(Modification());
				case "DynamicContentInfo.json": return HttpResponse.Json(DynamicContentInfo());
			}

			if (rest.StartsWith("AssetBundles/", StringComparison.Ordinal))
			{
				string[] parts = rest.Split('/');
				// AssetBundles/<tag>/<file>: every tag is answered with the current content.
				if (parts.Length == 3 && parts[2] == "index.version")
					return HttpResponse.Json(Index());
				if (parts.Length == 3 && parts[2].EndsWith(BundleExtension, StringComparison.Ordinal))
				{
					string name = parts[2].Substring(0, parts[2].Length - BundleExtension.Length);
					BundleSource source = Bundles().FirstOrDefault(b => b.Name == name);
					if (source != null)
						return new HttpResponse { Body = BuildBundle(source).Bytes };
				}
			}
			return HttpResponse.NotFound(rest);
		}

		#region settings

		JsonObject Settings()
		{
			string path = Path.Combine(_contentRoot, "server.json");
			if (!File.Exists(path))
				return new JsonObject();
			return JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject();
		}

		static string Str(JsonObject o, string key, string fallback)
		{
			JsonNode node = o[key];
			return node == null ? fallback : node.ToString();
		}

		static bool Flag(JsonObject o, string key)
		{
			JsonNode node = o[key];
			return node != null && node.GetValueKind() == JsonValueKind.True;
		}

		static int Int(JsonObject o, string key)
		{
			JsonNode node = o[key];
			return node == null ? 0 : node.GetValue<int>();
		}

		#endregion

		#region serverpost

		string ServerPost()
		{
			JsonObject settings = Settings();
			string stack = Str(settings, "stack", "local");

			// The stack's addresses are this server: bundles at "127.0.0.1:port" (a server root, no
			// scheme), login at "http://127.0.0.1" and the port. Edge and chat ports come from the
			// settings; an empty edge port tells the game to take the edge address from the login reply.
			JsonObject config = new JsonObject
			{
				["bundle_address"] = Authority,
				["login_server_address"] = "http://127.0.0.1",
				["login_server_port"] = (LoginPort > 0 ? LoginPort : Port).ToString(),
				["edge_server_address"] = "127.0.0.1",
				["edge_server_port"] = Int(settings, "edgePort") > 0 ? Int(settings, "edgePort").ToString() : string.Empty,
			};
			int chatPort = ChatPort > 0 ? ChatPort : Int(settings, "chatPort");
			if (chatPort > 0)
			{
				config["chat_server_address"] = "127.0.0.1";
				config["chat_server_port"] = chatPort.ToString();
			}

			JsonObject post = new JsonObject
			{
				["targetConfig"] = stack,
				["configs"] = new JsonObject { [stack] = config },
				["data_mod_ver"] = DataModVersion(),
				// The game replaces the placeholders: <ServerRoot> etc. by AssetBundlesConfig, <Language> itself.
				["server_news"] = Notice(Flag(settings, "news"), "news"),
				["force_update"] = Notice(Flag(settings, "forceUpdate"), "update"),
				["server_maintain"] = Notice(Flag(settings, "maintain"), "maintain"),
			};
			return post.ToJsonString(JsonOut);
		}

		static JsonObject Notice(bool enabled, string page)
		{
			return new JsonObject
			{
				["is_enable"] = enabled ? "yes" : "no",
				["address"] = "http://<ServerRoot>/ew4/<Platform>/<ConfigType>/html/" + page + "_<Language>.html",
			};
		}

		string ServerGroup()
		{
			// Each game server of the settings: its name, the text id of its shown name, its status.
			JsonObject group = new JsonObject();
			JsonArray servers = Settings()["gameServers"] as JsonArray ?? new JsonArray();
			foreach (JsonNode node in servers)
			{
				JsonObject server = node as JsonObject;
				if (server == null)
					continue;
				string name = Str(server, "name", null);
				if (string.IsNullOrEmpty(name))
					continue;
				group[name] = new JsonObject
				{
					["server_ids"] = "IDS_SERVER_NAME_" + name.ToUpperInvariant(),
					["server_status"] = Str(server, "status", "normal"),
				};
			}
			return group.ToJsonString(JsonOut);
		}

		#endregion

		#region data mod

		IEnumerable<string> DataModFiles()
		{
			string folder = Path.Combine(_contentRoot, "datamod");
			if (!Directory.Exists(folder))
				return new string[0];
			return Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal);
		}

		/// <summary>md5 over the names and contents of the datamod files (of nothing when there are none).</summary>
		string DataModVersion()
		{
			using (MD5 md5 = MD5.Create())
			{
				StringBuilder all = new StringBuilder();
				foreach (string file in DataModFiles())
					all.Append(Path.GetFileNameWithoutExtension(file)).Append('\n').Append(File.ReadAllText(file)).Append('\n');
				return Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(all.ToString())));
			}
		}

		string Modification()
		{
			// { <mod name>: { "meta": { "md5": md5 of its data }, "data": <file contents> } }
			JsonObject mods = new JsonObject();
			foreach (string file in DataModFiles())
			{
				string text = File.ReadAllText(file);
				mods[Path.GetFileNameWithoutExtension(file)] = new JsonObject
				{
					["meta"] = new JsonObject { ["md5"] = Md5(Encoding.UTF8.GetBytes(text)) },
					["data"] = JsonNode.Parse(text),
				};
			}
			return mods.ToJsonString(JsonOut);
		}

		#endregion

		#region bundles

		List<BundleSource> Bundles()
		{
			List<BundleSource> list = new List<BundleSource>();
			string root = Path.Combine(_contentRoot, "bundles");
			if (!Directory.Exists(root))
				return list;
			foreach (string group in Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal))
			{
				foreach (string bundle in Directory.GetDirectories(group).OrderBy(d => d, StringComparer.Ordinal))
				{
					list.Add(new BundleSource { Group = Path.GetFileName(group), Name = Path.GetFileName(bundle), Folder = bundle });
				}
			}
			return list;
		}

		static IEnumerable<string> FilesOf(string folder)
		{
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
		}

		static DateTime Newest(string folder)
		{
			DateTime newest = Directory.GetLastWriteTimeUtc(folder);
			foreach (string file in FilesOf(folder))
			{
				DateTime t = File.GetLastWriteTimeUtc(file);
				if (t > newest)
					newest = t;
			}
			return newest;
		}

		/// <summary>
		/// The bundle's files as a zip, entries named by their path under the bundle folder (e.g.
		/// "Assets/Data/x.json"), in name order with a fixed date, so equal files give equal bytes.
		/// </summary>
		CachedBundle BuildBundle(BundleSource source)
		{
			DateTime stamp = Newest(source.Folder);
			lock (_lock)
			{
				if (_bundleCache.TryGetValue(source.Folder, out CachedBundle cached) && cached.Stamp == stamp)
					return cached;

				MemoryStream ms = new MemoryStream();
				using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					foreach (string file in FilesOf(source.Folder))
					{
						string entryName = Path.GetRelativePath(source.Folder, file).Replace('\\', '/');
						ZipArchiveEntry entry = zip.CreateEntry(entryName, CompressionLevel.Optimal);
						entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
						using (Stream es = entry.Open())
						{
							byte[] data = File.ReadAllBytes(file);
							es.Write(data, 0, data.Length);
						}
					}
				}
				byte[] bytes = ms.ToArray();
				cached = new CachedBundle { Stamp = stamp, Bytes = bytes, Md5 = Md5(bytes) };
				_bundleCache[source.Folder] = cached;
				return cached;
			}
		}

		/// <summary>
		/// The asset bundle tag: the newest change under bundles/ in Unix seconds. It is a whole number
		/// (the game compares tags as integers) that grows when the content changes.
		/// </summary>
		string AssetBundlesTag()
		{
			string root = Path.Combine(_contentRoot, "bundles");
			if (!Directory.Exists(root))
				return "0";
			return new DateTimeOffset(Newest(root)).ToUnixTimeSeconds().ToString();
		}

		List<string> DefaultDownloadGroups(JsonObject settings, List<BundleSource> bundles)
		{
			List<string> groups = bundles.Select(b => b.Group).Distinct().ToList();
			JsonArray configured = settings["defaultDownload"] as JsonArray;
			if (configured == null)
				return groups;
			return configured.Select(n => n.ToString()).Where(groups.Contains).ToList();
		}

		string DynamicContentInfo()
		{
			JsonObject settings = Settings();
			List<BundleSource> bundles = Bundles();

			JsonObject groups = new JsonObject();
			foreach (IGrouping<string, BundleSource> g in bundles.GroupBy(b => b.Group))
				groups[g.Key] = new JsonArray(g.Select(b => (JsonNode)JsonValue.Create(b.Name)).ToArray());

			JsonObject info = new JsonObject
			{
				["AssetBundlesTag"] = AssetBundlesTag(),
				["AssetBundlesGroup"] = groups,
				["DefaultDownload"] = new JsonArray(DefaultDownloadGroups(settings, bundles).Select(n => (JsonNode)JsonValue.Create(n)).ToArray()),
			};
			if (settings["cleanCacheTag"] != null)
				info["CleanCacheTag"] = Int(settings, "cleanCacheTag");
			return info.ToJsonString(JsonOut);
		}

		string Index()
		{
			// { "version": tag, "assetbundles": [ { name, url (beside the index), hash (md5), size, type } ] }
			JsonArray list = new JsonArray();
			foreach (BundleSource source in Bundles())
			{
				CachedBundle built = BuildBundle(source);
				list.Add(new JsonObject
				{
					["name"] = source.Name,
					["url"] = source.Name + BundleExtension,
					["hash"] = built.Md5,
					["size"] = built.Bytes.LongLength,
					["type"] = "assetbundle",
				});
			}
			return new JsonObject { ["version"] = AssetBundlesTag(), ["assetbundles"] = list }.ToJsonString(JsonOut);
		}

		string AutoDownloadList()
		{
			// One task for each group that is not downloaded at start, in name order; all start by
			// themselves.
			JsonObject settings = Settings();
			List<BundleSource> bundles = Bundles();
			List<string> defaults = DefaultDownloadGroups(settings, bundles);
			JsonObject tasks = new JsonObject();
			int order = 0;
			foreach (string group in bundles.Select(b => b.Group).Distinct())
			{
				if (defaults.Contains(group))
					continue;
				order++;
				tasks[group] = new JsonObject
				{
					["is_auto_start"] = "yes",
					["desc"] = "IDS_DOWNLOAD_" + group.ToUpperInvariant(),
					["bundle_groups"] = new JsonArray(JsonValue.Create(group)),
					["order"] = order,
				};
			}
			return tasks.ToJsonString(JsonOut);
		}

		#endregion

		#region files

		string MusicIndex()
		{
			// A JSON array of the file names under music/ (SoundManager.DownloadMusicIndex).
			JsonArray names = new JsonArray();
			string folder = Path.Combine(_contentRoot, "music");
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
					names.Add(Path.GetFileName(file));
			}
			return names.ToJsonString(JsonOut);
		}

		/// <summary>A file under root.</summary>
		HttpResponse ServeFile(string root, string relative, string requestPath)
		{
			string full = Path.GetFullPath(Path.Combine(root, relative));
			string rootFull = Path.GetFullPath(root);
			if (!full.StartsWith(rootFull, StringComparison.Ordinal))
				return HttpResponse.NotFound(requestPath);
			if (File.Exists(full))
				return new HttpResponse { ContentType = ContentTypeOf(full), Body = File.ReadAllBytes(full) };
			return HttpResponse.NotFound(requestPath);
		}

		static string ContentTypeOf(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".json": return "application/json; charset=utf-8";
				case ".html": return "text/html; charset=utf-8";
				case ".txt": return "text/plain; charset=utf-8";
				case ".png": return "image/png";
				case ".jpg": return "image/jpeg";
				case ".mp3": return "audio/mpeg";
				default: return "application/octet-stream";
			}
		}

		#endregion

		static string Md5(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
				return Hex(md5.ComputeHash(data));
		}

		static string Hex(byte[] hash)
		{
			return Convert.ToHexString(hash).ToLowerInvariant();
		}
	}
}
