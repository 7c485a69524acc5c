// Stand-in for UnityEngine.WaitForSeconds (the Unity engine is not rebuilt): a coroutine that yields it
// resumes once that much game time (Time.time) has passed.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}
}
