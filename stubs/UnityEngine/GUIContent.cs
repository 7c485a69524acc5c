// Stand-in for the Unity engine's GUIContent: text and image of a GUI element.
namespace UnityEngine
{
	public class GUIContent
	{
		public string text { get; set; } = string.Empty;
		public Texture image { get; set; }

		public GUIContent()
		{
		}

		public static GUIContent none
		{
			get { return new GUIContent(); }
		}
	}
}
