using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path of points (world positions). GetPointOnCurve runs along the straight segments between
/// them by length: 0 is the first point and 1 the last.
/// </summary>
public class EWPath : MonoBehaviour
{
	public List<Vector3> _points = new List<Vector3>();

	/// <summary>
	/// t is clamped to 0..1. An empty path gives the object's own position.
	/// </summary>
	public virtual void GetPointOnCurve(out Vector3 point, float t)
	{
		int segment;
		float s;
		if (!FindSegment(t, out segment, out s))
		{
			point = _points.Count > 0 ? _points[0] : transform.position;
			return;
		}
		point = Vector3.Lerp(_points[segment], _points[segment + 1], s);
	}

	/// <summary>
	/// Finds the segment that holds t (by length) and the fraction s along it. False with fewer than
	/// two points.
	/// </summary>
	protected bool FindSegment(float t, out int segment, out float s)
	{
		segment = 0;
		s = 0;
		if (_points.Count < 2)
			return false;
		float total = 0;
		for (int i = 0; i + 1 < _points.Count; i++)
			total += Vector3.Distance(_points[i], _points[i + 1]);
		float dist = Mathf.Clamp01(t) * total;
		for (int i = 0; i + 1 < _points.Count; i++)
		{
			float len = Vector3.Distance(_points[i], _points[i + 1]);
			segment = i;
			if (dist <= len || i + 2 == _points.Count)
			{
				s = len > 0 ? Mathf.Clamp01(dist / len) : 1;
				return true;
			}
			dist -= len;
		}
		return true;
	}
}
