// Stand-in for the Unity engine's MeshFilter: holds the mesh a MeshRenderer draws. Reading mesh makes
// this filter its own copy of the shared mesh, as in Unity.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		private Mesh _mesh;
		private bool _ownsMesh;

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set
			{
				_mesh = value;
				_ownsMesh = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (!_ownsMesh && _mesh != null)
				{
					Mesh copy = _mesh.Copy();
					copy.name = _mesh.name + " Instance";
					_mesh = copy;
					_ownsMesh = true;
				}
				return _mesh;
			}
			set
			{
				_mesh = value;
				_ownsMesh = true;
			}
		}
	}
}
