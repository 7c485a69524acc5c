// Stand-in for UnityEngine.TouchPhase (the Unity engine is not rebuilt): the touch states the game and the host's typed touches name.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}
}
