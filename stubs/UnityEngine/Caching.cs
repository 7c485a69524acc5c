// Stand-in for UnityEngine.Caching (the Unity engine is not rebuilt): the asset bundle download cache.
// Nothing is cached by this stand-in, so cleaning always succeeds.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}
}
