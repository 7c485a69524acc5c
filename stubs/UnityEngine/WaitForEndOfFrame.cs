// Stand-in for UnityEngine.WaitForEndOfFrame (the Unity engine is not rebuilt): a coroutine that yields it
// resumes at the end of the current frame, after LateUpdate.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
