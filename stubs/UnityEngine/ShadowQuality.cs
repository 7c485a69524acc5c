// Stand-in for the Unity engine's ShadowQuality.
namespace UnityEngine
{
	public enum ShadowQuality
	{
		Disable = 0,
		HardOnly = 1,
		All = 2
	}
}
