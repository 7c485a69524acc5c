// Stand-in for the Unity engine's DepthTextureMode: which depth textures a camera makes.
namespace UnityEngine
{
	[System.Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2
	}
}
