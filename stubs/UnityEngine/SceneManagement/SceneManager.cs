// Stand-in for UnityEngine.SceneManagement.SceneManager (the Unity engine is not rebuilt): the newer
// name of Application.LoadLevel.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Application.LoadLevel(sceneName);
		}
	}
}
