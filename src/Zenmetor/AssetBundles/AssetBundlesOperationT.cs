using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// The loading of one asset from a bundle. Yield it from a coroutine to wait for it; once the
	/// request is done the handlers get the asset (null if it is not a T).
	/// </summary>
	public class AssetBundlesOperation<T> : IEnumerator where T : UnityEngine.Object
	{
		private readonly AssetBundleRequest _request;
		private readonly Action<T>[] _handlers;
		private T _asset;
		private bool _isFinished;

		public AssetBundlesOperation(AssetBundleRequest assetBundleRequest, params Action<T>[] handlers)
		{
			_request = assetBundleRequest;
			_handlers = handlers;
		}

		/// <summary>
		/// An asset already at hand: the operation is finished at once.
		/// </summary>
		public AssetBundlesOperation(T asset, params Action<T>[] handlers)
		{
			_handlers = handlers;
			Finish(asset);
		}

		public bool isFinished
		{
			get { return _isFinished; }
		}

		public T asset
		{
			get { return _asset; }
		}

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			if (!_isFinished && _request != null && _request.isDone)
			{
				Finish(_request.asset as T);
			}
			return !_isFinished;
		}

		public void Reset()
		{
		}

		private void Finish(T asset)
		{
			_asset = asset;
			_isFinished = true;
			if (_handlers != null)
			{
				foreach (Action<T> handler in _handlers)
				{
					if (handler != null)
					{
						handler(asset);
					}
				}
			}
		}
	}
}
