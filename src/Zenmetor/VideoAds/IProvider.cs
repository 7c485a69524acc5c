namespace Zenmetor.VideoAds
{
	/// <summary>
	/// One network of rewarded videos.
	/// </summary>
	public interface IProvider
	{
		bool isAvailable { get; }
		void Show();
	}
}
