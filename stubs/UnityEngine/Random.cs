// Stand-in for the Unity engine's Random: a seeded generator; int Range excludes max, float Range includes it.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _rng = new System.Random();
		private static int _seed;

		/// <summary>Setting the seed restarts the sequence.</summary>
		public static int seed
		{
			get { return _seed; }
			set
			{
				_seed = value;
				_rng = new System.Random(value);
			}
		}

		public static void InitState(int seed)
		{
			Random.seed = seed;
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return _rng.Next(0, 16777217) / 16777216f; }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int in [min, max); min when they are equal; in (max, min] when max is less.</summary>
		public static int Range(int min, int max)
		{
			if (max > min) return min + _rng.Next(max - min);
			if (max < min) return min - _rng.Next(min - max);
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * Mathf.PI);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}

		public static Quaternion rotation
		{
			get
			{
				Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				return Quaternion.Normalize(q);
			}
		}
	}
}
