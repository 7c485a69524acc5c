namespace Zenmetor.ChartBoost
{
	/// <summary>
	/// Stand-in for the ChartBoost ads (not rebuilt): nothing is ever cached, so nothing shows.
	/// </summary>
	public static class ChartBoost
	{
		public static void Init(string appId, string appSignature, string[] locations)
		{
			Logger.Debug("Init: no interstitials will be cached");
		}
	}
}
