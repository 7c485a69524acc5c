using System;

namespace Zenmetor
{
	/// <summary>
	/// Stand-in for the TrialPay offer wall (not rebuilt): no offer wall opens, so opening it reports
	/// it closed at once, and no reward comes.
	/// </summary>
	public static class TrialPay
	{
		public static event Action onOfferwallClosed;
		public static event Action<uint> onReward;

		public static void Init(string userId, string integrationCode, bool isTestMode)
		{
		}

		public static void OpenOfferwall()
		{
			if (onOfferwallClosed != null)
			{
				onOfferwallClosed();
			}
		}
	}
}
