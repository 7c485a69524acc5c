// Stand-in for UnityEngine.Coroutine (the Unity engine is not rebuilt): a running coroutine; yielding it
// from another coroutine waits until it has finished.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind
		{
			Ready,
			NextFrame,
			Seconds,
			EndOfFrame,
			Routine,
			Operation,
			Download
		}

		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal readonly string _methodName;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal readonly List<Coroutine> _waiters = new List<Coroutine>();
		internal bool _done;
		internal WaitKind _wait;
		internal int _frame;
		internal float _until;
		internal Coroutine _waitFor;
		internal AsyncOperation _operation;
		internal WWW _download;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_routine = routine;
			_methodName = methodName;
			_stack.Push(routine);
		}
	}
}
