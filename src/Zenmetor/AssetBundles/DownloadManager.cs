using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Zenmetor.AssetBundles.Internal;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Downloads files over HTTP, one coroutine each on the package's entity, trying the URLs in
	/// turn until one answers.
	/// </summary>
	public class DownloadManager
	{
		/// <summary>
		/// Progress of one download, for display.
		/// </summary>
		public class Info
		{
			/// <summary>
			/// From 0 to 1; 1 once the file is received.
			/// </summary>
			public float ReceivingProgress;
			public string error;
		}

		/// <summary>
		/// onDone gets the received bytes, or null when every URL failed (error in the info).
		/// </summary>
		public static Info Download(string[] urls, Action<byte[]> onDone)
		{
			Info info = new Info();
			UnityEntity.Instance.StartCoroutine(DownloadCoroutine(urls, info, onDone));
			return info;
		}

		private static IEnumerator DownloadCoroutine(string[] urls, Info info, Action<byte[]> onDone)
		{
			byte[] received = null;
			foreach (string url in urls)
			{
				WWW www = new WWW(url);
				while (!www.isDone)
				{
					info.ReceivingProgress = www.progress;
					yield return null;
				}
				if (string.IsNullOrEmpty(www.error))
				{
					received = www.bytes;
					info.error = null;
					break;
				}
				info.error = www.error;
			}
			info.ReceivingProgress = received != null ? 1f : 0f;
			onDone(received);
		}
	}
}
