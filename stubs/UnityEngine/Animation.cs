// Stand-in for the Unity engine's legacy Animation: keeps clips by name, each with an AnimationState;
// Play/CrossFade/Stop switch states and their time runs on with the game's time. Nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		private readonly List<AnimationState> _states = new List<AnimationState>();
		private AnimationClip _clip;

		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; } = WrapMode.Default;
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }

		/// <summary>The default clip; setting it also adds it under its name.</summary>
		public AnimationClip clip
		{
			get { return _clip; }
			set
			{
				_clip = value;
				if (value != null && GetState(value.name) == null) AddClip(value, value.name);
			}
		}

		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		private AnimationState GetState(string name)
		{
			foreach (AnimationState s in _states)
			{
				if (s.name == name) return s;
			}
			return null;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in _states)
				{
					if (s.enabled) return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = GetState(name);
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState old = GetState(newName);
			if (old != null) _states.Remove(old);
			_states.Add(new AnimationState(this, clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			AnimationState s = GetState(clipName);
			if (s != null) _states.Remove(s);
		}

		public void RemoveClip(AnimationClip clip)
		{
			_states.RemoveAll(s => s.clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = GetState(name);
			return s != null ? s.clip : null;
		}

		public int GetClipCount()
		{
			return _states.Count;
		}

		/// <summary>Plays the default clip from its start.</summary>
		public bool Play()
		{
			return _clip != null && Play(_clip.name, PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			return _clip != null && Play(_clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>Stops the others (of the same layer, or all) and plays the named state from its start.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState target = GetState(animation);
			if (target == null) return false;
			foreach (AnimationState s in _states)
			{
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer))
				{
					s.enabled = false;
					s.weight = 0f;
				}
			}
			target.enabled = true;
			target.time = 0f;
			target.weight = 1f;
			return true;
		}

		/// <summary>Switches to the named state (no blending happens here).</summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState target = GetState(animation);
			if (target == null) return;
			bool wasPlaying = target.enabled;
			foreach (AnimationState s in _states)
			{
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer))
				{
					s.enabled = false;
					s.weight = 0f;
				}
			}
			if (!wasPlaying) target.time = 0f;
			target.enabled = true;
			target.weight = 1f;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = GetState(animation);
			if (s == null) return;
			s.enabled = true;
			s.weight = targetWeight;
		}

		public void Blend(string animation)
		{
			Blend(animation, 1f, 0.3f);
		}

		/// <summary>Stops every state and rewinds it.</summary>
		public void Stop()
		{
			foreach (AnimationState s in _states)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = GetState(name);
			if (s == null) return;
			s.enabled = false;
			s.time = 0f;
		}

		public void Rewind()
		{
			foreach (AnimationState s in _states) s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = GetState(name);
			if (s != null) s.time = 0f;
		}

		/// <summary>Applies the current pose: nothing to move here.</summary>
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return _states.ToArray().GetEnumerator();
		}
	}
}
