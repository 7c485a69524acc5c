// Part of the stand-in for the Unity engine: finds and calls script methods by name (Unity's messages:
// Awake, Start, Update, SendMessage targets ...), whatever their access. A message that returns
// IEnumerator is started as a coroutine, as Unity does for Start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>The methods of that name taking no argument or one, most derived first.</summary>
		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			lock (s_cache)
			{
				if (s_cache.TryGetValue((type, name), out found))
					return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					bool overridden = false;
					foreach (MethodInfo have in list)
						if (have.GetParameters().Length == m.GetParameters().Length && have.GetBaseDefinition() == m.GetBaseDefinition())
							overridden = true;
					if (!overridden)
						list.Add(m);
				}
			}
			found = list.ToArray();
			lock (s_cache)
				s_cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(Type type, string name)
		{
			foreach (MethodInfo m in Find(type, name))
				if (m.GetParameters().Length == 0)
					return true;
			return false;
		}

		static MethodInfo Pick(object target, string name, bool withArgument, object value)
		{
			MethodInfo none = null;
			MethodInfo one = null;
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (none == null)
						none = m;
				}
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
					one = m;
			}
			if (withArgument && value != null)
				return one ?? none;
			return none ?? one;
		}

		static object Invoke(MethodInfo m, object target, object value, out bool failed)
		{
			failed = false;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				failed = true;
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				failed = true;
				Debug.LogException(e);
			}
			return null;
		}

		/// <summary>Calls the message on the script if it has it; true if it had it.</summary>
		internal static bool Call(MonoBehaviour target, string name, bool startCoroutine = true)
		{
			return CallWith(target, name, null, false, startCoroutine);
		}

		internal static bool CallWith(object target, string name, object value, bool withArgument, bool startCoroutine = true)
		{
			MethodInfo m = Pick(target, name, withArgument, value);
			if (m == null)
				return false;
			bool failed;
			object result = Invoke(m, target, value, out failed);
			MonoBehaviour mb = target as MonoBehaviour;
			if (!failed && result is IEnumerator && mb != null)
				Coroutines.Start(mb, (IEnumerator)result, null);
			return true;
		}

		/// <summary>SendMessage: calls the method on every script of the object; true if any had it.</summary>
		internal static bool SendToObject(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
					continue;
				received |= CallWith(mb, name, value, true);
			}
			return received;
		}

		/// <summary>Calls a coroutine method by name and hands back its enumerator (null if there is none).</summary>
		internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Pick(target, name, value != null, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
				return null;
			bool failed;
			return Invoke(m, target, value, out failed) as IEnumerator;
		}
	}
}
