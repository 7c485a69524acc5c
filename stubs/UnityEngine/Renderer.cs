// Stand-in for the Unity engine's Renderer: keeps its materials and settings; nothing is drawn.
// Reading material(s) gives this renderer its own copies of the shared ones, as in Unity. isVisible
// tells whether an enabled camera that sees the renderer's layer has its bounds' center in view.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] _sharedMaterials = new Material[0];
		private bool[] _instanced = new bool[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set
			{
				if (_sharedMaterials.Length == 0) SetMaterials(new Material[] { value });
				else
				{
					_sharedMaterials[0] = value;
					_instanced[0] = false;
				}
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_sharedMaterials.Clone(); }
			set { SetMaterials(value); }
		}

		public Material material
		{
			get
			{
				if (_sharedMaterials.Length == 0) return null;
				Instance(0);
				return _sharedMaterials[0];
			}
			set { sharedMaterial = value; }
		}

		private void SetMaterials(Material[] value)
		{
			_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
			_instanced = new bool[_sharedMaterials.Length];
		}

		private void Instance(int i)
		{
			if (_instanced[i] || _sharedMaterials[i] == null) return;
			Material copy = new Material(_sharedMaterials[i]);
			copy.name = _sharedMaterials[i].name + " (Instance)";
			_sharedMaterials[i] = copy;
			_instanced[i] = true;
		}

		/// <summary>World-space box of what is drawn; a point at the transform for a plain renderer.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool isVisible
		{
			get
			{
				if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
				Vector3 center = bounds.center;
				foreach (Camera cam in Camera.allCameras)
				{
					if ((cam.cullingMask & (1 << gameObject.layer)) == 0) continue;
					Vector3 vp = cam.WorldToViewportPoint(center);
					if (vp.z >= cam.nearClipPlane && vp.z <= cam.farClipPlane && vp.x >= 0f && vp.x <= 1f && vp.y >= 0f && vp.y <= 1f)
						return true;
				}
				return false;
			}
		}

		/// <summary>Box of the local-space bounds under this renderer's transform.</summary>
		internal Bounds WorldBounds(Bounds local)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 c = m.MultiplyPoint3x4(local.center);
			Vector3 e = local.extents;
			Vector3 ext = new Vector3(
				Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
				Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
				Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
			return new Bounds(c, ext * 2f);
		}
	}
}
