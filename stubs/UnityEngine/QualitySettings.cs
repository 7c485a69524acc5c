// Stand-in for the Unity engine's QualitySettings: the quality levels and the current one, kept.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int s_level = 3;

		public static string[] names { get; set; } = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static int GetQualityLevel()
		{
			return s_level;
		}

		/// <summary>Chooses a level by index, clamped to the known levels.</summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}
}
