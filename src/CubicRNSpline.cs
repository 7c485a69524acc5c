using UnityEngine;

/// <summary>
/// Rounded non-uniform cubic spline through the path's points. Each segment is a Hermite curve
/// whose share of the path is its chord length. At an inner point the curve runs along the middle
/// of the directions to its neighbours; the two ends are left free (no bend at the end points).
/// </summary>
public class CubicRNSpline : EWPath
{
	public override void GetPointOnCurve(out Vector3 point, float t)
	{
		int i;
		float s;
		if (!FindSegment(t, out i, out s))
		{
			point = _points.Count > 0 ? _points[0] : transform.position;
			return;
		}
		Vector3 p0 = _points[i];
		Vector3 p1 = _points[i + 1];
		float len = Vector3.Distance(p0, p1);
		Vector3 v0 = Tangent(i, len);
		Vector3 v1 = Tangent(i + 1, len);

		float s2 = s * s;
		float s3 = s2 * s;
		point = p0 * (2 * s3 - 3 * s2 + 1) + v0 * (s3 - 2 * s2 + s) + p1 * (-2 * s3 + 3 * s2) + v1 * (s3 - s2);
	}

	/// <summary>
	/// Unit direction of the curve at an inner point, or zero if it can't be had.
	/// </summary>
	Vector3 InnerDirection(int n)
	{
		Vector3 dir = (_points[n + 1] - _points[n]).normalized - (_points[n - 1] - _points[n]).normalized;
		return dir.normalized;
	}

	/// <summary>
	/// Velocity at point n for a segment of length len.
	/// </summary>
	Vector3 Tangent(int n, float len)
	{
		int last = _points.Count - 1;
		if (n > 0 && n < last)
			return InnerDirection(n) * len;
		if (last == 1)
			return _points[1] - _points[0];
		// A free end: the velocity that gives the segment no bend at that end.
		if (n == 0)
			return ((_points[1] - _points[0]) * 3 - InnerDirection(1) * len) * 0.5f;
		return ((_points[last] - _points[last - 1]) * 3 - InnerDirection(last - 1) * len) * 0.5f;
	}
}
