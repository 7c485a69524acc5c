/*
 * Emulates IMoPub without any native ad calls, driving timing with coroutines from the supplied
 * ICoroutineStarter. A prefetch waits LOADING_TIME seconds and then either produces a
 * MoPubInterstitial or records an exception, with even odds. Showing that interstitial waits
 * SHOW_TIME seconds and then finishes. Both operations set isFinished before invoking their
 * onFinish callback, and only one prefetch may be pending at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.AsyncOperations.Coroutines;

namespace Zenmetor.MoPub
{
	public class MoPub_Dummy : IMoPub
	{
		MoPubPrefetcher _moPubPrefetcher = null;
		ICoroutineStarter _coroutineStarter;

		public MoPub_Dummy(ICoroutineStarter coroutineStarter)
		{
			_coroutineStarter = coroutineStarter;
		}

		public IMoPubInterstitialPrefetch RequestInterstitialAd(string adUnitId, string keywords, Action<IMoPubInterstitialPrefetch> onFinish)
		{
			// A new prefetch is allowed only when none exists or the previous one has finished;
			// otherwise the call throws.
			if (_moPubPrefetcher == null || _moPubPrefetcher.isFinished)
			{
				_moPubPrefetcher = new MoPubPrefetcher(onFinish, _coroutineStarter);
				return _moPubPrefetcher;
			}
			else
				throw new NotImplementedException("Can't prefetch multiple interstitials at the same time");
		}

		class MoPubPrefetcher : IMoPubInterstitialPrefetch
		{
			private bool _isFinished = false;
			private MoPubInterstitial _result = null;
			private Exception _exception = null;

			private Action<IMoPubInterstitialPrefetch> _onFinish = null;
			private ICoroutineStarter _starter;

			#region IMoPubInterstitialPrefetch implementation

			public bool isFinished { get { return _isFinished; } }
			public IMoPubInterstitial result { get { return _result; } }
			public Exception exception { get { return _exception; } }

			public void Cancel()
			{
				throw new NotImplementedException("MoPub interstitial loading can't be cancelled");
			}

			#endregion

			public MoPubPrefetcher(Action<IMoPubInterstitialPrefetch> onFinish, ICoroutineStarter starter)
			{
				_onFinish = onFinish;
				_starter = starter;

				// Loading starts at construction, so the outcome arrives LOADING_TIME seconds
				// after RequestInterstitialAd returns, whether or not anyone yields on this
				// object.
				starter.StartCoroutine(LoadingEmulationCoroutine());
			}

			#region IEnumerator implementation
			public IEnumerator GetEnumerator()
			{
				while (!_isFinished)
				{
					yield return null;
				}
			}
			#endregion

			float LOADING_TIME = 1f;

			IEnumerator LoadingEmulationCoroutine()
			{
				yield return new WaitForSeconds(LOADING_TIME);

				// A fresh generator per load; Next(100) returns 0 to 99, so the 50 values 0 to 49
				// mean success and 50 to 99 mean failure.
				System.Random gen = new System.Random();

				if (gen.Next(100) < 50)
				{
					// The interstitial keeps the starter so its Show can run its own emulation
					// coroutine.
					_result = new MoPubInterstitial(_starter);
				}
				else
				{
					_exception = new Exception("Interstitial failed to load");
				}

				// Set before the callback so onFinish sees a completed request and
				// RequestInterstitialAd accepts a new one from inside it.
				_isFinished = true;

				if (_onFinish != null)
				{
					_onFinish(this);
				}
			}
		}

		class MoPubInterstitial : IMoPubInterstitial
		{
			private bool _isShown;
			private ICoroutineStarter _starter;

			#region IMoPubInterstitial implementation

			public MoPubInterstitial(ICoroutineStarter starter)
			{
				_starter = starter;
			}

			public IMoPubInterstitialShow Show(Action<IMoPubInterstitialShow> onFinish)
			{
				_isShown = true;

				return new MoPubInterstitialShow(onFinish, _starter);
			}

			#endregion
		}

		class MoPubInterstitialShow : IMoPubInterstitialShow
		{
			private bool _isFinished = false;
			private Action<IMoPubInterstitialShow> _onFinish = null;
			private float SHOW_TIME = 1f;

			#region IMoPubInterstitialShow implementation

			public bool isFinished { get { return _isFinished; } }
			public Exception exception { get { return null; } }

			#endregion
			#region IEnumerator implementation

			public IEnumerator GetEnumerator()
			{
				while (!_isFinished)
				{
					yield return null;
				}
			}
			#endregion

			#region IAsyncOperation implementation

			public void Cancel()
			{
				throw new NotImplementedException("Interstitial showing can't be cancelled");
			}

			#endregion

			public MoPubInterstitialShow(Action<IMoPubInterstitialShow> onFinish, ICoroutineStarter starter)
			{
				_onFinish = onFinish;

				starter.StartCoroutine(ShowEmulationCoroutine());
			}

			IEnumerator ShowEmulationCoroutine()
			{
				// Dismissal is emulated by waiting SHOW_TIME (1 second) and then finishing;
				// exception stays null.
				yield return new WaitForSeconds(SHOW_TIME);

				_isFinished = true;

				if (_onFinish != null)
				{
					_onFinish(this);
				}
			}
		}
	}
}
