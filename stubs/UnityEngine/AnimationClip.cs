// Stand-in for the Unity engine's AnimationClip: a named clip with a length, wrap mode and events; it
// holds no curves.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; } = WrapMode.Default;

		public AnimationClip()
		{
			name = string.Empty;
		}

		/// <summary>Adds an event (a call by name at its time of the clip).</summary>
		public void AddEvent(AnimationEvent evt)
		{
			_events.Add(evt);
		}

		public AnimationEvent[] events
		{
			get { return _events.ToArray(); }
		}

		public bool isLooping
		{
			get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; }
		}

		/// <summary>Sends the events whose time lies in (fromTime, toTime] of an unwrapped play time to the object.</summary>
		internal void FireEvents(GameObject target, float fromTime, float toTime, AnimationState state)
		{
			if (_events.Count == 0 || target == null || toTime <= fromTime || length <= 0f) return;
			int fromCycle = Mathf.FloorToInt(fromTime / length);
			int toCycle = Mathf.FloorToInt(toTime / length);
			bool loops = isLooping || (state != null && (state.wrapMode == WrapMode.Loop || state.wrapMode == WrapMode.PingPong));
			if (!loops)
			{
				fromCycle = 0;
				toCycle = 0;
				fromTime = Mathf.Min(fromTime, length);
				toTime = Mathf.Min(toTime, length);
				if (toTime <= fromTime) return;
			}
			for (int cycle = fromCycle; cycle <= toCycle && cycle - fromCycle < 100; cycle++)
			{
				foreach (AnimationEvent evt in _events.ToArray())
				{
					float at = cycle * length + evt.time;
					if (at > fromTime && at <= toTime)
					{
						evt.animationState = state;
						target.SendMessage(evt.functionName, evt, evt.messageOptions);
					}
				}
			}
		}
	}
}
