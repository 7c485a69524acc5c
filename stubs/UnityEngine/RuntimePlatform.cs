// Stand-in for UnityEngine.RuntimePlatform (the Unity engine is not rebuilt): the platforms the game names.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11
	}
}
