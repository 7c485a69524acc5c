// Stand-in for the Unity engine's AnimatorStateInfo: a snapshot of an Animator layer's state.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int _nameHash;
		internal int _shortNameHash;
		internal float _normalizedTime;
		internal float _length;
		internal float _speed;
		internal int _tagHash;
		internal bool _loop;

		/// <summary>Hash of the full name ("Base.state").</summary>
		public int nameHash { get { return _nameHash; } }
		public int fullPathHash { get { return _nameHash; } }
		public int shortNameHash { get { return _shortNameHash; } }

		/// <summary>Time in the state in clip lengths: its whole part counts the loops done.</summary>
		public float normalizedTime { get { return _normalizedTime; } }
		public float length { get { return _length; } }
		public float speed { get { return _speed; } }
		public int tagHash { get { return _tagHash; } }
		public bool loop { get { return _loop; } }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == _nameHash || hash == _shortNameHash;
		}

		public bool IsTag(string tag)
		{
			return Animator.StringToHash(tag) == _tagHash;
		}
	}
}
