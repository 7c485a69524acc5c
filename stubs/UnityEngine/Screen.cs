// Stand-in for UnityEngine.Screen (the Unity engine is not rebuilt): there is no display; the size is
// that of a phone held sideways (1280x720) unless the host sets it.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
