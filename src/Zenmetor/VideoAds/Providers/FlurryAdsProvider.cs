namespace Zenmetor.VideoAds.Providers
{
	/// <summary>
	/// Stand-in for the Flurry video network (not rebuilt; the native FlurryAds binding is not
	/// called): no video is ever ready.
	/// </summary>
	public class FlurryAdsProvider : IProvider
	{
		public FlurryAdsProvider(string apiKey, string adSpaceName, uint rewardAmount, string userId)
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
