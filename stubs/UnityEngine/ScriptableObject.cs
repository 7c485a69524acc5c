// Stand-in for UnityEngine.ScriptableObject (the Unity engine is not rebuilt): a data object made with
// CreateInstance (gets Awake and OnEnable, as in Unity).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal bool _enabled;

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			so.Enable();
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal void Enable()
		{
			Messages.CallWith(this, "Awake", null, false, false);
			_enabled = true;
			Messages.CallWith(this, "OnEnable", null, false, false);
		}
	}
}
