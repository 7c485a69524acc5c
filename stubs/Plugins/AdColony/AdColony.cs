// Stand-in for the AdColony video ads SDK (not rebuilt): no video is ever available, so none is shown
// and the callbacks are never called.
public static class AdColony
{
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool adShown);
	public delegate void V4VCResultDelegate(bool success, string currencyName, int amount);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	public static void SetCustomID(string customId)
	{
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return false;
	}

	/// <summary>
	/// Without a video this does nothing.
	/// </summary>
	public static void ShowVideoAd(string zoneId)
	{
	}
}
