// Stand-in for the Unity engine's Graphics: Blit copies the source's pixels into the destination (the
// material's shader does not run); a null destination is the screen, where nothing is kept.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (dest != null) dest.CopyFrom(source);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			Blit(source, dest);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			Blit(source, dest);
		}

		public static void Blit(Texture source, Material mat)
		{
		}

		public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets)
		{
			Blit(source, dest);
		}
	}
}
