// Stand-in for the Unity engine's Collision: what OnCollisionEnter receives.
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider { get; set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}
}
