using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delayed calls: RegisterFunc calls func(param, false) once delay seconds of game time have
/// passed, unless its key is unregistered first or its owner object has been destroyed. The
/// manager makes its own object (kept across scenes) on first use.
/// </summary>
public class FunctionManager : MonoBehaviour
{
	public delegate void ParamFunc(ParamCallBack param, bool flag);

	private class DelayedFunc
	{
		public uint _key;
		public ParamFunc _func;
		public ParamCallBack _param;
		public Object _owner;
		public bool _hasOwner;
		public float _timeLeft;
	}

	private static FunctionManager _instance;

	public static FunctionManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("FunctionManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<FunctionManager>();
			}
			return _instance;
		}
	}

	private uint _nextKey = 1;
	private List<DelayedFunc> _funcs = new List<DelayedFunc>();

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Returns the key that UnRegisterFunc takes. owner may be null.
	/// </summary>
	public uint RegisterFunc(ParamFunc func, ParamCallBack param, Object owner, float delay)
	{
		DelayedFunc df = new DelayedFunc();
		df._key = _nextKey++;
		df._func = func;
		df._param = param;
		df._owner = owner;
		df._hasOwner = !ReferenceEquals(owner, null);
		df._timeLeft = delay;
		_funcs.Add(df);
		return df._key;
	}

	public void UnRegisterFunc(uint key)
	{
		_funcs.RemoveAll(delegate(DelayedFunc df) { return df._key == key; });
	}

	/// <summary>
	/// Cancels every key in the list and empties it.
	/// </summary>
	public void UnRegisterFunc(List<uint> keys)
	{
		if (keys == null)
		{
			return;
		}
		foreach (uint key in keys)
		{
			UnRegisterFunc(key);
		}
		keys.Clear();
	}

	void Update()
	{
		if (_funcs.Count == 0)
		{
			return;
		}
		float dt = Time.deltaTime;
		List<DelayedFunc> due = null;
		for (int i = _funcs.Count - 1; i >= 0; --i)
		{
			DelayedFunc df = _funcs[i];
			df._timeLeft -= dt;
			if (df._timeLeft <= 0f)
			{
				_funcs.RemoveAt(i);
				if (due == null)
				{
					due = new List<DelayedFunc>();
				}
				due.Insert(0, df);
			}
		}
		if (due == null)
		{
			return;
		}
		// Calls made after the list is updated, so a call may register or unregister others.
		foreach (DelayedFunc df in due)
		{
			if (df._hasOwner && df._owner == null)
			{
				continue;
			}
			if (df._func != null)
			{
				df._func(df._param, false);
			}
		}
	}
}
