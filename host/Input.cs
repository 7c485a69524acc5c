// The player's input, as Unity and NGUI's UICamera deliver it: typed commands, one a line (Program reads
// them from standard input). Each command is printed as it runs ("> tap ...").
//   tap PATH            OnPress(true), OnPress(false) and OnClick to that object, as UICamera sends them
//   press PATH          OnPress(true) alone (a held button); release PATH: OnPress(false) alone
//   type PATH TEXT      that UIInput's value becomes TEXT (the rest of the line), then it submits
//   touch X Y SECONDS   a finger at pixel X,Y (y from the bottom, as in Unity) held for SECONDS of game
//                       time, also mouse button 0; a touch while a finger is down moves it there
//   gui CAPTION         the IMGUI button drawn with that caption reports a press in the next frame
//   pause               OnApplicationPause(true) to every active script, a frame, then (false)
//   wait SECONDS        frames for SECONDS of game time before the next command
//   show                the scene, the open screens and message boxes with their labels, inputs and
//                       buttons, and the IMGUI buttons drawn; in a battle also its HUD, the actors with
//                       their HP, place and buffs, the loot lying and the loot picked up, the level's triggers
//                       that are on, its story triggers and the camera's place; in town the actors and
//                       NPCs with their places and the pixels they stand at
// PATH is a slash path of active objects' names: from a root object, else below UIManager's _uiNodeRoot,
// else below any root object.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Host
{
	public class TypedInput
	{
		/// <summary>Frames stepped after each command, so that replies over sockets land before the next one.</summary>
		public const int FramesBetweenCommands = 5;

		readonly float _dt;
		Vector2 _touchPos;
		int _touchFrames;
		bool _touchBegins;
		bool _touchMoves;
		bool _unpause;

		public TypedInput(float dt)
		{
			_dt = dt;
		}

		/// <summary>Frames to step before the next command.</summary>
		public int FramesDue { get; private set; }

		/// <summary>Whether frames are still owed: a wait, a finger on the screen or a pause to end.</summary>
		public bool Pending
		{
			get { return FramesDue > 0 || _touchFrames > 0 || _unpause; }
		}

		public void Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return;
			Console.WriteLine("> " + line);
			string[] parts = line.Split(' ', 2);
			string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
			FramesDue = Math.Max(FramesDue, FramesBetweenCommands);
			try
			{
				switch (parts[0])
				{
					case "tap":
					case "press":
					case "release": Send(rest, parts[0]); break;
					case "type": Type(rest); break;
					case "touch": Touch(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
					case "gui": Click(rest); break;
					case "pause":
						EngineHost.SendApplicationPause(true);
						_unpause = true;
						break;
					case "wait": FramesDue = Math.Max(FramesDue, Frames(rest)); break;
					case "show": Show(); break;
					default: Console.WriteLine("[host] unknown command: " + parts[0]); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("[host] cannot read: " + line);
			}
		}

		/// <summary>Before each frame: the finger's phase and place into Input and UICamera's touches.</summary>
		public void BeforeFrame()
		{
			if (_touchFrames == 0)
				return;
			TouchPhase phase = _touchBegins ? TouchPhase.Began : _touchFrames == 1 ? TouchPhase.Ended
				: _touchMoves ? TouchPhase.Moved : TouchPhase.Stationary;
			_touchBegins = _touchMoves = false;
			Input.SetTouch(_touchPos, phase);
			foreach (int id in new[] { 0, -1 })
			{
				UICamera.MouseOrTouch touch = UICamera.GetTouch(id);
				touch.delta = _touchPos - touch.pos;
				touch.pos = _touchPos;
			}
		}

		/// <summary>After each frame: counts down the wait and the finger, ends a pause.</summary>
		public void AfterFrame()
		{
			if (FramesDue > 0)
				FramesDue--;
			if (_touchFrames > 0 && --_touchFrames == 0)
				Input.ClearTouch();
			if (_unpause)
			{
				_unpause = false;
				EngineHost.SendApplicationPause(false);
			}
		}

		int Frames(string seconds)
		{
			return Mathf.CeilToInt(float.Parse(seconds, CultureInfo.InvariantCulture) / _dt);
		}

		/// <summary>The NGUI messages of a tap, press or release, from the finger if one is down, else from the mouse.</summary>
		void Send(string path, string what)
		{
			GameObject go = Find(path);
			if (go == null)
			{
				Console.WriteLine("[host] no object at " + path);
				return;
			}
			int id = _touchFrames > 0 ? 0 : -1;
			UICamera.MouseOrTouch touch = UICamera.GetTouch(id);
			touch.pos = Input.mousePosition;
			touch.current = go;
			UICamera.currentTouchID = id;
			UICamera.currentTouch = touch;
			UICamera.lastTouchPosition = touch.pos;
			if (what != "release")
				go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			if (what != "press")
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (what == "tap")
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			UICamera.currentTouch = null;
		}

		/// <summary>The path ends at the first space after which an input is found ("UI Root/..." has a space).</summary>
		void Type(string rest)
		{
			for (int i = 0; i <= rest.Length; i++)
			{
				if (i < rest.Length && rest[i] != ' ')
					continue;
				GameObject go = Find(rest.Substring(0, i));
				UIInput input = go != null ? go.GetComponent<UIInput>() : null;
				if (input == null)
					continue;
				input.value = i < rest.Length ? rest.Substring(i + 1) : string.Empty;
				input.Submit();
				return;
			}
			Console.WriteLine("[host] no UIInput at " + rest);
		}

		void Touch(string[] args)
		{
			Vector2 pos = new Vector2(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture));
			_touchBegins = _touchFrames == 0;
			_touchMoves = !_touchBegins && pos != _touchPos;
			_touchPos = pos;
			_touchFrames = Math.Max(2, Frames(args[2]));
		}

		void Click(string caption)
		{
			foreach (string drawn in GUI.drawnButtons)
			{
				if (Plain(drawn) == Plain(caption))
				{
					GUI.Click(drawn);
					return;
				}
			}
			Console.WriteLine("[host] no button \"" + caption + "\" drawn");
		}

		/// <summary>A caption on one line, as it can be typed.</summary>
		static string Plain(string caption)
		{
			return string.Join(" ", caption.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>The active object at a slash path: from a root object, else below UIManager's node root, else below any root object.</summary>
		public static GameObject Find(string path)
		{
			string[] names = path.Trim('/').Split('/');
			List<Transform> roots = new List<Transform>();
			foreach (Transform t in GameObject.FindObjectsOfType<Transform>())
				if (t.parent == null)
					roots.Add(t);
			Transform found = null;
			foreach (Transform root in roots)
				if (found == null && root.name == names[0])
					found = Below(root, names, 1);
			UIManager manager = UIManager.Instance;
			if (found == null && manager != null && manager._uiNodeRoot != null && manager._uiNodeRoot.gameObject.activeInHierarchy)
				found = Below(manager._uiNodeRoot, names, 0);
			foreach (Transform root in roots)
				if (found == null)
					found = Below(root, names, 0);
			return found != null ? found.gameObject : null;
		}

		static Transform Below(Transform t, string[] names, int i)
		{
			if (i == names.Length)
				return t;
			foreach (Transform child in t)
			{
				Transform found = child.gameObject.activeSelf && child.name == names[i] ? Below(child, names, i + 1) : null;
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>What the player sees: scene, open screens and message boxes, and what they show.</summary>
		void Show()
		{
			Console.WriteLine("scene \"" + Application.loadedLevelName + "\", screen " + Screen.width + "x" + Screen.height);
			UIManager manager = UIManager.Instance;
			Transform nodes = manager != null ? manager._uiNodeRoot : null;
			if (nodes != null && nodes.gameObject.activeInHierarchy)
				foreach (Transform child in nodes)
					if (child.gameObject.activeSelf && child.GetComponent<UIMessageBox>() == null)
						Tell("screen ", child, nodes);
			foreach (UIMessageBox box in GameObject.FindObjectsOfType<UIMessageBox>())
				Tell("message box ", box.transform, nodes);
			// the tips line beside the screens (UITips), while it shows
			UILabel tips = UITips.Instance != null ? UITips.Instance.transform.Find("tips_label").GetComponent<UILabel>() : null;
			if (tips != null && tips.gameObject.activeInHierarchy && tips.alpha > 0f)
				Console.WriteLine("tips: \"" + tips.text + "\"");
			// the tutorial's highlight (TutorialManager.HighlightTarget): the object it stands on, its arrow and tip
			foreach (UIPanel highlight in GameObject.FindObjectsOfType<UIPanel>())
				if (highlight.name.StartsWith("TutorialHighlight") && highlight.gameObject.activeInHierarchy && highlight.transform.parent != null)
				{
					string marks = string.Empty;
					foreach (string part in new[] { "Arrows", "tips" })
						foreach (Transform mark in highlight.transform.FindChild(part))
							marks += mark.gameObject.activeInHierarchy ? " " + mark.name : string.Empty;
					Console.WriteLine("tutorial points at " + PathOf(highlight.transform.parent, nodes) + ":" + marks);
				}
			ShowBattle();
			ShowTown();
			if (GUI.drawnButtons.Length > 0)
				Console.WriteLine("gui buttons: " + string.Join(" | ", Array.ConvertAll(GUI.drawnButtons, Plain)));
		}

		/// <summary>In a battle: the HUD and the pad (paths from battleui), each actor alive (HP, place), the loot.</summary>
		static void ShowBattle()
		{
			if (BattleHudManager.Instance == null || !BattleHudManager.Instance.gameObject.activeInHierarchy)
				return;
			Tell("battle ", BattleHudManager.Instance.transform, null);
			if (PadManager.Instance != null)
				Tell("battle ", PadManager.Instance.transform, null);
			foreach (ActionController ac in GameObject.FindObjectsOfType<ActionController>())
				if (ac.ACDataConfig != null && ac.gameObject.activeInHierarchy && ac.IsSpawned)
					Console.WriteLine("actor " + ac.ACDataConfig.typeName + (ac.IsLocalPlayer ? " (player)" : ac.Faction == (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_ENEMY ? " (enemy)" : string.Empty)
						+ ": HP " + ac.HP + (ac.IsAlive ? string.Empty : " dead") + " at " + Place(ac.transform.position)
						+ (ac.agtAI != null && ac.agtAI.HasActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD) ? ", buff: god time (no harm)" : string.Empty));
			foreach (TriggerDetector trigger in GameObject.FindObjectsOfType<TriggerDetector>())
				if (trigger.gameObject.activeInHierarchy)
					Console.WriteLine("trigger " + trigger.name + " (" + trigger._callbackType + ") at " + Place(trigger.transform.position));
			// a story trigger that fired (its box turned off) plays while StoryManager is in story mode
			foreach (StoryTrigger story in GameObject.FindObjectsOfType<StoryTrigger>())
				Console.WriteLine("story " + story.name + " (" + story.GetComponent<ForceStory>().GetType().Name + ") at " + Place(story.transform.position)
					+ (story.GetComponent<Collider>().enabled ? ": waiting" : StoryManager.Instance != null && StoryManager.Instance._inStoryMode ? ": playing" : ": played"));
			if (CameraController.Instance != null)
				Console.WriteLine("camera at " + Place(CameraController.Instance.transform.position) + ", height " + CameraController.Instance.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture));
			foreach (LootObject loot in GameObject.FindObjectsOfType<LootObject>())
				if (loot.gameObject.activeInHierarchy)
					Console.WriteLine("loot lying: " + loot.ItemID + " at " + Place(loot.transform.position));
			if (LootManager.Instance != null)
				foreach (System.Collections.DictionaryEntry item in LootManager.Instance.GetLootHashtable())
					Console.WriteLine("loot picked: " + item.Key + " x" + item.Value);
		}

		/// <summary>In town: the player, the other players (by name) and the NPCs, each with its place and the pixel it
		/// stands at (`touch X Y 0.1` there taps it).</summary>
		static void ShowTown()
		{
			if (!TownManager.initialized || TownManager.Inst == null)
				return;
			Camera camera = CameraController.Instance._coreCamera;
			foreach (ActionController ac in GameObject.FindObjectsOfType<ActionController>())
				if (ac.ACDataConfig != null && ac.gameObject.activeInHierarchy)
				{
					TownPlayerInfo other = TownManager.Inst.GetPlayerInfo(ac);
					Console.WriteLine("actor " + ac.name + (ac.IsLocalPlayer ? " (player)" : other != null ? " (" + other._nickname + ")" : string.Empty)
						+ " at " + Place(ac.transform.position) + ", pixel " + Pixel(camera, ac.transform.position));
				}
			foreach (ActorTown npc in GameObject.FindObjectsOfType<ActorTown>())
				Console.WriteLine("npc " + npc.name + " at " + Place(npc.transform.position) + ", pixel " + Pixel(camera, npc.transform.position));
		}

		static string Pixel(Camera camera, Vector3 p)
		{
			Vector3 screen = camera.WorldToScreenPoint(p);
			return Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(screen.y);
		}

		/// <summary>A place on the ground: x,z.</summary>
		static string Place(Vector3 p)
		{
			return p.x.ToString("0.0", CultureInfo.InvariantCulture) + "," + p.z.ToString("0.0", CultureInfo.InvariantCulture);
		}

		/// <summary>A screen or box, then each active object under it that shows text or takes a tap or text.</summary>
		static void Tell(string what, Transform top, Transform nodes)
		{
			Console.WriteLine(what + PathOf(top, nodes));
			foreach (Transform t in top.GetComponentsInChildren<Transform>())
			{
				List<string> shown = new List<string>();
				UILabel label = t.GetComponent<UILabel>();
				if (label != null && label.enabled)
					shown.Add("\"" + label.text + "\"");
				UIInput input = t.GetComponent<UIInput>();
				if (input != null)
					shown.Add("input \"" + input.value + "\"");
				UIToggle toggle = t.GetComponent<UIToggle>();
				if (toggle != null)
					shown.Add("toggle " + (toggle.value ? "on" : "off"));
				if (t.GetComponent<UIButton>() != null || t.GetComponent<UIEventListener>() != null || t.GetComponent<UIEventTrigger>() != null)
					shown.Add("button");
				if (shown.Count > 0)
					Console.WriteLine("  " + PathOf(t, nodes) + ": " + string.Join(", ", shown));
			}
		}

		/// <summary>The path to type: below the node root for what stands there, else from the root object.</summary>
		static string PathOf(Transform t, Transform nodes)
		{
			string path = t.name;
			for (Transform p = t.parent; p != null && p != nodes; p = p.parent)
				path = p.name + "/" + path;
			return path;
		}
	}
}
