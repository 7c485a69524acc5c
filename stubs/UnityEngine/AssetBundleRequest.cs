// Stand-in for UnityEngine.AssetBundleRequest (the Unity engine is not rebuilt): an asset loading from a
// bundle; done once asset is set.
namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		Object _asset;

		public Object asset
		{
			get { return _asset; }
		}
	}
}
