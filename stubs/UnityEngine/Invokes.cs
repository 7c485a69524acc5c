// Part of the stand-in for the Unity engine: the timed calls of MonoBehaviour.Invoke / InvokeRepeating,
// made by method name from the frame loop.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Invokes
	{
		sealed class Entry
		{
			internal MonoBehaviour Owner;
			internal string Method;
			internal float Due;
			internal float Repeat;
			internal int Frame;
			internal bool Cancelled;
		}

		static readonly List<Entry> s_entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			s_entries.Add(new Entry { Owner = owner, Method = methodName, Due = Time.time + time, Repeat = repeatRate, Frame = Time.frameCount });
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			foreach (Entry e in s_entries.ToArray())
			{
				if (ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName))
				{
					e.Cancelled = true;
					s_entries.Remove(e);
				}
			}
		}

		/// <summary>Makes the calls that are due (called by the frame loop).</summary>
		internal static void Run()
		{
			foreach (Entry e in s_entries.ToArray())
			{
				if (e.Cancelled)
					continue;
				if (e.Owner._destroyed)
				{
					s_entries.Remove(e);
					continue;
				}
				if (Time.frameCount <= e.Frame || Time.time < e.Due)
					continue;
				if (e.Repeat > 0f)
				{
					e.Due += e.Repeat;
					if (e.Due < Time.time)
						e.Due = Time.time;
				}
				else
					s_entries.Remove(e);
				if (!Messages.Call(e.Owner, e.Method, false))
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
			}
		}

		internal static void Clear()
		{
			s_entries.Clear();
		}
	}
}
