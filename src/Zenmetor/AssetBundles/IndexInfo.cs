using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Zenmetor.AssetBundles.Internal;
using Zenmetor.Utils;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// The index of the asset bundles on the bundle host: a JSON object whose "assetbundles" array
	/// lists each bundle's name, url (relative to the index), MD5 hash, size in bytes and type.
	/// The index is fetched when the object is made; a bundle is kept in the local cache under its
	/// hash, so a bundle whose hash is cached is up to date.
	/// </summary>
	public class IndexInfo
	{
		public enum State
		{
			InProgress,
			Succeeded,
			Failed,
		}

		public enum Error
		{
			None,
			IndexDownloadFailed,
			IndexNotValid,
			AssetBundleDownloadFailed,
		}

		public class AssetBundleVersion
		{
			public string name;
			public string url;
			public string hash;
			public long size;
			public string type;
		}

		private readonly string[] _indexUrls;
		private State _state = State.InProgress;
		private Error _error = Error.None;
		private List<AssetBundleVersion> _assetBundleVersion = new List<AssetBundleVersion>();

		public IndexInfo(string[] indexUrls)
		{
			_indexUrls = indexUrls;
			DownloadManager.Download(indexUrls, OnIndexReceived);
		}

		public State state
		{
			get { return _state; }
		}

		public Error error
		{
			get { return _error; }
		}

		public List<AssetBundleVersion> assetBundleVersion
		{
			get { return _assetBundleVersion; }
		}

		/// <summary>
		/// Works out whether every bundle of the index is cached; a failed index reports its error.
		/// </summary>
		public void BeginCheckAssetBundleStatus(Action<bool> onChecked, Action<Error> onError)
		{
			if (_state == State.Failed)
			{
				if (onError != null)
				{
					onError(_error);
				}
				return;
			}
			bool upToDate = true;
			foreach (AssetBundleVersion abv in _assetBundleVersion)
			{
				if (!IsAssetBundleExistsLocally(FormatAssetBundleURLs(new string[] { abv.url }), abv.hash))
				{
					upToDate = false;
					break;
				}
			}
			_state = State.Succeeded;
			if (onChecked != null)
			{
				onChecked(upToDate);
			}
		}

		/// <summary>
		/// Makes bundle URLs absolute against the index's address; absolute ones stay as they are.
		/// </summary>
		public string[] FormatAssetBundleURLs(string[] urls)
		{
			string baseUrl = _indexUrls.Length > 0 ? _indexUrls[0] : string.Empty;
			int slash = baseUrl.LastIndexOf('/');
			baseUrl = slash >= 0 ? baseUrl.Substring(0, slash + 1) : string.Empty;
			string[] result = new string[urls.Length];
			for (int i = 0; i < urls.Length; i++)
			{
				result[i] = urls[i].Contains("://") ? urls[i] : baseUrl + urls[i].TrimStart('/');
			}
			return result;
		}

		/// <summary>
		/// A bundle is local when the cache holds a file of that hash, or the streaming assets hold
		/// the bundle's file with that MD5.
		/// </summary>
		public static bool IsAssetBundleExistsLocally(string[] urls, string hash)
		{
			return GetLocalPath(urls, hash) != null;
		}

		/// <summary>
		/// Loads the bundle from the local copy, or downloads it into the cache first. onDone runs
		/// on a later frame with the outcome; the bundle's assets can then be loaded by path.
		/// </summary>
		public DownloadManager.Info AddNewDownload(string assetBundleName, string[] urls, string type, string hash, long size, Action<bool> onDone)
		{
			string localPath = GetLocalPath(urls, hash);
			if (localPath != null)
			{
				DownloadManager.Info info = new DownloadManager.Info();
				UnityEntity.Instance.StartCoroutine(LoadLocal(assetBundleName, localPath, info, onDone));
				return info;
			}
			return DownloadManager.Download(urls, (byte[] data) =>
			{
				bool success = data != null && (string.IsNullOrEmpty(hash) || GetMD5(data) == hash.ToLower());
				if (success)
				{
					string cachePath = GetCachePath(urls[0], hash);
					Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
					File.WriteAllBytes(cachePath, data);
					success = AssetBundles.RegisterAssetBundle(assetBundleName, cachePath);
				}
				if (!success)
				{
					_error = Error.AssetBundleDownloadFailed;
				}
				onDone(success);
			});
		}

		private IEnumerator LoadLocal(string assetBundleName, string localPath, DownloadManager.Info info, Action<bool> onDone)
		{
			yield return null;
			bool success = AssetBundles.RegisterAssetBundle(assetBundleName, localPath);
			info.ReceivingProgress = success ? 1f : 0f;
			if (!success)
			{
				_error = Error.AssetBundleDownloadFailed;
			}
			onDone(success);
		}

		private void OnIndexReceived(byte[] data)
		{
			if (data == null)
			{
				_error = Error.IndexDownloadFailed;
				_state = State.Failed;
				return;
			}
			Hashtable index = UtilsJson.jsonDecode(System.Text.Encoding.UTF8.GetString(data)) as Hashtable;
			ArrayList list = index != null ? index["assetbundles"] as ArrayList : null;
			if (list == null)
			{
				_error = Error.IndexNotValid;
				_state = State.Failed;
				return;
			}
			foreach (object item in list)
			{
				Hashtable entry = item as Hashtable;
				if (entry == null || entry["name"] == null || entry["url"] == null)
				{
					continue;
				}
				AssetBundleVersion abv = new AssetBundleVersion();
				abv.name = entry["name"].ToString();
				abv.url = entry["url"].ToString();
				abv.hash = entry["hash"] != null ? entry["hash"].ToString() : string.Empty;
				abv.size = entry["size"] != null ? (long)Convert.ToDouble(entry["size"]) : 0;
				abv.type = entry["type"] != null ? entry["type"].ToString() : string.Empty;
				_assetBundleVersion.Add(abv);
			}
			_state = State.Succeeded;
		}

		private static string GetLocalPath(string[] urls, string hash)
		{
			if (urls == null || urls.Length == 0 || string.IsNullOrEmpty(hash))
			{
				return null;
			}
			string cachePath = GetCachePath(urls[0], hash);
			if (File.Exists(cachePath))
			{
				return cachePath;
			}
			string streamingPath = Path.Combine(Application.streamingAssetsPath, GetFileName(urls[0]));
			if (File.Exists(streamingPath) && GetMD5(File.ReadAllBytes(streamingPath)) == hash.ToLower())
			{
				return streamingPath;
			}
			return null;
		}

		private static string GetCachePath(string url, string hash)
		{
			return Path.Combine(Application.temporaryCachePath, "AssetBundles", hash.ToLower() + "_" + GetFileName(url));
		}

		private static string GetFileName(string url)
		{
			int query = url.IndexOf('?');
			if (query >= 0)
			{
				url = url.Substring(0, query);
			}
			return url.Substring(url.LastIndexOf('/') + 1);
		}

		private static string GetMD5(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLower();
			}
		}
	}
}
