// Stand-in for UnityEngine.GameObject (the Unity engine is not rebuilt): a node of the scene with a
// Transform and components, an active flag, lookups by name and tag, and messages by method name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Every object is created with its Transform as its first component and, when it is in the
	/// scene, registered as a root through EngineHost. SetActive hands activation changes to
	/// EngineHost.RefreshActivation, does nothing on a destroyed object, and does nothing when the
	/// flag is unchanged. IsLive is what lets scripts and coroutines run. Messages go through
	/// Messages.SendToObject, and an inactive object counts as having no receiver.
	/// FindGameObjectsWithTag returns an empty array for any tag it does not find, where Unity
	/// throws for a tag that is not defined. The layer setter accepts any int without the range
	/// check Unity makes, and a null or empty tag becomes "Untagged". Adding a Transform returns
	/// the existing one. RequireComponent types are added before the component itself.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal readonly Transform _transform;
		internal bool _activeSelf = true;
		/// <summary>False for a prefab the host keeps outside the scene: its scripts get no messages.</summary>
		internal bool _inScene;
		internal bool _dontDestroyOnLoad;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_inScene = inScene;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (inScene)
				EngineHost.AddRoot(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>Old (Unity 4) shortcuts for GetComponent of that type.</summary>
		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public int layer { get; set; }

		public string tag
		{
			get { return _tag; }
			set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
					if (!t._gameObject._activeSelf)
						return false;
				return true;
			}
		}

		/// <summary>True while the object is in the scene, active, and not destroyed: its scripts run.</summary>
		internal bool IsLive
		{
			get { return _inScene && !_destroyed && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed)
				return;
			_activeSelf = value;
			EngineHost.RefreshActivation(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + (componentType == null ? "null" : componentType.FullName) + " is not a component type");
				return null;
			}
			if (componentType == typeof(Transform))
				return _transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in req._types)
					if (need != null && GetComponent(need) == null)
						AddComponent(need);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c._gameObject = this;
			_components.Add(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		/// <summary>Old (Unity 4) form: the type is found by name among the loaded assemblies.</summary>
		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: can't add component because class '" + className + "' doesn't exist!");
				return null;
			}
			return AddComponent(t);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			if (type == null)
				return null;
			foreach (Component c in _components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type || t.FullName == type)
						return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _components)
				if (c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list, false);
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = (T)(object)list[i];
			return result;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, false);
			return list.ToArray();
		}

		bool CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy)
				return false;
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c))
				{
					list.Add(c);
					if (firstOnly)
						return true;
				}
			}
			foreach (Transform child in _transform._children.ToArray())
				if (child._gameObject.CollectInChildren(type, includeInactive, list, firstOnly) && firstOnly)
					return true;
			return false;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (!t._gameObject.activeInHierarchy)
					continue;
				Component c = t._gameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls every method of that name (no argument or one) on this object's scripts.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Messages.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		/// <summary>SendMessage to this object and all its active children.</summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy)
				return false;
			bool received = Messages.SendToObject(this, methodName, parameter);
			foreach (Transform child in _transform._children.ToArray())
				received |= child._gameObject.Broadcast(methodName, parameter);
			return received;
		}

		public void SendMessageUpwards(string methodName)
		{
			SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		}

		/// <summary>SendMessage to this object and each of its parents.</summary>
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = _transform; t != null; t = t._parent)
				if (t._gameObject.activeInHierarchy)
					received |= Messages.SendToObject(t._gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		/// <summary>The first active object with this name; "a/b" is a path from a root object.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject root in EngineHost.SceneRoots())
				{
					if (root.name != rootName)
						continue;
					Transform t = slash < 0 ? root._transform : root._transform.Find(path.Substring(slash + 1));
					if (t != null && t._gameObject.activeInHierarchy)
						return t._gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.SceneObjects(false))
				if (go.name == name)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineHost.SceneObjects(false))
				if (go._tag == tag)
					list.Add(go);
			return list.ToArray();
		}
	}
}
