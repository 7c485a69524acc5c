// Stand-in for the Unity engine's Plane: a normal and a distance from the origin, computed for real.
namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 _normal;
		private float _distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			_normal = inNormal.normalized;
			_distance = -Vector3.Dot(_normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			_normal = inNormal.normalized;
			_distance = d;
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			_normal = Vector3.Cross(b - a, c - a).normalized;
			_distance = -Vector3.Dot(_normal, a);
		}

		public Vector3 normal
		{
			get { return _normal; }
			set { _normal = value; }
		}

		public float distance
		{
			get { return _distance; }
			set { _distance = value; }
		}

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			_normal = inNormal.normalized;
			_distance = -Vector3.Dot(_normal, inPoint);
		}

		public float GetDistanceToPoint(Vector3 inPt)
		{
			return Vector3.Dot(_normal, inPt) + _distance;
		}

		public bool GetSide(Vector3 inPt)
		{
			return GetDistanceToPoint(inPt) > 0f;
		}

		public bool SameSide(Vector3 inPt0, Vector3 inPt1)
		{
			return GetSide(inPt0) == GetSide(inPt1);
		}

		/// <summary>Distance along the ray to the plane; false when parallel or behind (enter is then negative or 0).</summary>
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, _normal);
			float ndot = -Vector3.Dot(ray.origin, _normal) - _distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
