// Stand-in for the Unity engine's SphereCollider: a sphere given by center and radius in local space.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		private float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius;
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}

		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!enabled) return false;
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = oc.sqrMagnitude - r * r;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float sq = Mathf.Sqrt(disc);
			float t = -b - sq;
			// If the ray starts inside the sphere, this reports a hit at the exit point; Unity's
			// raycasts do not detect a collider the ray starts inside.
			if (t < 0f) t = -b + sq;
			if (t < 0f || t > maxDistance) return false;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.distance = t;
			hitInfo.normal = (hitInfo.point - c).normalized;
			hitInfo.collider = this;
			return true;
		}
	}
}
