// Stand-in for the Unity engine's ContactPoint: one point of a collision.
namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 normal { get; set; }
	}
}
