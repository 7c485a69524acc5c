// Stand-in for UnityEngine.LocalNotification (the Unity engine is not rebuilt): only the name that
// asks a scheduled notification for the device's default sound.
namespace UnityEngine
{
	public sealed class LocalNotification
	{
		public static string defaultSoundName
		{
			get { return "default"; }
		}
	}
}
