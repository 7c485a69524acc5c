// Stand-in for the Unity engine's MeshRenderer: draws (nothing of) the MeshFilter's mesh beside it.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
				if (filter == null || filter.sharedMesh == null) return base.bounds;
				return WorldBounds(filter.sharedMesh.bounds);
			}
		}
	}
}
