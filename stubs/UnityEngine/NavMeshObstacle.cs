// Stand-in for the Unity engine's NavMeshObstacle: keeps its shape and carving flag; blocks nothing.
namespace UnityEngine
{
	public class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
		public float height { get; set; } = 2f;
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}
}
