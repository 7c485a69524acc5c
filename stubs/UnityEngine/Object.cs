// Stand-in for UnityEngine.Object (the Unity engine is not rebuilt): a destroyed object compares
// equal to null and converts to false, as in Unity. Destroy takes effect at the end of the frame,
// Instantiate copies an object (a GameObject with its whole hierarchy and components).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextInstanceId;

		internal int _instanceId = System.Threading.Interlocked.Increment(ref s_nextInstanceId);
		internal bool _destroyed;
		string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public HideFlags hideFlags { get; set; }

		/// <summary>A field-for-field copy with an identity of its own (Instantiate of a plain asset).</summary>
		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy._instanceId = System.Threading.Interlocked.Increment(ref s_nextInstanceId);
			copy._destroyed = false;
			return copy;
		}

		public int GetInstanceID()
		{
			return _instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && !ReferenceEquals(other, null))
				return false;
			return CompareObjects(this, o);
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		static bool CompareObjects(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return CompareObjects(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !CompareObjects(a, b);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Destroys the object t seconds (game time) from now, at the end of that frame.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed (" + obj.name + ")");
				return;
			}
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
				return;
			EngineHost.DestroyNow(obj);
		}

		/// <summary>Keeps the object (its root GameObject) alive across Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
				return;
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null)
				go = c.gameObject;
			if (go != null)
				go.transform.root.gameObject._dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, null, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Clone(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)ObjectCloner.Clone(original, null, null, null);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineHost.EnumerateSceneObjects(type))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(EngineHost.EnumerateSceneObjects(type)).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object o in EngineHost.EnumerateSceneObjects(typeof(T)))
				result.Add((T)o);
			return result.ToArray();
		}
	}
}
