// Stand-in for the Unity engine's GUIStyleState: background and text colour of one state of a style.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}
}
