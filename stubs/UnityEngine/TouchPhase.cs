// Stand-in for UnityEngine.TouchPhase (the Unity engine is not rebuilt): the touch states the game names.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Ended = 3,
		Canceled = 4
	}
}
