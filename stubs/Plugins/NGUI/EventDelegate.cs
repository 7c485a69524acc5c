// Stand-in for NGUI's EventDelegate (small working replacement): a callback kept either as a
// delegate or as a target object and a method name, with parameters bound by the caller.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>
	/// One argument of a method called by name: a fixed value, an object, or a field or
	/// property of that object.
	/// </summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		public Type expectedType = typeof(void);

		object mValue;

		public Parameter() { }
		public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }

		/// <summary>
		/// The named member of obj when it has one, else obj itself, else the fixed value.
		/// </summary>
		public object value
		{
			get
			{
				if (mValue != null) return mValue;
				if ((object)obj == null) return null;
				if (!string.IsNullOrEmpty(this.field))
				{
					Type t = obj.GetType();
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					PropertyInfo pi = t.GetProperty(this.field, flags);
					if (pi != null) return pi.GetValue(obj, null);
					FieldInfo fi = t.GetField(this.field, flags);
					if (fi != null) return fi.GetValue(obj);
				}
				return obj;
			}
			set { mValue = value; }
		}
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;
	public bool oneShot = false;

	Callback mCachedCallback;
	MethodInfo mMethod;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	/// <summary>
	/// A bare callback stands for a delegate that calls it; so a null argument picks the
	/// Callback overloads (SetOnFinished(null) clears).
	/// </summary>
	public static implicit operator EventDelegate(Callback callback)
	{
		return callback != null ? new EventDelegate(callback) : null;
	}

	public void Set(Callback call)
	{
		Clear();
		mCachedCallback = call;
		if (call != null)
		{
			target = call.Target as MonoBehaviour;
			methodName = call.Method.Name;
		}
	}

	/// <summary>
	/// Binds a method of target by name. parameters gets one entry per argument of that method.
	/// </summary>
	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		this.target = target;
		this.methodName = methodName;
		mMethod = FindMethod();
		if (mMethod != null)
		{
			ParameterInfo[] pis = mMethod.GetParameters();
			parameters = new Parameter[pis.Length];
			for (int i = 0; i < pis.Length; ++i)
			{
				parameters[i] = new Parameter();
				parameters[i].expectedType = pis[i].ParameterType;
			}
		}
		else parameters = new Parameter[0];
	}

	public void Clear()
	{
		target = null;
		methodName = null;
		mCachedCallback = null;
		mMethod = null;
		parameters = null;
	}

	MethodInfo FindMethod()
	{
		if ((object)target == null || string.IsNullOrEmpty(methodName)) return null;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo mi in t.GetMethods(flags | BindingFlags.DeclaredOnly))
				if (mi.Name == methodName) return mi;
		}
		return null;
	}

	/// <summary>
	/// Calls the delegate. Returns false when there is nothing to call.
	/// </summary>
	public bool Execute()
	{
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if ((object)target == null || !target) return false;
		if (mMethod == null)
		{
			Parameter[] kept = parameters;
			Set(target, methodName);
			if (kept != null && parameters != null)
				for (int i = 0; i < kept.Length && i < parameters.Length; ++i)
					if (kept[i] != null) parameters[i] = kept[i];
		}
		if (mMethod == null) return false;

		ParameterInfo[] pis = mMethod.GetParameters();
		object[] args = new object[pis.Length];
		for (int i = 0; i < pis.Length; ++i)
		{
			object v = (parameters != null && i < parameters.Length && parameters[i] != null) ? parameters[i].value : null;
			args[i] = Convert(v, pis[i].ParameterType);
		}
		mMethod.Invoke(target, args);
		return true;
	}

	static object Convert(object v, Type want)
	{
		if (v == null) return want.IsValueType ? Activator.CreateInstance(want) : null;
		if (want.IsInstanceOfType(v)) return v;
		GameObject go = v as GameObject;
		if (go == null && v is Component) go = ((Component)v).gameObject;
		if (go != null)
		{
			if (want == typeof(GameObject)) return go;
			if (typeof(Component).IsAssignableFrom(want)) return go.GetComponent(want);
		}
		return v;
	}

	public override string ToString()
	{
		if (mCachedCallback != null || (object)target != null)
			return ((object)target != null ? target.GetType().Name : "") + "/" + methodName;
		return null;
	}

	/// <summary>
	/// Calls every delegate of the list in order; one-shot ones are removed after their call.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		EventDelegate[] copy = list.ToArray();
		foreach (EventDelegate del in copy)
		{
			if (del == null) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	/// <summary>
	/// Makes the callback the list's only delegate (a null callback just empties the list).
	/// </summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		if (callback == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		if (del != null) list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.mCachedCallback == callback) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		if (list.Contains(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}
}
