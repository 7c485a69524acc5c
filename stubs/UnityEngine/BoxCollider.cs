// Stand-in for the Unity engine's BoxCollider: a box given by center and size in local space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>
		/// This box is computed even when the collider is disabled, whereas Unity gives an empty
		/// box for a disabled collider.
		/// </summary>
		public override Bounds bounds
		{
			get { return WorldBounds(center, size); }
		}

		/// <summary>Slab test in local space; the hit is reported in world space.</summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!enabled) return false;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 localOrigin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 localDir = toLocal.MultiplyVector(ray.direction);
			Bounds box = new Bounds(center, size);
			float localDist;
			if (!box.IntersectRay(new Ray(localOrigin, localDir), out localDist)) return false;
			Vector3 localPoint = localOrigin + localDir.normalized * localDist;
			Vector3 worldPoint = transform.localToWorldMatrix.MultiplyPoint3x4(localPoint);
			float distance = Vector3.Distance(ray.origin, worldPoint);
			if (distance > maxDistance) return false;
			Vector3 rel = localPoint - center;
			Vector3 half = size * 0.5f;
			Vector3 localNormal = Vector3.zero;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float d = Mathf.Abs(Mathf.Abs(rel[i]) - Mathf.Abs(half[i]));
				if (d < best)
				{
					best = d;
					localNormal = Vector3.zero;
					localNormal[i] = rel[i] >= 0f ? 1f : -1f;
				}
			}
			hitInfo.point = worldPoint;
			hitInfo.distance = distance;
			hitInfo.normal = transform.localToWorldMatrix.MultiplyVector(localNormal).normalized;
			hitInfo.collider = this;
			return true;
		}
	}
}
