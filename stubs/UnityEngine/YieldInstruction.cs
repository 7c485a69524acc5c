// Stand-in for UnityEngine.YieldInstruction (the Unity engine is not rebuilt): base of the objects a
// coroutine yields to wait on.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
