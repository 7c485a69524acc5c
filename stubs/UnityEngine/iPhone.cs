// Stand-in for UnityEngine.iPhone (the Unity engine is not rebuilt): iOS-only calls; this is not an iOS
// device, so the generation is Unknown and the backup flags (iCloud) do nothing.
namespace UnityEngine
{
	public static class iPhone
	{
		public static iPhoneGeneration generation
		{
			get { return iPhoneGeneration.Unknown; }
		}

		public static void SetNoBackupFlag(string path)
		{
		}

		public static void ResetNoBackupFlag(string path)
		{
		}
	}
}
