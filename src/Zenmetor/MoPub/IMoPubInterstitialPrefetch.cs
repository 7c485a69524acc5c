using Zenmetor.AsyncOperations;

namespace Zenmetor.MoPub
{
	/// <summary>
	/// The loading of an interstitial; result is null until it loaded, and stays null if it failed.
	/// </summary>
	public interface IMoPubInterstitialPrefetch : IAsyncOperation
	{
		IMoPubInterstitial result { get; }
	}
}
