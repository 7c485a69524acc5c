// Part of the stand-in for the Unity engine: Object.Instantiate. A GameObject is copied with its whole
// hierarchy; each script gets a new instance (its constructor runs) and the serialized fields (public or
// [SerializeField], not [NonSerialized]) are copied as Unity does: arrays, lists and [Serializable]
// classes deeply, references to objects inside the copied hierarchy pointed at their copies. Engine and
// plug-in stand-in components copy all their fields but delegates and collections other than lists.
// The copy's scripts then get Awake and OnEnable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 10;

		sealed class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b)
			{
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(object o)
			{
				return RuntimeHelpers.GetHashCode(o);
			}
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (!ReferenceEquals(comp, null))
				go = comp._gameObject;
			if (!ReferenceEquals(go, null))
			{
				Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
				GameObject copy = CloneHierarchy(go, map);
				copy.name = go.name + "(Clone)";
				// The position and rotation are applied as local values before any parent is
				// attached, so with a parent they end up relative to it; Unity treats a position
				// and rotation given together with a parent as world-space values.
				if (position.HasValue)
					copy._transform.localPosition = position.Value;
				if (rotation.HasValue)
					copy._transform.localRotation = rotation.Value;
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
				if (parent != null)
				{
					copy._transform._parent = parent;
					parent._children.Add(copy._transform);
					EngineHost.SetInScene(copy, parent._gameObject._inScene);
				}
				else
				{
					EngineHost.SetInScene(copy, true);
					EngineHost.AddRoot(copy);
				}
				EngineHost.RefreshActivation(copy);
				return ReferenceEquals(comp, null) ? copy : (Object)map[comp];
			}
			ScriptableObject so = original as ScriptableObject;
			if (!ReferenceEquals(so, null))
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				CopyFields(so, copy, new Dictionary<object, object>(new RefComparer()));
				copy.name = so.name + "(Clone)";
				copy.hideFlags = so.hideFlags;
				copy.Enable();
				return copy;
			}
			Object plain = original.ShallowCopy();
			plain.name = original.name + "(Clone)";
			return plain;
		}

		static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name, false);
			dst._activeSelf = src._activeSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;
			map[src._transform] = dst._transform;
			dst._transform.localPosition = src._transform.localPosition;
			dst._transform.localRotation = src._transform.localRotation;
			dst._transform.localScale = src._transform.localScale;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed)
					continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc._gameObject = dst;
				nc.hideFlags = c.hideFlags;
				Behaviour b = c as Behaviour;
				if (!ReferenceEquals(b, null))
					((Behaviour)nc).enabled = b.enabled;
				dst._components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src._transform._children)
			{
				if (child._gameObject._destroyed)
					continue;
				GameObject childCopy = CloneHierarchy(child._gameObject, map);
				childCopy._transform._parent = dst._transform;
				dst._transform._children.Add(childCopy._transform);
			}
			return dst;
		}

		static bool IsStandIn(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return asm == "UnityEngine" || asm == "Assembly-CSharp-firstpass";
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>Copies the fields from src to dst (same type), declared below the engine base classes.</summary>
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			CopyFields(src, dst, map, 0);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool all = IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || (f.IsInitOnly && !all) || (!all && !IsSerialized(f)))
						continue;
					object value = f.GetValue(src);
					bool copied;
					object result = CloneValue(value, f.FieldType, map, depth, out copied);
					if (copied)
						f.SetValue(dst, result);
				}
			}
		}

		/// <summary>A class or struct whose fields Unity saves: [Serializable] ones of the game, and the engine's own.</summary>
		static bool IsSerializableClass(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t) || IsSystemType(t))
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || IsStandIn(t);
		}

		static bool IsSystemType(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns == "System" || ns.StartsWith("System.");
		}

		/// <summary>The copy of a field value; copied is false for a value Unity would not serialize.</summary>
		static object CloneValue(object value, Type fieldType, Dictionary<object, object> map, int depth, out bool copied)
		{
			copied = true;
			// A null field value stays null in the copy, whereas Unity's serializer replaces a
			// null field of a plain serializable class with a new instance.
			if (value == null)
				return null;
			Object uo = value as Object;
			if (!ReferenceEquals(uo, null))
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
				return value;
			if (depth >= MaxDepth)
				return value;
			if (t.IsArray)
			{
				Array a = (Array)value;
				// An array of rank other than 1 gets a shallow copy here, although Unity does not
				// serialize such arrays at all.
				if (a.Rank != 1)
					return a.Clone();
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					bool ok;
					object e = CloneValue(a.GetValue(i), t.GetElementType(), map, depth + 1, out ok);
					copy.SetValue(ok ? e : a.GetValue(i), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				Type elementType = t.GetGenericArguments()[0];
				foreach (object item in list)
				{
					bool ok;
					object e = CloneValue(item, elementType, map, depth + 1, out ok);
					copy.Add(ok ? e : item);
				}
				return copy;
			}
			if (t.IsValueType)
			{
				if (!IsSerializableClass(t) || IsStandIn(t))
					return value;
				object boxed = RuntimeHelpers.GetUninitializedObject(t);
				CopyAllSerialized(value, boxed, map, depth + 1);
				return boxed;
			}
			// The check uses the value's runtime type, so a derived class instance keeps its type;
			// Unity's plain serialization copies by the declared field type.
			if (IsSerializableClass(t))
			{
				object copy;
				try
				{
					copy = Activator.CreateInstance(t, true);
				}
				catch (MissingMethodException)
				{
					copy = RuntimeHelpers.GetUninitializedObject(t);
				}
				CopyAllSerialized(value, copy, map, depth + 1);
				return copy;
			}
			copied = false;
			return null;
		}

		static void CopyAllSerialized(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				bool all = IsStandIn(t) || t.IsValueType;
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || (!all && !IsSerialized(f)))
						continue;
					object value = f.GetValue(src);
					bool copied;
					object result = CloneValue(value, f.FieldType, map, depth, out copied);
					if (copied)
						f.SetValue(dst, result);
					else if (t.IsValueType)
						f.SetValue(dst, value);
				}
			}
		}
	}
}
