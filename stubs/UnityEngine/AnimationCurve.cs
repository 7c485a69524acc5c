// Stand-in for the Unity engine's AnimationCurve: keys kept in time order; Evaluate computes the cubic
// Hermite curve between keys from their tangents, and wraps outside the keys by pre/postWrapMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's AnimationCurve, this stub has no AddKey, MoveKey, RemoveKey, length or
	/// indexer, so keys change only when the whole keys array is assigned, and that array is copied
	/// and sorted by time.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> _keys = new List<Keyframe>();

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set
			{
				_keys = value != null ? new List<Keyframe>(value) : new List<Keyframe>();
				SortKeys();
			}
		}

		private void SortKeys()
		{
			// Stable by time.
			List<Keyframe> sorted = new List<Keyframe>(_keys);
			int[] order = new int[sorted.Count];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			Array.Sort(order, (a, b) =>
			{
				int c = sorted[a].time.CompareTo(sorted[b].time);
				return c != 0 ? c : a.CompareTo(b);
			});
			_keys = new List<Keyframe>(sorted.Count);
			foreach (int i in order) _keys.Add(sorted[i]);
		}

		public float Evaluate(float time)
		{
			int n = _keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return _keys[0].value;
			float start = _keys[0].time;
			float end = _keys[n - 1].time;
			float span = end - start;
			if (time < start) time = Wrap(time, start, span, preWrapMode);
			else if (time > end) time = Wrap(time, start, span, postWrapMode);
			if (time <= start) return _keys[0].value;
			if (time >= end) return _keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= _keys[i + 1].time) i++;
			return Hermite(_keys[i], _keys[i + 1], time);
		}

		private static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return Mathf.Clamp(time, start, start + span);
			}
		}

		private static float Hermite(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		/// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}
}
