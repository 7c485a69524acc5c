using System;

namespace Zenmetor.MoPub
{
	/// <summary>
	/// A loaded interstitial, ready to show.
	/// </summary>
	public interface IMoPubInterstitial
	{
		IMoPubInterstitialShow Show(Action<IMoPubInterstitialShow> onFinish);
	}
}
