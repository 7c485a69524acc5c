namespace Zenmetor
{
	/// <summary>
	/// Stand-in for the Nanigans ad tracking (not rebuilt): events are written to the log only.
	/// </summary>
	public static class Nanigans
	{
		public static void Init(string facebookAppId, string userId)
		{
		}

		public static void TrackPurchase(string sku, uint price)
		{
			Logger.Debug("purchase {0}: {1}", sku, price);
		}

		public static void TrackTutorialComplete()
		{
			Logger.Debug("tutorial complete");
		}

		class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Package.Nanigans");
			}
		}
	}
}
