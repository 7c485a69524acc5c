// Stand-in for the Unity engine's AnimatorCullingMode.
namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}
}
