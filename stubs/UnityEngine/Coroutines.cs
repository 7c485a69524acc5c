// Part of the stand-in for the Unity engine: runs the coroutines of all MonoBehaviours. A coroutine runs
// at once up to its first yield, then resumes from the frame loop when what it waits on is ready.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps one shared list of running coroutines. Start runs a routine at once to its first
	/// yield, where Advance records what it waits on, and the frame loop's Run later resumes each
	/// coroutine that IsReady reports ready for the given phase. Run kills any coroutine whose
	/// owner is destroyed or no longer live. A yielded IEnumerator is pushed on the coroutine's own
	/// stack and stepped inline rather than started as a separate coroutine. Finishing a coroutine
	/// resumes its waiters at once, in the same call, rather than from a later Run.
	/// </summary>
	internal static class Coroutines
	{
		internal enum Phase
		{
			Update,
			EndOfFrame
		}

		static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner == null || owner._gameObject == null || !owner._gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (ReferenceEquals(owner, null) ? "null" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			s_running.Add(co);
			Advance(co);
			return co;
		}

		/// <summary>Runs the coroutine up to its next yield and records what it waits on.</summary>
		static void Advance(Coroutine co)
		{
			while (!co._done)
			{
				IEnumerator top = co._stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co._done)
					return;
				if (!moved)
				{
					co._stack.Pop();
					if (co._stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}
				object y = top.Current;
				co._frame = Time.frameCount;
				co._waitFor = null;
				co._operation = null;
				co._download = null;
				if (y == null)
					co._wait = Coroutine.WaitKind.NextFrame;
				else if (y is WaitForSeconds)
				{
					co._wait = Coroutine.WaitKind.Seconds;
					co._until = Time.time + ((WaitForSeconds)y)._seconds;
				}
				else if (y is WaitForEndOfFrame)
					co._wait = Coroutine.WaitKind.EndOfFrame;
				else if (y is Coroutine)
				{
					Coroutine child = (Coroutine)y;
					if (child._done)
						continue;
					co._wait = Coroutine.WaitKind.Routine;
					co._waitFor = child;
					child._waiters.Add(co);
				}
				else if (y is AsyncOperation)
				{
					co._wait = Coroutine.WaitKind.Operation;
					co._operation = (AsyncOperation)y;
				}
				else if (y is WWW)
				{
					co._wait = Coroutine.WaitKind.Download;
					co._download = (WWW)y;
				}
				else if (y is IEnumerator)
				{
					co._stack.Push((IEnumerator)y);
					continue;
				}
				else
					co._wait = Coroutine.WaitKind.NextFrame;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co._done = true;
			s_running.Remove(co);
			Coroutine[] waiters = co._waiters.ToArray();
			co._waiters.Clear();
			foreach (Coroutine w in waiters)
				if (!w._done && w._waitFor == co)
					Advance(w);
		}

		static bool IsReady(Coroutine co, Phase phase)
		{
			switch (co._wait)
			{
				case Coroutine.WaitKind.NextFrame:
					return phase == Phase.Update && Time.frameCount > co._frame;
				case Coroutine.WaitKind.Seconds:
					return phase == Phase.Update && Time.frameCount > co._frame && Time.time >= co._until;
				case Coroutine.WaitKind.EndOfFrame:
					return phase == Phase.EndOfFrame;
				case Coroutine.WaitKind.Routine:
					return co._waitFor == null || co._waitFor._done;
				case Coroutine.WaitKind.Operation:
					return co._operation.isDone;
				case Coroutine.WaitKind.Download:
					return co._download.isDone;
				default:
					return true;
			}
		}

		/// <summary>Resumes every coroutine whose wait is over (called by the frame loop).</summary>
		internal static void Run(Phase phase)
		{
			foreach (Coroutine co in s_running.ToArray())
			{
				if (co._done)
					continue;
				if (co._owner._destroyed || co._owner._gameObject == null || !co._owner._gameObject.IsLive)
				{
					Kill(co);
					continue;
				}
				if (IsReady(co, phase))
					Advance(co);
			}
		}

		static void Kill(Coroutine co)
		{
			co._done = true;
			s_running.Remove(co);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (ReferenceEquals(co._owner, owner) && co._routine == routine)
					Kill(co);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (ReferenceEquals(co._owner, owner) && co._methodName == methodName)
					Kill(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (ReferenceEquals(co._owner, owner))
					Kill(co);
		}

		internal static int Count
		{
			get { return s_running.Count; }
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_running)
				co._done = true;
			s_running.Clear();
		}
	}
}
