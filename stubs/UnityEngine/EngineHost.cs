// Part of the stand-in for the Unity engine: the frame loop and the scene that the console host drives.
// The host sets SceneBuilder (it builds the objects of a scene by name), loads the first scene with
// LoadScene, then calls Step once per frame. Objects that a scene or Instantiate creates get Awake and
// OnEnable once the whole scene or copy is built, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		sealed class LoadRequest
		{
			internal string Name;
			internal bool Additive;
			internal AsyncOperation Operation;
			internal bool First;
		}

		sealed class PendingDestroy
		{
			internal Object Target;
			internal float Due;
		}

		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		static readonly List<PendingDestroy> s_destroys = new List<PendingDestroy>();
		static readonly List<LoadRequest> s_loads = new List<LoadRequest>();
		static readonly List<GameObject> s_deferred = new List<GameObject>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static int s_buildDepth;
		static float s_fixedAccumulator;
		static bool s_quitSent;

		/// <summary>Builds the objects of the named scene (set by the host). Called by Application.LoadLevel*
		/// after the old scene's objects (those not kept by DontDestroyOnLoad) are gone.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>The scenes in build order, for Application.LoadLevel(int) and Application.loadedLevel.</summary>
		public static readonly List<string> SceneNames = new List<string>();

		/// <summary>The layers' names by index, as the project's settings hold them: the host names the project's own
		/// layers, LayerMask Unity's built-in ones.</summary>
		public static readonly string[] LayerNames = new string[32];

		/// <summary>When set, Time.realtimeSinceStartup follows the stepped (unscaled) time instead of the wall clock.</summary>
		public static bool RealtimeFromSteps;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Messages written by Debug.LogException, counted for tests.</summary>
		public static int ExceptionCount { get; internal set; }

		public static Exception LastException { get; internal set; }

		/// <summary>Messages written by Debug.LogError, counted for tests.</summary>
		public static int ErrorCount { get; internal set; }

		public static int FrameCount
		{
			get { return Time.frameCount; }
		}

		/// <summary>A GameObject kept outside the scene, as a prefab asset: its scripts get no messages; Instantiate copies it into the scene.</summary>
		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, false);
		}

		/// <summary>Holds back Awake/OnEnable of objects built until the matching EndBuild, as Unity does while it loads a scene.</summary>
		public static void BeginBuild()
		{
			s_buildDepth++;
		}

		public static void EndBuild()
		{
			if (s_buildDepth == 0)
				return;
			if (--s_buildDepth > 0)
				return;
			GameObject[] pending = s_deferred.ToArray();
			s_deferred.Clear();
			foreach (GameObject go in pending)
				RefreshActivation(go);
		}

		/// <summary>Loads a scene at once (the first scene): ends the old scene's objects and builds the new one.</summary>
		public static void LoadScene(string name)
		{
			DoLoad(new LoadRequest { Name = name, First = true });
		}

		/// <summary>One frame: advances Time, runs pending Starts, FixedUpdate, Update, Invokes and
		/// coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then the destroys and level loads asked for.</summary>
		public static void Step(float deltaTime)
		{
			if (deltaTime < 0f)
				deltaTime = 0f;
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			float scaled = deltaTime * Time.timeScale;
			Time.deltaTime = scaled;
			Time.time += scaled;

			RunStarts();

			s_fixedAccumulator += scaled;
			int fixedSteps = 0;
			while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime && fixedSteps < 10)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				fixedSteps++;
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				SendToAll("FixedUpdate", true);
			}
			if (fixedSteps == 10)
				s_fixedAccumulator = 0f;
			Time.deltaTime = scaled;

			SendToAll("Update", true);
			Invokes.Run();
			Coroutines.Run(Coroutines.Phase.Update);
			SendToAll("LateUpdate", true);
			GUI.BeginFrame();
			SendToAll("OnGUI", true);
			GUI.EndFrame();
			Coroutines.Run(Coroutines.Phase.EndOfFrame);

			RunDestroys();
			RunLoads();
			if (QuitRequested && !s_quitSent)
			{
				s_quitSent = true;
				SendToAll("OnApplicationQuit", false);
			}
		}

		/// <summary>OnApplicationPause(paused) to every active script, as when the app goes to the background and back.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb._destroyed && mb._onEnabled)
					Messages.CallWith(mb, "OnApplicationPause", paused, true);
		}

		/// <summary>Forgets the whole scene and all engine state (for tests): no messages are sent.</summary>
		public static void Reset()
		{
			foreach (GameObject go in SceneObjects(true))
				MarkDestroyed(go);
			s_roots.Clear();
			s_behaviours.Clear();
			s_startQueue.Clear();
			s_destroys.Clear();
			s_loads.Clear();
			s_deferred.Clear();
			s_buildDepth = 0;
			s_fixedAccumulator = 0f;
			s_quitSent = false;
			QuitRequested = false;
			ExceptionCount = 0;
			ErrorCount = 0;
			LastException = null;
			Coroutines.Clear();
			Invokes.Clear();
			Time.Reset();
			Application.ResetState();
			Input.ResetState();
		}

		static void MarkDestroyed(GameObject go)
		{
			go._destroyed = true;
			foreach (Component c in go._components)
				c._destroyed = true;
		}

		static void SendToAll(string message, bool startedOnly)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb._destroyed || !mb._onEnabled || (startedOnly && !mb._started))
					continue;
				if (Messages.Has(mb.GetType(), message))
					Messages.Call(mb, message);
			}
		}

		static void RunStarts()
		{
			for (int round = 0; round < 100 && s_startQueue.Count > 0; round++)
			{
				MonoBehaviour[] queue = s_startQueue.ToArray();
				s_startQueue.Clear();
				foreach (MonoBehaviour mb in queue)
				{
					mb._startQueued = false;
					if (mb._destroyed || mb._started || !mb._onEnabled)
						continue;
					mb._started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		// ---- scene registry ----

		internal static void AddRoot(GameObject go)
		{
			if (!RefList.Contains(s_roots, go))
				s_roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			RefList.Remove(s_roots, go);
		}

		internal static IEnumerable<GameObject> SceneRoots()
		{
			return s_roots.ToArray();
		}

		/// <summary>The scene's objects, depth first; without inactive ones unless asked.</summary>
		internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
		{
			Stack<Transform> stack = new Stack<Transform>();
			GameObject[] roots = s_roots.ToArray();
			for (int i = roots.Length - 1; i >= 0; i--)
				stack.Push(roots[i]._transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				GameObject go = t._gameObject;
				if (go._destroyed || (!includeInactive && !go._activeSelf))
					continue;
				yield return go;
				for (int i = t._children.Count - 1; i >= 0; i--)
					stack.Push(t._children[i]);
			}
		}

		/// <summary>Active objects of the scene, or components of the type on them (FindObjectOfType).</summary>
		internal static IEnumerable<Object> EnumerateSceneObjects(Type type)
		{
			foreach (GameObject go in SceneObjects(false))
			{
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go._components.ToArray())
					if (!c._destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		/// <summary>Moves an object (and its children) into or out of the scene.</summary>
		internal static void SetInScene(GameObject go, bool inScene)
		{
			go._inScene = inScene;
			foreach (Transform child in go._transform._children)
				SetInScene(child._gameObject, inScene);
		}

		internal static Type FindType(string name)
		{
			Type found;
			lock (s_types)
			{
				if (s_types.TryGetValue(name, out found))
					return found;
			}
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t == null || !typeof(Component).IsAssignableFrom(t))
						continue;
					if (t.FullName == name || t.Name == name)
					{
						found = t;
						break;
					}
				}
				if (found != null)
					break;
			}
			if (found != null)
				lock (s_types)
					s_types[name] = found;
			return found;
		}

		// ---- script life cycle ----

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (ReferenceEquals(mb, null) || !c._gameObject.IsLive)
				return;
			if (s_buildDepth > 0)
			{
				if (!RefList.Contains(s_deferred, c._gameObject))
					s_deferred.Add(c._gameObject);
				return;
			}
			Activate(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (ReferenceEquals(mb, null) || !mb._awoken || !mb._gameObject.IsLive)
				return;
			if (b.enabled && !mb._onEnabled)
			{
				mb._onEnabled = true;
				Messages.Call(mb, "OnEnable");
				QueueStart(mb);
			}
			else if (!b.enabled && mb._onEnabled)
			{
				mb._onEnabled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		static void QueueStart(MonoBehaviour mb)
		{
			if (!mb._started && !mb._startQueued)
			{
				mb._startQueued = true;
				s_startQueue.Add(mb);
			}
		}

		/// <summary>Awake (once) and OnEnable for a script whose object is live.</summary>
		static void Activate(MonoBehaviour mb)
		{
			if (mb._destroyed || !mb._gameObject.IsLive)
				return;
			if (!mb._awoken)
			{
				mb._awoken = true;
				s_behaviours.Add(mb);
				Messages.Call(mb, "Awake");
				if (mb._destroyed || !mb._gameObject.IsLive)
					return;
			}
			if (mb.enabled && !mb._onEnabled)
			{
				mb._onEnabled = true;
				Messages.Call(mb, "OnEnable");
				QueueStart(mb);
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb._onEnabled)
			{
				mb._onEnabled = false;
				Messages.Call(mb, "OnDisable");
			}
			Coroutines.StopAll(mb);
		}

		/// <summary>After an object's active state, parent or scene membership changed: sends
		/// Awake/OnEnable or OnDisable to the scripts of it and its children as they now need.</summary>
		internal static void RefreshActivation(GameObject go)
		{
			if (go._destroyed)
				return;
			if (s_buildDepth > 0 && go.IsLive)
			{
				if (!RefList.Contains(s_deferred, go))
					s_deferred.Add(go);
				return;
			}
			bool live = go.IsLive;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (ReferenceEquals(mb, null) || mb._destroyed)
					continue;
				if (live)
				{
					if (!go.IsLive)
						break;
					Activate(mb);
				}
				else if (mb._awoken)
					Deactivate(mb);
			}
			foreach (Transform child in go._transform._children.ToArray())
				if (ReferenceEquals(child._parent, go._transform))
					RefreshActivation(child._gameObject);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			foreach (PendingDestroy p in s_destroys)
				if (ReferenceEquals(p.Target, obj))
					return;
			s_destroys.Add(new PendingDestroy { Target = obj, Due = Time.time + Math.Max(0f, delay) });
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy p in s_destroys.ToArray())
			{
				if (Time.time < p.Due)
					continue;
				s_destroys.Remove(p);
				DestroyNow(p.Target);
			}
		}

		/// <summary>Ends an object at once: OnDisable and OnDestroy for scripts that ran, then it reads as null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed)
				return;
			GameObject go = obj as GameObject;
			if (!ReferenceEquals(go, null))
			{
				DestroyGameObject(go, true);
				return;
			}
			Component c = obj as Component;
			if (!ReferenceEquals(c, null))
			{
				if (c is Transform)
				{
					DestroyGameObject(c._gameObject, true);
					return;
				}
				DestroyComponent(c);
				if (c._gameObject != null)
					RefList.Remove(c._gameObject._components, c);
				return;
			}
			if (obj is ScriptableObject)
			{
				if (((ScriptableObject)obj)._enabled)
				{
					((ScriptableObject)obj)._enabled = false;
					Messages.CallWith(obj, "OnDisable", null, false, false);
				}
				Messages.CallWith(obj, "OnDestroy", null, false, false);
			}
			obj._destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null))
			{
				Deactivate(mb);
				if (mb._awoken)
					Messages.Call(mb, "OnDestroy", false);
				Invokes.Cancel(mb, null);
				RefList.Remove(s_behaviours, mb);
				RefList.Remove(s_startQueue, mb);
			}
			c._destroyed = true;
		}

		static void DestroyGameObject(GameObject go, bool detach)
		{
			if (go._destroyed)
				return;
			DisableTree(go);
			DestroyTree(go);
			if (detach)
			{
				if (go._transform._parent != null)
					RefList.Remove(go._transform._parent._children, go._transform);
				else
					RefList.Remove(s_roots, go);
				go._transform._parent = null;
			}
		}

		static void DisableTree(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null) && !mb._destroyed)
					Deactivate(mb);
			}
			foreach (Transform child in go._transform._children.ToArray())
				DisableTree(child._gameObject);
		}

		static void DestroyTree(GameObject go)
		{
			if (go._destroyed)
				return;
			foreach (Component c in go._components.ToArray())
				if (!c._destroyed)
					DestroyComponent(c);
			foreach (Transform child in go._transform._children.ToArray())
				DestroyTree(child._gameObject);
			go._destroyed = true;
		}

		// ---- level loading ----

		internal static AsyncOperation RequestLoad(string name, bool additive, bool async)
		{
			AsyncOperation op = async ? new AsyncOperation() : null;
			s_loads.Add(new LoadRequest { Name = name, Additive = additive, Operation = op });
			return op;
		}

		static void RunLoads()
		{
			for (int n = s_loads.Count; n > 0 && s_loads.Count > 0; n--)
			{
				LoadRequest req = s_loads[0];
				if (req.Operation != null)
				{
					if (!req.Operation.allowSceneActivation)
					{
						req.Operation.SetProgress(0.9f);
						return;
					}
				}
				s_loads.RemoveAt(0);
				DoLoad(req);
			}
		}

		static void DoLoad(LoadRequest req)
		{
			if (!req.Additive)
			{
				foreach (GameObject root in s_roots.ToArray())
					if (!root._dontDestroyOnLoad && !root._destroyed)
						DestroyNow(root);
				s_destroys.RemoveAll(p => p.Target._destroyed);
				Time.s_levelLoadTime = Time.time;
				Application.SetLoadedLevel(req.Name, SceneNames.IndexOf(req.Name));
			}
			BeginBuild();
			try
			{
				if (SceneBuilder != null)
					SceneBuilder(req.Name);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				EndBuild();
			}
			if (req.Operation != null)
				req.Operation.Complete();
			if (req.First)
				return;
			int level = SceneNames.IndexOf(req.Name);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb._destroyed && mb._onEnabled)
					Messages.CallWith(mb, "OnLevelWasLoaded", level, true);
		}
	}
}
