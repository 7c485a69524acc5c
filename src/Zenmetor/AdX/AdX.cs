namespace Zenmetor.AdX
{
	/// <summary>
	/// Stand-in for the AdX install tracking (not rebuilt): events are written to the log only.
	/// </summary>
	public static class AdX
	{
		public static void Init(string urlScheme, string clientId, string appleId)
		{
		}

		public static void TrackSuccessfulPurchase(double price, string currencyCode)
		{
			Logger.Debug("purchase {0} {1}", price, currencyCode);
		}

		public static void TrackAction(string action)
		{
			Logger.Debug("action {0}", action);
		}

		class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Package.AdX");
			}
		}
	}
}
