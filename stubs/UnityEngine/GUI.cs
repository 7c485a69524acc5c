// Stand-in for the Unity engine's GUI (immediate mode): there is no screen and no pointer; fields return
// the text they were given. The captions of the buttons drawn in a frame's OnGUI calls are kept for the
// host, and a button reports a press when the host clicked its caption for that frame (Click). Colours,
// skin and groups are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		private static GUISkin s_skin;
		private static readonly Stack<Rect> s_groups = new Stack<Rect>();
		private static readonly List<string> s_clicks = new List<string>();
		private static readonly List<string> s_drawn = new List<string>();

		/// <summary>Captions of the buttons drawn in the last frame's OnGUI calls.</summary>
		public static string[] drawnButtons { get; private set; } = new string[0];

		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static bool changed { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static GUISkin skin
		{
			get
			{
				if (s_skin == null) s_skin = new GUISkin();
				return s_skin;
			}
			set { s_skin = value; }
		}

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }

		public static bool Button(Rect position, string text) { return Drawn(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Drawn(text); }
		public static bool Button(Rect position, GUIContent content) { return Drawn(content == null ? null : content.text); }

		/// <summary>The host's click: the next button drawn with this caption in the coming frame reports a press.</summary>
		public static void Click(string caption)
		{
			s_clicks.Add(caption);
		}

		/// <summary>A button drawn: its caption is kept; true once for a click on it.</summary>
		internal static bool Drawn(string caption)
		{
			if (caption == null)
				return false;
			s_drawn.Add(caption);
			return s_clicks.Remove(caption);
		}

		/// <summary>Called by the frame loop around the OnGUI calls: clicks not drawn are lost.</summary>
		internal static void BeginFrame()
		{
			s_drawn.Clear();
		}

		internal static void EndFrame()
		{
			drawnButtons = s_drawn.ToArray();
			s_clicks.Clear();
		}

		public static void BeginGroup(Rect position)
		{
			s_groups.Push(position);
		}

		public static void EndGroup()
		{
			if (s_groups.Count > 0) s_groups.Pop();
		}
	}
}
