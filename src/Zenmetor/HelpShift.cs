using System;

namespace Zenmetor
{
	/// <summary>
	/// Stand-in for the HelpShift support desk (not rebuilt): there is no desk to open and no
	/// message ever arrives, so the notification count stays 0.
	/// </summary>
	public static class HelpShift
	{
		public static event Action<int> onNotificationCountReceived;

		public static int NotificationCount
		{
			get { return 0; }
		}

		public static void Init(string apiKey, string domainName, string appId)
		{
		}

		public static void SetUserIdentifier(string userId)
		{
		}

		public static void Launch()
		{
			Logger.Debug("Launch: no support desk");
		}

		public static void TrackRevenueInUSD(float revenue)
		{
			Logger.Debug("revenue {0} USD", revenue);
		}

		public static void PauseDispayOfInAppNotification(bool pause)
		{
		}

		class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Package.HelpShift");
			}
		}
	}
}
