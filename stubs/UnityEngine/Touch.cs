// Stand-in for UnityEngine.Touch (the Unity engine is not rebuilt): one finger on the screen, as the host reports it.
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
}
