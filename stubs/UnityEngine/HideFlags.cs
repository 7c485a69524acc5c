// Stand-in for UnityEngine.HideFlags (the Unity engine is not rebuilt): kept on the object, has no effect.
namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 61
	}
}
