// Stand-in for the Unity engine's GUISkin: the styles of the immediate-mode GUI, found by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUISkin : Object
	{
		private readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>(System.StringComparer.OrdinalIgnoreCase);

		public GUISkin()
		{
			foreach (string styleName in new[] { "box", "button", "label", "textField", "textArea", "toggle", "window", "scrollView" })
				_styles[styleName] = new GUIStyle { name = styleName };
		}

		public GUIStyle box { get { return GetStyle("box"); } }
		public GUIStyle button { get { return GetStyle("button"); } }
		public GUIStyle label { get { return GetStyle("label"); } }
		public GUIStyle textField { get { return GetStyle("textField"); } }
		public GUIStyle textArea { get { return GetStyle("textArea"); } }
		public GUIStyle toggle { get { return GetStyle("toggle"); } }
		public GUIStyle window { get { return GetStyle("window"); } }

		/// <summary>The style of that name (case ignored); an unknown name gets a new empty style.</summary>
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle style;
			if (!_styles.TryGetValue(styleName ?? string.Empty, out style))
			{
				style = new GUIStyle { name = styleName };
				_styles[styleName ?? string.Empty] = style;
			}
			return style;
		}
	}
}
