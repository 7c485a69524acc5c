// Stand-in for the Unity engine's AnimationInfo (Unity 4): a clip playing in an Animator state, and its weight.
namespace UnityEngine
{
	public struct AnimationInfo
	{
		internal AnimationClip _clip;
		internal float _weight;

		public AnimationClip clip { get { return _clip; } }
	}
}
