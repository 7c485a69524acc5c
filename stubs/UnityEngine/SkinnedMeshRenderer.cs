// Stand-in for the Unity engine's SkinnedMeshRenderer: keeps its mesh, bones and local bounds
// (from the mesh until set).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		private Mesh _sharedMesh;
		private Bounds? _localBounds;

		public Transform[] bones { get; set; } = new Transform[0];

		public Mesh sharedMesh
		{
			get { return _sharedMesh; }
			set { _sharedMesh = value; }
		}

		public Bounds localBounds
		{
			get
			{
				if (_localBounds.HasValue) return _localBounds.Value;
				return _sharedMesh != null ? _sharedMesh.bounds : new Bounds();
			}
			set { _localBounds = value; }
		}

		public override Bounds bounds
		{
			get { return WorldBounds(localBounds); }
		}
	}
}
