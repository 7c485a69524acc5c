// Stand-in for the Unity engine's GUIContent: text, image and tooltip of a GUI element.
namespace UnityEngine
{
	public class GUIContent
	{
		public string text { get; set; } = string.Empty;
		public Texture image { get; set; }
		public string tooltip { get; set; } = string.Empty;

		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(Texture image)
		{
			this.image = image;
		}

		public GUIContent(string text, string tooltip)
		{
			this.text = text;
			this.tooltip = tooltip;
		}

		public static GUIContent none
		{
			get { return new GUIContent(); }
		}
	}
}
