// --------------------------------------------------------------------------
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Zenmetor.AsyncOperations;
using Zenmetor.AssetBundles;


// --------------------------------------------------------------------------
public class DynamicContent : MonoBehaviour
{
	// --------------------------------------------------------------------------
    public delegate void void_callback_string(string param_str);
    public delegate void void_callback_strings(string[] param_strs);
    /// <summary>
    /// Used by the batch methods: the string is the bundle name, and the bool is true only for the
    /// callback tied to the last entry of the batch.
    /// </summary>
    public delegate void void_callback_string_bool(string param_str,bool param_bool);

    /// <summary>
    /// Public per-bundle state handed out to callers. The same instance stays in the bundle list
    /// and is updated in place, so a caller holding it sees progress and flags change. A default
    /// instance has no name and IsValid returns false.
    /// </summary>
    public class AssetBundleInfo
    {
        public string assetBundleName;
        public long size;
        /// <summary>
        /// Percent from 0 to 100: written each frame by Update while downloading, set to 100 on
        /// success and to 0 on failure.
        /// </summary>
        public int progress;
        public bool loaded;
        /// <summary>
        /// True when a local copy matching the index hash exists. It is set when the index is
        /// checked and set again after a successful download.
        /// </summary>
        public bool updateToDate;

        public AssetBundleInfo()
        {
            size = 0;
            progress = 0;
            loaded = false;
        }
        public bool IsValid() { return !string.IsNullOrEmpty(assetBundleName); }
    }

    /// <summary>
    /// Internal record that pairs the public info with what AddNewDownload needs: URLs already
    /// formatted by the index, type, hash and the handle of the running download.
    /// </summary>
    class AssetBundleDownload 
    {
        public AssetBundleInfo info; //The content name need to be dynamically updated
        public string hash;
        public string[] URLs;
        public string type;
        public DownloadManager.Info downloadInfo; //Downloading info, mainly for progress checking
    } 

    class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("App.DynmaicContent");
        }
    }

    // fields
    private bool _busyChecking = false;
    /// <summary>
    /// Index from the last successful check. Downloads are queued through it, so CheckIndex must
    /// succeed before any download or load method is used.
    /// </summary>
    private IndexInfo _indexInfo = null;
    /// <summary>
    /// One entry per bundle in the current index, rebuilt from scratch on each successful check.
    /// </summary>
    private List<AssetBundleDownload> _assetBundles = new List<AssetBundleDownload>();
    /// <summary>
    /// Downloads in flight, which Update polls for progress. An entry is added after AddNewDownload
    /// returns and removed in its completion callback.
    /// </summary>
    private List<AssetBundleDownload> _assetBundlesDownloading = new List<AssetBundleDownload>();

    // --------------------------------------------------------------------------
	private static DynamicContent __inst = null;
	/// <summary>
	/// Created on first use as a component on a new GameObject marked DontDestroyOnLoad, so its
	/// coroutines and Update keep running across scene loads. Every static method reaches the state
	/// through this property.
	/// </summary>
	private static DynamicContent instance 
	{
		get 
		{
			if (__inst == null)
			{
				GameObject go = new GameObject("Dynamic Content");
				DontDestroyOnLoad(go);
				__inst = go.AddComponent<DynamicContent>();
			}
			return __inst;
		}
	}

    public static AssetBundleInfo GetAssetBundleInfo(string assetBundleName)
    {
        foreach (AssetBundleDownload download in instance._assetBundles)
        {
            if (download.info.assetBundleName == assetBundleName)
            {
                return download.info;
            }
        }

        Logger.Error("GetAssetBundleInfo - Finished:can not found " + assetBundleName);
        // No match returns an empty info whose IsValid is false, rather than null.
        return new AssetBundleInfo();
    }

	/// <summary>
	/// Runs as a coroutine. success or fail receives the index file name without extension; for
	/// example, "bundles/main.index" gives "main".
	/// </summary>
	public static void CheckIndex( string indexAddr , void_callback_string success, void_callback_string fail)
    {
		instance.StartCoroutine(instance.BeginCheckIndexStatus(indexAddr,success,fail));
    }

	private IEnumerator BeginCheckIndexStatus( string indexAddr , void_callback_string success, void_callback_string fail)
	{
		Logger.Debug("CheckIndex - Started:" + indexAddr);

		// Only one check runs at a time. A second call waits here, frame by frame, until the first
		// one clears the flag.
		while (_busyChecking)
			yield return null;

		_busyChecking = true;
        Logger.Debug("CheckIndex - Ready to check "+indexAddr);
		IndexInfo newIndex = AssetBundles.GetOrCreateIndex(new string[] { indexAddr });
        // Wait for the index to finish loading before asking it to check bundle status.
        while (newIndex.state == IndexInfo.State.InProgress)
            yield return null;

        string indexName = Path.GetFileNameWithoutExtension(indexAddr);
        // These callbacks only log. The outcome is read from newIndex.state once it leaves
        // InProgress.
        newIndex.BeginCheckAssetBundleStatus(
            (bool upToDate) => 
            {
                Logger.Debug("CheckIndex - {0} is {1}", indexName, upToDate ? "up to date" : "out of date");
            },
            (IndexInfo.Error error) =>
            {
                Logger.Debug("CheckIndex - faild to check {0}:{1}", indexName, error.ToString());
            }
            );
        while (newIndex.state == IndexInfo.State.InProgress)
            yield return null;

		if (newIndex.state == IndexInfo.State.Succeeded)
		{
			// Only a successful check replaces the index and the bundle list; on failure the
			// previous ones stay in use.
			_indexInfo = newIndex;

            var assetbundles = newIndex.assetBundleVersion;
            // Rebuilding resets every loaded flag to false, so bundles from an earlier check go
            // through the download path again if requested.
            _assetBundles.Clear();
            foreach (var abv in assetbundles)
            {
                AssetBundleDownload abd = new AssetBundleDownload();

                abd.info = new AssetBundleInfo();
                abd.info.assetBundleName = abv.name;
                abd.info.size = abv.size;
                abd.info.loaded = false;
                abd.info.progress = 0;
                // Checks for a local copy by hash, using the raw URL before formatting.
                abd.info.updateToDate = IndexInfo.IsAssetBundleExistsLocally(new string[] { abv.url }, abv.hash);

                abd.type = abv.type;
                abd.hash = abv.hash;
                abd.URLs = _indexInfo.FormatAssetBundleURLs(new string[] { abv.url });
                _assetBundles.Add(abd);
            }

            if (success != null)
            {
                success(indexName);
            }
		}
		else
		{
			if (fail != null)
			{
                fail(indexName);
			}
		}

		// Cleared on both paths so that a waiting check can proceed.
		_busyChecking = false;

		Logger.Debug("CheckIndex - Finished:" + indexAddr);
	}
	
	public static void CheckAndDownloadAssetBundle(string assetBundleName, void_callback_string success, void_callback_string fail)
	{
        Logger.Debug("CheckAndDownloadAssetBundle - Started");

        AssetBundleDownload download = instance.GetAssetBundleByName(assetBundleName);
        // An unknown name is logged by the lookup, and neither callback is invoked.
        if (download != null)
        {
            instance.CheckAndDownloadAssetBundle(download, success, fail);
        }

		Logger.Debug("CheckAndDownloadAssetBundle - Finished");
	}

    public static void DownloadOutDatedAssetBundles(void_callback_string_bool success, void_callback_string fail)
    {
        Logger.Debug("DownloadOutDatedAssetBundles - Started");

        List<AssetBundleDownload> downloads = new List<AssetBundleDownload>();
        foreach (AssetBundleDownload download in instance._assetBundles)
        {
            // Selects bundles that are neither loaded nor present locally with the right hash.
            if (!download.info.loaded && !download.info.updateToDate) //out to date
            {
                downloads.Add(download);
            }
        }

        // Every entry except the last reports false as the second argument. The last entry is
        // started separately below and reports true.
        for (int i = 0; i < downloads.Count - 1; i++)
        {
            instance.CheckAndDownloadAssetBundle(downloads[i],
                (string assetbundle)=>
                {
                    if (success != null)
                    {
                        success(assetbundle, false);
                    }
                },
                (string assetbundle)=>
                {
                    if (fail != null)
                    {
                        fail(assetbundle);
                    }
                });
        }
        // With an empty selection nothing is started and no callback fires.
        if (downloads.Count > 0)
        {
            instance.CheckAndDownloadAssetBundle(downloads[downloads.Count - 1],
                (string assetbundle) =>
                {
                    if (success != null)
                    {
                        success(assetbundle, true);
                    }
                },
                (string assetbundle) =>
                {
                    if (fail != null)
                    {
                        fail(assetbundle);
                    }
                });
        }
        Logger.Debug("DownloadOutDatedAssetBundles - Finished");
    }

    public static void LoadUpToDateAssetBundles(void_callback_string_bool success, void_callback_string fail)
    {
        Logger.Debug("LoadUpToDateAssetBundles - Started");

        List<AssetBundleDownload> downloads = new List<AssetBundleDownload>();
        foreach (AssetBundleDownload download in instance._assetBundles)
        {
            // Bundles that are up to date but not yet loaded go through the same AddNewDownload
            // path as outdated ones.
            if (!download.info.loaded && download.info.updateToDate) //up to date
            {
                downloads.Add(download);
            }
        }

        // Same split as in DownloadOutDatedAssetBundles: true is passed only for the final entry.
        for (int i = 0; i < downloads.Count - 1; i++)
        {
            instance.CheckAndDownloadAssetBundle(downloads[i],
                (string assetbundle) =>
                {
                    if (success != null)
                    {
                        success(assetbundle, false);
                    }
                },
                (string assetbundle) =>
                {
                    if (fail != null)
                    {
                        fail(assetbundle);
                    }
                });
        }
        if (downloads.Count > 0)
        {
            instance.CheckAndDownloadAssetBundle(downloads[downloads.Count-1],
                (string assetbundle) =>
                {
                    if (success != null)
                    {
                        success(assetbundle, true);
                    }
                },
                (string assetbundle) =>
                {
                    if (fail != null)
                    {
                        fail(assetbundle);
                    }
                });
        }

        Logger.Debug("LoadUpToDateAssetBundles - Finished");
    }

    public static AssetBundleInfo[] GetAssetBundlesByRegex(string regexFilter)
    {
        // A null or empty pattern disables filtering, so every bundle is returned.
        Regex filter = string.IsNullOrEmpty(regexFilter)?null:new Regex(regexFilter);
        List<AssetBundleInfo> resultList = new List<AssetBundleInfo>();
        foreach (AssetBundleDownload download in instance._assetBundles)
        {
            // IsMatch finds a match anywhere in the name, so "ui" matches "main_ui" unless the
            // pattern is anchored, as in "^ui".
            if (filter == null)
            {
                resultList.Add(download.info);
            }
            else if (filter.IsMatch(download.info.assetBundleName))
            {
                resultList.Add(download.info);
            }
        }
        // The array holds the shared info objects, not copies.
        return resultList.ToArray();
    }

    public static AssetBundleInfo[] GetAssetBundlesUpToDate()
    {
        List<AssetBundleInfo> resultList = new List<AssetBundleInfo>();
        foreach (AssetBundleDownload download in instance._assetBundles)
        {
            // Includes bundles that are already loaded.
            if (download.info.updateToDate) //up to date
            {
                resultList.Add(download.info);
            }
        }
        return resultList.ToArray();
    }

    AssetBundleDownload GetAssetBundleByName(string assetbundleName) 
    { 
        foreach (AssetBundleDownload deonload in _assetBundles)
        {
            // Entries without a name are skipped.
            if (deonload.info.IsValid() && deonload.info.assetBundleName == assetbundleName)
                return deonload;
        }
        Logger.Warn("can not find bundle {0} in version file.",assetbundleName);
        return null; 
    } 

    void Update()
    {
        foreach (AssetBundleDownload deonload in _assetBundlesDownloading)
        {
            // The fraction is scaled and truncated; for example, 0.374 becomes 37.4 and then 37.
            deonload.info.progress = (int)(deonload.downloadInfo.ReceivingProgress*100);
        }
    }

    /// <summary>
    /// Completes through exactly one of the callbacks: at once if the bundle is already loaded, or
    /// later from the download's completion callback.
    /// </summary>
    private void CheckAndDownloadAssetBundle(AssetBundleDownload download,void_callback_string success, void_callback_string fail)
    {
        Logger.Debug("CheckAndDownloadAssetBundle - Start:{0}", download.info.assetBundleName);

        // 没有下载到本地则开始下载
        if (download.info.loaded)
        {
            // Already loaded: success is reported synchronously, without touching the downloader.
            if(success != null)
                success(download.info.assetBundleName);
        }
        else
        {
            Logger.Debug("CheckAndDownloadAssetBundle - AddNewDownload:{0} URL:{1}", download.info.assetBundleName, string.Join(" ", download.URLs));
            // Needs _indexInfo from a successful CheckIndex. The lambda runs when the download
            // ends.
            download.downloadInfo = _indexInfo.AddNewDownload(download.info.assetBundleName, download.URLs, download.type, download.hash, download.info.size,
                (bool isSuccess) =>
                {
                    if (isSuccess)
                    {
                        download.info.loaded = isSuccess;
                        // Rechecks the local copy against the hash. If none is found, the bundle
                        // stays marked loaded and the mismatch is only logged.
                        download.info.updateToDate = IndexInfo.IsAssetBundleExistsLocally(download.URLs, download.hash);
                        if (!download.info.updateToDate)
                        { 
                            Logger.Error("CheckAndDownloadAssetBundle - {0} seems has been downloaded, but can not be found in cache or streaming assets.", download.info.assetBundleName);
                        }

                        download.info.progress = 100;
                        if (success != null)
                            success(download.info.assetBundleName);

                    }
                    else
                    {
                        Logger.Error("downloading {0} failed, reason:{1}", download.info.assetBundleName, _indexInfo.error);
                        download.info.progress = 0;

                        if (fail != null)
                            fail(download.info.assetBundleName);
                    }
                    // Removed after the callbacks have run, which stops Update from overwriting
                    // the final progress.
                    _assetBundlesDownloading.Remove(download);
                });
            // Added only after AddNewDownload has returned the handle that Update reads.
            _assetBundlesDownloading.Add(download);
        }

        Logger.Debug("CheckAndDownloadAssetBundle - Finished:{0}", download.info.assetBundleName);
    }
}
