// Stand-in for the Unity engine's ParticleSystem: keeps its settings and its play state (playing, paused,
// stopped); its time runs on with the game's time while it plays, so a system that does not loop stops
// by itself after its delay, duration and the particles' lifetime. No particle is simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private enum State
		{
			Stopped,
			Playing,
			Paused
		}

		private State _state = State.Stopped;
		private float _time;
		private float _syncedAt;
		private float _stoppedAt = float.NegativeInfinity;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public bool enableEmission { get; set; } = true;

		private void Sync()
		{
			float now = Time.time;
			if (_state == State.Playing)
			{
				_time += (now - _syncedAt) * playbackSpeed;
				if (!loop && _time >= startDelay + duration + startLifetime)
				{
					_state = State.Stopped;
					_stoppedAt = now;
					_time = 0f;
				}
			}
			_syncedAt = now;
		}

		/// <summary>Seconds since play, counting the start delay.</summary>
		public float time
		{
			get
			{
				Sync();
				return loop ? Mathf.Repeat(Mathf.Max(0f, _time - startDelay), duration) : Mathf.Clamp(_time - startDelay, 0f, duration);
			}
			set
			{
				Sync();
				_time = startDelay + value;
			}
		}

		public bool isPlaying
		{
			get
			{
				Sync();
				return _state == State.Playing;
			}
		}

		public bool isStopped
		{
			get
			{
				Sync();
				return _state == State.Stopped;
			}
		}

		private ParticleSystem[] Targets(bool withChildren)
		{
			if (!withChildren || gameObject == null) return new[] { this };
			return gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				if (ps._state == State.Stopped) ps._time = 0f;
				ps._state = State.Playing;
			}
		}

		public void Play()
		{
			Play(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				if (ps._state != State.Stopped) ps._stoppedAt = Time.time;
				ps._state = State.Stopped;
				ps._time = 0f;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				if (ps._state == State.Playing) ps._state = State.Paused;
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		/// <summary>Removes all particles: nothing stays alive after a stop.</summary>
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps._stoppedAt = float.NegativeInfinity;
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		/// <summary>Moves time on by t (from 0 when restart) and leaves the system paused, as Unity does.</summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				if (restart) ps._time = 0f;
				ps._time += t;
				ps._state = State.Paused;
				if (!ps.loop && ps._time >= ps.startDelay + ps.duration + ps.startLifetime)
				{
					ps._state = State.Stopped;
					ps._stoppedAt = Time.time;
					ps._time = 0f;
				}
			}
		}

		/// <summary>True while playing or paused, or while particles emitted before a stop still live.</summary>
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				if (ps._state != State.Stopped) return true;
				if (Time.time - ps._stoppedAt < ps.startLifetime) return true;
			}
			return false;
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}
	}
}
