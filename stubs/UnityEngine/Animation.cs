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

		public WrapMode wrapMode { get; set; } = WrapMode.Default;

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

		private AnimationState GetState(string name)
		{
			foreach (AnimationState s in _states)
			{
				if (s.name == name) return s;
			}
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState old = GetState(newName);
			if (old != null) _states.Remove(old);
			_states.Add(new AnimationState(this, clip, newName));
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

		/// <summary>Stops every state and rewinds it.</summary>
		public void Stop()
		{
			foreach (AnimationState s in _states)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _states.ToArray().GetEnumerator();
		}
	}
}
