using System;

namespace Zenmetor.VideoAds
{
	/// <summary>
	/// Rewarded videos from several networks: the first provider with a video ready shows it.
	/// </summary>
	public static class VideoAds
	{
		private static IProvider[] _providers = new IProvider[0];

		public static event Action onStarted;
		public static event Action onFinished;
		public static event Action<uint> onReward;

		public static void Init(IProvider[] providers)
		{
			_providers = providers ?? new IProvider[0];
		}

		public static bool isAvailable
		{
			get { return GetAvailableProvider() != null; }
		}

		/// <summary>
		/// Does nothing while no video is ready.
		/// </summary>
		public static void Show()
		{
			IProvider provider = GetAvailableProvider();
			if (provider != null)
			{
				provider.Show();
			}
		}

		private static IProvider GetAvailableProvider()
		{
			foreach (IProvider provider in _providers)
			{
				if (provider != null && provider.isAvailable)
				{
					return provider;
				}
			}
			return null;
		}
	}
}
