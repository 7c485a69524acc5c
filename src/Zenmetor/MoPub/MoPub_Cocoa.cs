/*
 * Implements IMoPub on top of the native MoPub binding. Construction makes sure one persistent
 * MoPubManager object exists to relay native callbacks, and reports the app open once.
 * RequestInterstitialAd starts a MoPubPrefetcher, and a successful prefetch yields a
 * MoPubInterstitial whose Show returns a MoPubInterstitialShow. Each async object subscribes to
 * static MoPubManager events, records its outcome, unsubscribes, sets isFinished and then calls
 * its onFinish callback. The prefetch and show objects can also be yielded from a coroutine, since
 * their enumerators yield null until isFinished is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.AsyncOperations;

namespace Zenmetor.MoPub
{
	public class MoPub_Cocoa : IMoPub
	{
		/// <summary>
		/// PlayerPrefs key whose presence marks that the app open has already been reported; its
		/// stored value is never read here.
		/// </summary>
		private const string MOPUB_OPEN_REPORTED = "MOPUB_OPEN_REPORTED";

		class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Package.MoPub.Cocoa");
			}
		}

		MoPubPrefetcher _moPubPrefetcher = null;

		public MoPub_Cocoa(string iTunesAppId)
		{
			Logger.Debug("Initialize with id:{0}", iTunesAppId);

			//initialize native callbacks
			Component mopubManager = UnityEngine.Object.FindObjectOfType(typeof(MoPubManager)) as Component;
			// When no MoPubManager is found, one is created and kept across scene loads so native
			// callbacks still reach the static events used below.
			if (mopubManager == null)
			{
				GameObject go = new GameObject("MoPubManager");
				UnityEngine.Object.DontDestroyOnLoad(go);
				go.AddComponent<MoPubManager>();
			}

			//report app open
			if (!PlayerPrefs.HasKey(MOPUB_OPEN_REPORTED))
			{
				// The key is written before reporting, so later constructions on this install skip
				// the report, even across restarts.
				PlayerPrefs.SetInt(MOPUB_OPEN_REPORTED, 1);
				MoPubBinding.reportApplicationOpen(iTunesAppId);
			}
		}

		public IMoPubInterstitialPrefetch RequestInterstitialAd(string adUnitId, string keywords, Action<IMoPubInterstitialPrefetch> onFinish)
		{
			Logger.Debug("RequestInterstitialAd, adUnitId:{0}, keywords:{1}", adUnitId, keywords);

			// Only one prefetch may be in flight: a new one replaces the stored one once it has
			// finished, otherwise the call throws.
			if (_moPubPrefetcher == null || _moPubPrefetcher.isFinished)
			{
				_moPubPrefetcher = new MoPubPrefetcher(adUnitId, keywords, onFinish);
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
			private string _adUnitId;

			private Action<IMoPubInterstitialPrefetch> _onFinish = null;

			public MoPubPrefetcher(string adUnitId, string keywords, Action<IMoPubInterstitialPrefetch> onFinish)
			{
				_adUnitId = adUnitId;
				_onFinish = onFinish;

				// Subscribing before the native request means a load or failure event raised
				// during requestInterstitialAd is still caught; the handlers take no arguments, so
				// any such event received while subscribed completes this request.
				MoPubManager.interstitialDidLoadAdEvent += InterstitialDidLoadHandler;
				MoPubManager.interstitialDidFailToLoadAdEvent += InterstitialDidFailToLoadHandler;
				
				MoPubBinding.requestInterstitialAd(adUnitId, keywords);
			}

			#region IMoPubInterstitialPrefetch implementation

			public bool isFinished { get { return _isFinished; } }
			public IMoPubInterstitial result { get { return _result; } }
			public Exception exception { get { return _exception; } }

			public void Cancel()
			{
				throw new NotImplementedException("MoPub interstitial loading can't be cancelled");
			}

			#endregion

			#region IEnumerator implementation
			/// <summary>
			/// Yields null each frame until a handler sets _isFinished, so a coroutine can yield
			/// this object to wait for the outcome.
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				while (!_isFinished)
				{
					yield return null;
				}
			}
			#endregion
			
			private void InterstitialDidLoadHandler()
			{
				Logger.Debug("Interstitial did load");

				// Only the ad unit id is kept; showing later asks the native side to show the ad
				// loaded under that id.
				_result = new MoPubInterstitial(_adUnitId);

				FinishRequest();
			}

			private void InterstitialDidFailToLoadHandler()
			{
				Logger.Debug("Interstitial did fail to load");

				_exception = new Exception("Interstitial failed to load");

				FinishRequest();
			}

			private void FinishRequest()
			{
				// Unsubscribing first stops later load events from reaching this finished request
				// and drops the static events' references to it; isFinished is set before onFinish
				// so the callback sees a completed request and RequestInterstitialAd can start a
				// new one from inside it.
				MoPubManager.interstitialDidLoadAdEvent -= InterstitialDidLoadHandler;
				MoPubManager.interstitialDidFailToLoadAdEvent -= InterstitialDidFailToLoadHandler;

				_isFinished = true;

				if (_onFinish != null)
				{
					_onFinish(this);
				}
			}
		}

		class MoPubInterstitial : IMoPubInterstitial
		{
			private string _adUnitId;
			private bool _isShown;

			public MoPubInterstitial(string adUnitId)
			{
				_adUnitId = adUnitId;
			}

			#region IMoPubInterstitial implementation

			public IMoPubInterstitialShow Show(Action<IMoPubInterstitialShow> onFinish)
			{
				_isShown = true;

				return new MoPubInterstitialShow(onFinish, _adUnitId);
			}

			#endregion
		}

		class MoPubInterstitialShow : IMoPubInterstitialShow
		{
			private bool _isFinished = false;
			private Action<IMoPubInterstitialShow> _onFinish = null;

			public MoPubInterstitialShow(Action<IMoPubInterstitialShow> onFinish, string adUnitId)
			{
				_onFinish = onFinish;

				MoPubBinding.showInterstitialAd(adUnitId);
				MoPubManager.interstitialDidDismissEvent += interstitialDidDismiss;
			}

			#region IMoPubInterstitialShow implementation

			public bool isFinished { get { return _isFinished; } }
			/// <summary>
			/// Showing never reports an error; the operation ends only on dismissal.
			/// </summary>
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

			/// <summary>
			/// Runs when the native side reports the interstitial dismissed; it unsubscribes first
			/// so a later dismissal does not call this finished show again.
			/// </summary>
			private void interstitialDidDismiss()
			{
				MoPubManager.interstitialDidDismissEvent -= interstitialDidDismiss;

				_isFinished = true;

				if (_onFinish != null)
				{
					_onFinish(this);
				}
			}
		}
	}
}
