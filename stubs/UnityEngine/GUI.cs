// Stand-in for the Unity engine's GUI (immediate mode): there is no screen and no pointer, so buttons
// report no press and fields return the text they were given. Colours, skin and groups are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		private static GUISkin s_skin;
		private static readonly Stack<Rect> s_groups = new Stack<Rect>();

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

		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static bool Button(Rect position, GUIContent content) { return false; }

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
