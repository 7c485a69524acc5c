// Stand-in for UnityEngine.iPhoneGeneration (the Unity engine is not rebuilt): not an iOS device here.
namespace UnityEngine
{
	public enum iPhoneGeneration
	{
		Unknown = 0
	}
}
