// Stand-in for the Unity engine's RuntimeAnimatorController: the clips of a controller. Each clip is a
// state of the layer "Base", found by the hash of "Base.<clip name>" or of the clip name; the first clip
// is the default state.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		private AnimationClip[] _clips = new AnimationClip[0];

		internal const string LayerName = "Base";

		/// <summary>The controller's clips (set by whoever builds the controller, as its asset would hold them).</summary>
		public AnimationClip[] animationClips
		{
			get { return _clips; }
			set { _clips = value ?? new AnimationClip[0]; }
		}

		/// <summary>The clip of the state with that hash, or null.</summary>
		internal AnimationClip FindClip(int stateHash)
		{
			foreach (AnimationClip clip in _clips)
			{
				if (clip == null) continue;
				if (Animator.StringToHash(LayerName + "." + clip.name) == stateHash || Animator.StringToHash(clip.name) == stateHash)
					return clip;
			}
			return null;
		}

		internal AnimationClip DefaultClip
		{
			get { return _clips.Length > 0 ? _clips[0] : null; }
		}
	}
}
