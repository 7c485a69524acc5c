// Stand-in for the Unity engine's AnimationEvent: a call by name at a time of a clip, with its parameters.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = string.Empty;
		public string stringParameter { get; set; } = string.Empty;
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public float time { get; set; }
		public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.DontRequireReceiver;

		/// <summary>The legacy Animation state that fired it, if any.</summary>
		public AnimationState animationState { get; internal set; }
	}
}
