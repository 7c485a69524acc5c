using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Entry point of the asset bundles package. A bundle here is a zip archive of assets stored
	/// by their resource path (e.g. "JsonData/GearData.json"); Load finds a path in the loaded
	/// bundles first, the latest loaded winning, and falls back to Resources.
	/// </summary>
	public static class AssetBundles
	{
		private static readonly Dictionary<string, IndexInfo> _indexes = new Dictionary<string, IndexInfo>();
		/// <summary>
		/// Bundle name to its entries, keyed by path without extension.
		/// </summary>
		private static readonly Dictionary<string, Dictionary<string, byte[]>> _bundles = new Dictionary<string, Dictionary<string, byte[]>>();
		private static readonly List<string> _loadOrder = new List<string>();

		/// <summary>
		/// The same addresses give the same index, fetched once.
		/// </summary>
		public static IndexInfo GetOrCreateIndex(string[] indexUrls)
		{
			string key = string.Join("|", indexUrls);
			IndexInfo index;
			if (!_indexes.TryGetValue(key, out index) || index.state == IndexInfo.State.Failed)
			{
				index = new IndexInfo(indexUrls);
				_indexes[key] = index;
			}
			return index;
		}

		public static UnityEngine.Object Load(string path)
		{
			string key = NormalizePath(path);
			for (int i = _loadOrder.Count - 1; i >= 0; i--)
			{
				byte[] data;
				if (_bundles[_loadOrder[i]].TryGetValue(key, out data))
				{
					TextAsset asset = new TextAsset(System.Text.Encoding.UTF8.GetString(data));
					asset.name = Path.GetFileName(key);
					return asset;
				}
			}
			return Resources.Load(path);
		}

		/// <summary>
		/// Reads a downloaded bundle file; false when it is not a bundle.
		/// </summary>
		internal static bool RegisterAssetBundle(string assetBundleName, string filePath)
		{
			Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
			try
			{
				using (ZipArchive archive = ZipFile.OpenRead(filePath))
				{
					foreach (ZipArchiveEntry entry in archive.Entries)
					{
						if (string.IsNullOrEmpty(entry.Name))
						{
							continue;
						}
						using (Stream stream = entry.Open())
						using (MemoryStream memory = new MemoryStream())
						{
							stream.CopyTo(memory);
							entries[NormalizePath(entry.FullName)] = memory.ToArray();
						}
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			_bundles[assetBundleName] = entries;
			_loadOrder.Remove(assetBundleName);
			_loadOrder.Add(assetBundleName);
			return true;
		}

		private static string NormalizePath(string path)
		{
			path = path.Replace('\\', '/').Trim('/');
			string extension = Path.GetExtension(path);
			return string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
		}
	}
}
