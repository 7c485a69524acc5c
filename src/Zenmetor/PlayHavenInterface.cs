using System;

namespace Zenmetor
{
	/// <summary>
	/// Stand-in for the PlayHaven ad and push service (not rebuilt): no content is ever served, so
	/// every content request ends in OnError, and purchase tracking is only logged.
	/// </summary>
	public static class PlayHavenInterface
	{
		public enum PurchaseResult
		{
			Buy,
			Cancel,
			Error,
		}

		public static event Action<string> OnDismiss;
		public static event Action<string, string> OnError;
		public static event Func<string, bool> OnShouldOpenContentNotification;
		public static event Func<string, bool> OnShouldOpenUrlNotification;

		public static void Init(string token, string secret)
		{
			Logger.Debug("Init");
		}

		public static void RegisterForPushNotifications()
		{
		}

		public static void ContentRequest(string placement)
		{
			Logger.Debug("ContentRequest {0}: no content", placement);
			if (OnError != null)
			{
				OnError(placement, "No content available");
			}
		}

		public static void SendIapTrackingRequest(string productId, PurchaseResult result)
		{
			Logger.Debug("IAP tracking {0}: {1}", productId, result);
		}

		public static void Destroy()
		{
		}

		class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Package.PlayHaven");
			}
		}
	}
}
