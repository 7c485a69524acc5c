// Stand-in for the Unity engine's Avatar: the skeleton description an Animator uses; kept only.
namespace UnityEngine
{
	public class Avatar : Object
	{
	}
}
