// Stand-in for the Unity engine's Animator: keeps the parameters and the state of each layer (current
// state, the one a CrossFade moves to, time in the state). Time runs on with the game's time while the
// Animator is active and enabled (and by Update), so it needs no stepping; states switch when a
// transition's time is over. Clip events are sent to the object as they are passed. Nothing moves:
// root motion is zero.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private sealed class LayerState
		{
			public int hash;
			public AnimationClip clip;
			public float time;

			public float length
			{
				get { return clip != null ? clip.length : 1f; }
			}
		}

		private sealed class Layer
		{
			public LayerState current = new LayerState();
			public LayerState next;
			public float transitionDuration;
			public float transitionElapsed;
		}

		private static readonly uint[] s_crcTable = MakeCrcTable();

		private readonly Dictionary<int, Layer> _layers = new Dictionary<int, Layer>();
		private RuntimeAnimatorController _controller;
		private float _speed = 1f;
		private bool _playback;
		private bool _synced;
		private float _syncedAt;

		public Avatar avatar { get; set; }

		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }

		/// <summary>Hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
				crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		private static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[i] = c;
			}
			return table;
		}

		/// <summary>Setting a controller starts its default state.</summary>
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set
			{
				Sync();
				_controller = value;
				Rebind();
			}
		}

		public new bool enabled
		{
			get { return base.enabled; }
			set
			{
				Sync();
				base.enabled = value;
			}
		}

		public float speed
		{
			get { return _speed; }
			set
			{
				Sync();
				_speed = value;
			}
		}

		/// <summary>Back to the default state, time 0.</summary>
		public void Rebind()
		{
			_layers.Clear();
			AnimationClip clip = _controller != null ? _controller.DefaultClip : null;
			Layer layer = GetLayer(0);
			if (clip != null)
			{
				layer.current.hash = StringToHash(RuntimeAnimatorController.LayerName + "." + clip.name);
				layer.current.clip = clip;
			}
		}

		private Layer GetLayer(int index)
		{
			if (index < 0) index = 0;
			Layer layer;
			if (!_layers.TryGetValue(index, out layer))
			{
				layer = new Layer();
				_layers[index] = layer;
			}
			return layer;
		}

		/// <summary>Runs time on from the last look to now.</summary>
		private void Sync()
		{
			float now = Time.time;
			if (!_synced)
			{
				_synced = true;
				_syncedAt = now;
				return;
			}
			float dt = now - _syncedAt;
			_syncedAt = now;
			if (dt > 0f && !_playback && !_destroyed && gameObject != null && isActiveAndEnabled) Advance(dt * _speed);
		}

		private void Advance(float dt)
		{
			if (dt <= 0f) return;
			foreach (Layer layer in new List<Layer>(_layers.Values))
			{
				LayerState cur = layer.current;
				float from = cur.time;
				cur.time += dt;
				if (cur.clip != null) cur.clip.FireEvents(gameObject, from, cur.time, null);
				if (layer.next != null)
				{
					LayerState next = layer.next;
					float nextFrom = next.time;
					next.time += dt;
					if (next.clip != null) next.clip.FireEvents(gameObject, nextFrom, next.time, null);
					layer.transitionElapsed += dt;
					if (layer.transitionElapsed >= layer.transitionDuration && layer.next == next)
					{
						layer.current = next;
						layer.next = null;
					}
				}
			}
		}

		/// <summary>Steps the Animator by deltaTime (times speed) now.</summary>
		public void Update(float deltaTime)
		{
			Sync();
			Advance(deltaTime * _speed);
		}

		private LayerState MakeState(int stateNameHash)
		{
			LayerState state = new LayerState();
			state.hash = stateNameHash;
			state.clip = _controller != null ? _controller.FindClip(stateNameHash) : null;
			return state;
		}

		/// <summary>Goes to the state at once; without a time, a state already playing goes on.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			Sync();
			Layer l = GetLayer(layer);
			bool timeGiven = !float.IsNegativeInfinity(normalizedTime);
			if (!timeGiven && l.next == null && l.current.hash == stateNameHash) return;
			LayerState state = MakeState(stateNameHash);
			state.time = timeGiven ? normalizedTime * state.length : 0f;
			l.current = state;
			l.next = null;
		}

		public void Play(int stateNameHash, int layer)
		{
			Play(stateNameHash, layer, float.NegativeInfinity);
		}

		public void Play(int stateNameHash)
		{
			Play(stateNameHash, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(string stateName, int layer)
		{
			Play(StringToHash(stateName), layer, float.NegativeInfinity);
		}

		public void Play(string stateName)
		{
			Play(StringToHash(stateName), -1, float.NegativeInfinity);
		}

		/// <summary>Moves to the state over transitionDuration (in lengths of the current state).</summary>
		public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime)
		{
			Sync();
			Layer l = GetLayer(layer);
			LayerState state = MakeState(stateNameHash);
			state.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * state.length;
			float seconds = transitionDuration * l.current.length;
			if (seconds <= 0f)
			{
				l.current = state;
				l.next = null;
				return;
			}
			l.next = state;
			l.transitionDuration = seconds;
			l.transitionElapsed = 0f;
		}

		public void CrossFade(int stateNameHash, float transitionDuration, int layer)
		{
			CrossFade(stateNameHash, transitionDuration, layer, float.NegativeInfinity);
		}

		private AnimatorStateInfo Info(LayerState state)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			if (state == null) return info;
			float len = state.length;
			info._nameHash = state.hash;
			info._shortNameHash = state.clip != null ? StringToHash(state.clip.name) : state.hash;
			info._length = len;
			info._normalizedTime = len > 0f ? state.time / len : 0f;
			info._speed = _speed;
			info._loop = state.clip != null && state.clip.isLooping;
			return info;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			return Info(GetLayer(layerIndex).current);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			Sync();
			return Info(GetLayer(layerIndex).next);
		}

		public bool IsInTransition(int layerIndex)
		{
			Sync();
			return GetLayer(layerIndex).next != null;
		}

		public AnimationInfo[] GetNextAnimationClipState(int layerIndex)
		{
			Sync();
			Layer l = GetLayer(layerIndex);
			if (l.next == null || l.next.clip == null) return new AnimationInfo[0];
			float w = l.transitionDuration > 0f ? Mathf.Clamp01(l.transitionElapsed / l.transitionDuration) : 1f;
			return new AnimationInfo[] { new AnimationInfo { _clip = l.next.clip, _weight = w } };
		}

		/// <summary>Freezes the state where it is (there is no recording to play back).</summary>
		public void StartPlayback()
		{
			Sync();
			_playback = true;
		}
	}
}
