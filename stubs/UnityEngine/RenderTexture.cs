// Stand-in for the Unity engine's RenderTexture: a target texture with a pixel buffer that GL.Clear fills
// and Graphics.Blit copies into (shaders do not run), the active target, and a pool of temporaries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> s_pool = new List<RenderTexture>();

		private Color[] _pixels;
		private bool _created;
		internal bool _inUseTemporary;

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool generateMips { get; set; } = true;

		/// <summary>The current render target; null is the screen.</summary>
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			_width = width;
			_height = height;
			this.depth = depth;
			this.format = format;
			name = string.Empty;
		}

		public override int width
		{
			get { return _width; }
			set
			{
				_width = value;
				_pixels = null;
			}
		}

		public override int height
		{
			get { return _height; }
			set
			{
				_height = value;
				_pixels = null;
			}
		}

		/// <summary>The contents become undefined; here they are dropped.</summary>
		public void DiscardContents()
		{
			_pixels = null;
		}

		private void EnsurePixels()
		{
			int count = Math.Max(0, _width) * Math.Max(0, _height);
			if (_pixels == null || _pixels.Length != count) _pixels = new Color[count];
		}

		internal Color GetPixel(int x, int y)
		{
			if (_pixels == null || _width <= 0 || _height <= 0) return Color.clear;
			x = Mathf.Clamp(x, 0, _width - 1);
			y = Mathf.Clamp(y, 0, _height - 1);
			return _pixels[y * _width + x];
		}

		internal void Fill(Color color)
		{
			EnsurePixels();
			_created = true;
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = color;
		}

		/// <summary>Nearest-pixel copy of a source (Texture2D or RenderTexture) scaled to this size.</summary>
		internal void CopyFrom(Texture source)
		{
			RenderTexture rt = source as RenderTexture;
			_created = true;
			// a source without contents leaves none here (reads give clear, as a copy of it would)
			if (rt != null && rt._pixels == null)
			{
				_pixels = null;
				return;
			}
			EnsurePixels();
			if (source == null || source.width <= 0 || source.height <= 0) return;
			Texture2D tex = source as Texture2D;
			if (tex != null && !tex.isReadable) return;
			Color[] copy = rt == this ? (Color[])_pixels.Clone() : null;
			for (int y = 0; y < _height; y++)
			{
				int sy = y * source.height / _height;
				for (int x = 0; x < _width; x++)
				{
					int sx = x * source.width / _width;
					Color c;
					if (copy != null) c = copy[sy * _width + sx];
					else if (rt != null) c = rt.GetPixel(sx, sy);
					else c = tex.GetPixel(sx, sy);
					_pixels[y * _width + x] = c;
				}
			}
		}

		/// <summary>A pooled texture of that size and format, reused after ReleaseTemporary.</summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			foreach (RenderTexture rt in s_pool)
			{
				if (!rt._inUseTemporary && rt._width == width && rt._height == height && rt.depth == depthBuffer && rt.format == format)
				{
					rt._inUseTemporary = true;
					return rt;
				}
			}
			RenderTexture created = new RenderTexture(width, height, depthBuffer, format);
			created.name = "TempBuffer " + s_pool.Count;
			created._inUseTemporary = true;
			s_pool.Add(created);
			return created;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp == null) return;
			temp._inUseTemporary = false;
		}
	}
}
