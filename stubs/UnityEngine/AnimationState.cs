// Stand-in for the Unity engine's AnimationState: one clip's play state on a legacy Animation. Its time
// runs on from Time.time while it is enabled, so it needs no stepping.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		private float _time;
		private float _speed = 1f;
		private float _syncedAt;
		private bool _enabled;
		private WrapMode _wrapMode;

		internal Animation _owner;

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			_owner = owner;
			this.clip = clip;
			this.name = name;
			_wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		/// <summary>Brings the time up to now; fires clip events passed on the way.</summary>
		internal void Sync()
		{
			float now = Time.time;
			if (_enabled && _owner != null && _owner.isActiveAndEnabled)
			{
				float from = _time;
				_time += (now - _syncedAt) * _speed;
				if (clip != null && _time > from) clip.FireEvents(_owner.gameObject, from, _time, this);
				if (EffectiveWrap == WrapMode.Once && _time >= length && _speed > 0f)
				{
					_enabled = false;
					_time = 0f;
				}
			}
			_syncedAt = now;
		}

		private WrapMode EffectiveWrap
		{
			get
			{
				WrapMode mode = _wrapMode != WrapMode.Default ? _wrapMode : (_owner != null ? _owner.wrapMode : WrapMode.Default);
				return mode == WrapMode.Default ? WrapMode.Once : mode;
			}
		}

		public bool enabled
		{
			get
			{
				Sync();
				return _enabled;
			}
			set
			{
				Sync();
				_enabled = value;
			}
		}

		public float time
		{
			get
			{
				Sync();
				return _time;
			}
			set
			{
				Sync();
				_time = value;
			}
		}

		public WrapMode wrapMode
		{
			get { return _wrapMode; }
			set
			{
				Sync();
				_wrapMode = value;
			}
		}

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		internal bool playing
		{
			get { return enabled; }
		}
	}
}
