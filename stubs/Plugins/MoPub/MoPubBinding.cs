// Stand-in for the MoPub SDK's native calls (not rebuilt): there are no ads, so a request fails to
// load at once and nothing is shown.
public static class MoPubBinding
{
	public static void reportApplicationOpen(string iTunesAppId)
	{
	}

	public static void requestInterstitialAd(string adUnitId, string keywords)
	{
		MoPubManager.RaiseInterstitialDidFailToLoad();
	}

	public static void showInterstitialAd(string adUnitId)
	{
	}
}
