// Stand-in for the Unity engine's Random: a seeded generator; int Range excludes max, float Range includes it.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _rng = new System.Random();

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
	}
}
