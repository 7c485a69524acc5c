// Stand-in for UnityEngine.Space (the Unity engine is not rebuilt): the frame Transform.Translate/Rotate work in.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
