// Stand-in for the Unity engine's MeshCollider: keeps its mesh.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null) return base.bounds;
				Bounds b = sharedMesh.bounds;
				return WorldBounds(b.center, b.size);
			}
		}
	}
}
