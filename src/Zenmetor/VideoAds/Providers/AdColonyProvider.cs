namespace Zenmetor.VideoAds.Providers
{
	/// <summary>
	/// Stand-in for the AdColony video network (not rebuilt): no video is ever ready.
	/// </summary>
	public class AdColonyProvider : IProvider
	{
		public AdColonyProvider(string appVersion, string appId, string rewardZoneId, string customId, string[] otherZoneIds)
		{
		}

		public bool isAvailable
		{
			get { return false; }
		}

		public void Show()
		{
		}
	}
}
