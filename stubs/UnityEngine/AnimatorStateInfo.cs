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
		internal bool _loop;

		/// <summary>Hash of the full name ("Base.state").</summary>
		public int nameHash { get { return _nameHash; } }

		/// <summary>Time in the state in clip lengths: its whole part counts the loops done.</summary>
		public float normalizedTime { get { return _normalizedTime; } }
		public float length { get { return _length; } }
		public bool loop { get { return _loop; } }
	}
}
