using System;

namespace Zenmetor.MoPub
{
	/// <summary>
	/// Interstitial ads: a request loads one ad and reports back through onFinish.
	/// </summary>
	public interface IMoPub
	{
		IMoPubInterstitialPrefetch RequestInterstitialAd(string adUnitId, string keywords, Action<IMoPubInterstitialPrefetch> onFinish);
	}
}
