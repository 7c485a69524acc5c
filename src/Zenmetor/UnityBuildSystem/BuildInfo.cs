namespace Zenmetor.UnityBuildSystem
{
	/// <summary>
	/// Version marks of this build: the bundle version shown to players and the build tag that
	/// names the folder of this build's asset bundles on the bundle host.
	/// </summary>
	public static class BuildInfo
	{
		public const string bundleShortVersionString = "1.0";
		public const string bundleVersion = "1.0.0";
		public const string buildTag = "1.0.0";
	}
}
