// Stand-in for the Unity editor's UnityEditor namespace (not rebuilt): QualityConfig imports it
// when the scripts are compiled for the editor, and uses nothing from it.
namespace UnityEditor
{
	public static class EditorApplication
	{
	}
}
