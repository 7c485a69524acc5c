// Stand-in for the Unity engine's GUIStyle: the look of an immediate-mode GUI element, kept only.
namespace UnityEngine
{
	/// <summary>
	/// Holds style settings only; nothing is measured or drawn. The copy constructor builds new
	/// state objects that share their background textures, and none builds a fresh style on each
	/// read.
	/// </summary>
	public class GUIStyle
	{
		public string name { get; set; } = string.Empty;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public FontStyle fontStyle { get; set; } = FontStyle.Normal;
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public bool stretchWidth { get; set; } = true;
		public bool stretchHeight { get; set; }

		public GUIStyle()
		{
		}

		/// <summary>A copy of the other style's settings.</summary>
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
			active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
			alignment = other.alignment;
			fontStyle = other.fontStyle;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			richText = other.richText;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
		}

		public static GUIStyle none
		{
			get { return new GUIStyle { name = "none" }; }
		}
	}
}
