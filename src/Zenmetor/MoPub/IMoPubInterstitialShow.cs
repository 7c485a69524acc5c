using Zenmetor.AsyncOperations;

namespace Zenmetor.MoPub
{
	/// <summary>
	/// The showing of an interstitial; it finishes when the ad is dismissed.
	/// </summary>
	public interface IMoPubInterstitialShow : IAsyncOperation
	{
	}
}
