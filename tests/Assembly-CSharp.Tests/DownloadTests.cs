using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Boot and download: Boot -> splash (BundleLoader: serverpost, server group, data mod, tables,
// dynamic content info, bundle index, default bundles, auto download list) -> ui + login, with the
// bundle host a loopback server whose replies are computed from the bundles the test makes.
public class DownloadTests : IDisposable
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "boot-download-" + Guid.NewGuid().ToString("N"));
	readonly Dictionary<string, byte[]> _bundles = new Dictionary<string, byte[]>();
	readonly Dictionary<string, string[]> _groups = new Dictionary<string, string[]>();
	LoopbackServer _server;
	string _autoTaskId = "task_" + Guid.NewGuid().ToString("N");

	public DownloadTests()
	{
		EngineHost.Reset();
		// Saved data and the download cache of this test only.
		Application.persistentDataPath = Path.Combine(_folder, "persistent");
		Application.temporaryCachePath = Path.Combine(_folder, "cache");
		// The game's own tables (src/Resources), whatever another test pointed Resources at.
		Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		_server = new LoopbackServer(Reply);
	}

	public void Dispose()
	{
		_server.Dispose();
		EngineHost.Reset();
		EngineHost.SceneBuilder = null;
		try
		{
			Directory.Delete(_folder, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>The bundle host: every reply is made from the bundles and groups the test set.</summary>
	byte[] Reply(string path)
	{
		string file = path.Substring(path.LastIndexOf('/') + 1);
		switch (file)
		{
			case "serverpost.json":
				return LoopbackServer.Text("{\"targetConfig\":\"test\",\"configs\":{\"test\":{\"bundle_address\":\"" + _server.Root
					+ "\",\"login_server_address\":\"http://127.0.0.1\",\"login_server_port\":\"" + _server.Port
					+ "\",\"edge_server_address\":\"127.0.0.1\",\"edge_server_port\":\"\"}},\"data_mod_ver\":\"1\"}");
			case "servergroup.json":
				return LoopbackServer.Text("{\"s1\":{\"server_ids\":\"IDS_S1\",\"server_status\":\"normal\"}}");
			case "autodownloadlist.json":
				return LoopbackServer.Text("{\"" + _autoTaskId + "\":{\"is_auto_start\":\"no\",\"desc\":\"IDS_X\",\"bundle_groups\":[\"extra\"]}}");
			case "DynamicContentInfo.json":
				return LoopbackServer.Text("{\"AssetBundlesTag\":\"" + _bundles.Count + "\",\"AssetBundlesGroup\":{"
					+ string.Join(",", _groups.Select(g => "\"" + g.Key + "\":[" + string.Join(",", g.Value.Select(b => "\"" + b + "\"")) + "]"))
					+ "},\"DefaultDownload\":[\"base\"]}");
			case "index.version":
				return LoopbackServer.Text("{\"assetbundles\":[" + string.Join(",", _bundles.Select(b => "{\"name\":\"" + b.Key + "\",\"url\":\"" + b.Key
					+ ".unity3d\",\"hash\":\"" + LoopbackServer.Md5(b.Value) + "\",\"size\":" + b.Value.Length + ",\"type\":\"zip\"}")) + "]}");
		}
		byte[] bundle;
		if (file.EndsWith(".unity3d") && _bundles.TryGetValue(file.Substring(0, file.Length - ".unity3d".Length), out bundle))
			return bundle;
		return null;
	}

	/// <summary>A manager object as GlobalManager makes them (AddComponent by name).</summary>
	static void Managers(params string[] names)
	{
		EngineHost.BeginBuild();
		GlobalManager global = new GameObject("GlobalManager").AddComponent<GlobalManager>();
		global._managerNames = names;
		EngineHost.EndBuild();
	}

	/// <summary>The default bundles, as BundleLoader asks for them once the dynamic info is in.</summary>
	bool DownloadDefault(out string failed)
	{
		AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.Default;
		AssetBundlesConfig.PublicServerRoot = _server.Root;
		Managers("AssetBundlesManager");
		bool? infoOk = null;
		AssetBundlesManager.Instance.StartCheckDynamicInfo(ok => infoOk = ok);
		LoopbackServer.StepUntil(() => infoOk.HasValue);
		Assert.True(infoOk);
		string result = null;
		string failure = null;
		AssetBundlesManager.Instance.CheckIndex(name => failure = "index " + name);
		string[] names = (string[])AssetBundlesManager.Instance.DefaultDownloadList.ToArray(typeof(string));
		AssetBundlesManager.Instance.AddDownloadTask(names, id => result = id, id => failure = id, true, "DefaultName");
		LoopbackServer.StepUntil(() => result != null || failure != null);
		failed = failure;
		return result == "DefaultName";
	}

	int BundleRequests(string bundle)
	{
		return _server.Requests.Count(p => p.EndsWith("/" + bundle + ".unity3d"));
	}

	[Fact]
	public void BootDownloadsTheDefaultBundlesThenLoadsTheLoginScene()
	{
		string table = "JsonData/Boot" + _autoTaskId;
		_bundles["base_data"] = LoopbackServer.Bundle(table + ".json", "{\"from\":\"bundle\"}");
		_bundles["extra_data"] = LoopbackServer.Bundle("Extra/x.txt", "x");
		_groups["base"] = new[] { "base_data" };
		_groups["extra"] = new[] { "extra_data" };
		_server.AsProxy();

		List<string> scenes = new List<string>();
		EngineHost.SceneBuilder = scene =>
		{
			scenes.Add(scene);
			if (scene == "boot")
				new GameObject("Boot").AddComponent<Boot>();
			else if (scene == "splash")
			{
				GlobalManager global = new GameObject("GlobalManager").AddComponent<GlobalManager>();
				global._managerNames = new[] { "AssetBundlesManager", "EWDataManager", "PlayerAccountManager", "PluginManager",
					"SoundManager", "LootManager", "MaterialManager", "CGSErrorCodeManager", "TutorialManager" };
				new GameObject("BundleLoader").AddComponent<BundleLoader>();
				UISplashLoading splash = new GameObject("UISplashLoading").AddComponent<UISplashLoading>();
				splash._splashTexture = new GameObject("SplashTexture").AddComponent<UITexture>();
				splash._logo = new GameObject("Logo").AddComponent<UITexture>();
				splash._progressSlider = new GameObject("ProgressBar").AddComponent<UIProgressBar>();
				splash._loadingProgress = new GameObject("Progress").AddComponent<UILabel>();
			}
		};
		AssetBundlesConfig.PublicServerRoot = string.Empty; // as a new start has it
		EngineHost.LoadScene("boot");

		Assert.True(LoopbackServer.StepUntil(() => scenes.Contains("login")), "scenes: " + string.Join(",", scenes) + "; asked: " + string.Join(" ", _server.Requests));
		Assert.Equal(new[] { "boot", "splash", "ui", "login" }, scenes);
		// The default group came down; the other group waits for its auto download task.
		Assert.Equal(1, BundleRequests("base_data"));
		Assert.Equal(0, BundleRequests("extra_data"));
		Assert.Equal("{\"from\":\"bundle\"}", ((TextAsset)EWDataManager.Instance.LoadData(table)).text);
		Assert.False(AssetBundlesManager.Instance.IsAutoDownloadTaskDone(_autoTaskId));
		// The serverpost reply pointed the game's servers at this machine.
		Assert.Equal("http://127.0.0.1", SydanoConfigs.SydaNoLoginHostDefault);
		Assert.Equal(_server.Port, SydanoConfigs.SydaNoLoginPortDefault);
		// The music index is asked for once the serverpost reply has given the music host's address.
		Assert.Contains(_server.Requests, p => p == "/ew4/music/index.json");
	}

	[Fact]
	public void TheIndexDecidesWhatIsDownloadedAgain()
	{
		_bundles["kept"] = LoopbackServer.Bundle("Kept/a.txt", "same");
		_bundles["changed"] = LoopbackServer.Bundle("Changed/b.txt", "old");
		_groups["base"] = new[] { "kept", "changed" };
		string failed;
		Assert.True(DownloadDefault(out failed), failed);
		Assert.Equal(1, BundleRequests("kept"));
		Assert.Equal(1, BundleRequests("changed"));

		// Next start: the host serves a new "changed" under a new hash; "kept" is in the cache.
		EngineHost.Reset();
		_server.Dispose();
		_server = new LoopbackServer(Reply);
		_bundles["changed"] = LoopbackServer.Bundle("Changed/b.txt", "new");
		Assert.True(DownloadDefault(out failed), failed);
		Assert.Equal(0, BundleRequests("kept"));
		Assert.Equal(1, BundleRequests("changed"));
		Assert.Equal("new", ((TextAsset)Zenmetor.AssetBundles.AssetBundles.Load("Changed/b")).text);
		Assert.Equal("same", ((TextAsset)Zenmetor.AssetBundles.AssetBundles.Load("Kept/a")).text);
	}

	[Fact]
	public void ABundleThatDoesNotMatchItsHashFailsTheTaskAndIsNotKept()
	{
		_bundles["good"] = LoopbackServer.Bundle("Good/a.txt", "a");
		_bundles["bad"] = LoopbackServer.Bundle("Bad/b.txt", "b");
		_groups["base"] = new[] { "good", "bad" };
		string index = Reply("/index.version") == null ? null : System.Text.Encoding.UTF8.GetString(Reply("/index.version"));
		// The host's index names a hash other than the file it serves.
		LoopbackServer.Handler honest = Reply;
		_server.Dispose();
		_server = new LoopbackServer(path => path.EndsWith("index.version") ? LoopbackServer.Text(index) : honest(path));
		_bundles["bad"] = LoopbackServer.Bundle("Bad/b.txt", "tampered");

		string failed;
		Assert.False(DownloadDefault(out failed));
		Assert.Equal("DefaultName", failed);
		Assert.Null(Zenmetor.AssetBundles.AssetBundles.Load("Bad/b"));
		string cache = Path.Combine(Application.temporaryCachePath, "AssetBundles");
		Assert.DoesNotContain(Directory.Exists(cache) ? Directory.GetFiles(cache) : new string[0], f => f.EndsWith("bad.unity3d"));
	}

	[Fact]
	public void ABundleThatArrivesAfterAnotherOfItsTaskFailedIsNoLongerCounted()
	{
		_bundles["slow"] = LoopbackServer.Bundle("Slow/a.txt", "a");
		_bundles["gone"] = LoopbackServer.Bundle("Gone/b.txt", "b");
		_groups["base"] = new[] { "slow", "gone" };
		// The host no longer has "gone", and is slow to send "slow".
		LoopbackServer.Handler host = Reply;
		_server.Dispose();
		_server = new LoopbackServer(path =>
		{
			if (path.EndsWith("/gone.unity3d"))
				return null;
			if (path.EndsWith("/slow.unity3d"))
				System.Threading.Thread.Sleep(500);
			return host(path);
		});

		string failed;
		Assert.False(DownloadDefault(out failed));
		Assert.Equal("DefaultName", failed);
		LoopbackServer.StepUntil(() => BundleRequests("slow") == 1 && Zenmetor.AssetBundles.AssetBundles.Load("Slow/a") != null);
		EngineHost.Step(0.033f);
		Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
	}
}
