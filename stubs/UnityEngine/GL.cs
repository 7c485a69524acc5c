// Stand-in for the Unity engine's GL: the viewport is kept; Clear fills the active RenderTexture.
namespace UnityEngine
{
	public static class GL
	{
		/// <summary>The last viewport set, in pixels.</summary>
		public static Rect viewport { get; private set; }

		public static void Viewport(Rect pixelRect)
		{
			viewport = pixelRect;
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor && RenderTexture.active != null) RenderTexture.active.Fill(backgroundColor);
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
		{
			Clear(clearDepth, clearColor, backgroundColor);
		}
	}
}
