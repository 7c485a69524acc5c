// Stand-in for the Unity engine's Texture2D: a grid of pixels kept in memory (no GPU upload). Pixels can
// be read while the texture is readable; Apply(.., true) makes it unreadable, as in Unity.
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color[] _pixels;
		private bool _readable = true;

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = Math.Max(0, width);
			_height = Math.Max(0, height);
			this.format = format;
			mipmapCount = mipmap ? MipCount(_width, _height) : 1;
			_pixels = new Color[_width * _height];
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = new Color(1f, 1f, 1f, 1f);
			name = string.Empty;
		}

		private static int MipCount(int w, int h)
		{
			int count = 1;
			int size = Math.Max(w, h);
			while (size > 1)
			{
				size >>= 1;
				count++;
			}
			return count;
		}

		public bool isReadable
		{
			get { return _readable; }
		}

		private void CheckReadable()
		{
			if (!_readable)
				throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
		}

		public Color GetPixel(int x, int y)
		{
			CheckReadable();
			if (_width == 0 || _height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, _width - 1);
			y = Mathf.Clamp(y, 0, _height - 1);
			return _pixels[y * _width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			CheckReadable();
			if (x < 0 || y < 0 || x >= _width || y >= _height) return;
			_pixels[y * _width + x] = color;
		}

		/// <summary>All pixels, row by row from the bottom.</summary>
		public Color[] GetPixels()
		{
			CheckReadable();
			return (Color[])_pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			CheckReadable();
			if (colors == null || colors.Length < _pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, _pixels, _pixels.Length);
		}

		/// <summary>Nothing to upload; makeNoLongerReadable drops script access to the pixels.</summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			// updateMipmaps is ignored because this stub keeps no mip levels, whereas Unity
			// rebuilds the smaller mip levels from the full-size pixels when it is true.
			CheckReadable();
			if (makeNoLongerReadable) _readable = false;
		}

		public void Apply()
		{
			Apply(true, false);
		}

		/// <summary>Marks the texture as compressed (DXT1 or DXT5 by alpha); pixels are kept as they are.</summary>
		public void Compress(bool highQuality)
		{
			bool hasAlpha = format == TextureFormat.ARGB32 || format == TextureFormat.RGBA32 || format == TextureFormat.BGRA32
				|| format == TextureFormat.ARGB4444 || format == TextureFormat.RGBA4444 || format == TextureFormat.Alpha8;
			format = hasAlpha ? TextureFormat.DXT5 : TextureFormat.DXT1;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			_width = Math.Max(0, width);
			_height = Math.Max(0, height);
			this.format = format;
			mipmapCount = hasMipMap ? MipCount(_width, _height) : 1;
			_pixels = new Color[_width * _height];
			return true;
		}

		public bool Resize(int width, int height)
		{
			return Resize(width, height, format, mipmapCount > 1);
		}

		/// <summary>Copies pixels of the active RenderTexture (or a blank screen) into this texture at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			// recalculateMipMaps has no effect in this stub, which keeps no mip levels; in Unity
			// it asks for them to be rebuilt.
			CheckReadable();
			RenderTexture rt = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y;
			for (int j = 0; j < (int)source.height; j++)
			{
				for (int i = 0; i < (int)source.width; i++)
				{
					Color c = rt != null ? rt.GetPixel(sx + i, sy + j) : Color.black;
					SetPixel(destX + i, destY + j, c);
				}
			}
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		/// <summary>
		/// Packs the textures into this one (shelf by shelf, tallest first), halving them all until they fit
		/// in maximumAtlasSize; returns each one's rect in UV space (zero for a null texture).
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int n = textures != null ? textures.Length : 0;
			Rect[] uvs = new Rect[n];
			if (n == 0)
			{
				Resize(0, 0);
				return uvs;
			}
			int[] order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			Array.Sort(order, (a, b) => Height(textures[b]).CompareTo(Height(textures[a])));
			int scaleDiv = 1;
			int[] px = new int[n], py = new int[n], pw = new int[n], ph = new int[n];
			int atlasW, atlasH;
			while (true)
			{
				for (int i = 0; i < n; i++)
				{
					pw[i] = Math.Max(textures[i] == null ? 0 : 1, Width(textures[i]) / scaleDiv);
					ph[i] = Math.Max(textures[i] == null ? 0 : 1, Height(textures[i]) / scaleDiv);
				}
				if (TryShelfPack(order, pw, ph, padding, maximumAtlasSize, px, py, out atlasW, out atlasH)) break;
				if (scaleDiv > maximumAtlasSize) break;
				scaleDiv *= 2;
			}
			Resize(Mathf.NextPowerOfTwo(Math.Max(1, atlasW)), Mathf.NextPowerOfTwo(Math.Max(1, atlasH)));
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Color.clear;
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i];
				if (t == null || pw[i] == 0 || ph[i] == 0) continue;
				if (t._readable)
				{
					for (int y = 0; y < ph[i]; y++)
					{
						for (int x = 0; x < pw[i]; x++)
						{
							_pixels[(py[i] + y) * _width + px[i] + x] = t._pixels[Math.Min(t._height - 1, y * scaleDiv) * t._width + Math.Min(t._width - 1, x * scaleDiv)];
						}
					}
				}
				uvs[i] = new Rect((float)px[i] / _width, (float)py[i] / _height, (float)pw[i] / _width, (float)ph[i] / _height);
			}
			return uvs;
		}

		private static int Width(Texture2D t) { return t == null ? 0 : t._width; }
		private static int Height(Texture2D t) { return t == null ? 0 : t._height; }

		private static bool TryShelfPack(int[] order, int[] w, int[] h, int padding, int max, int[] px, int[] py, out int usedW, out int usedH)
		{
			int x = 0, y = 0, shelfH = 0;
			usedW = 0;
			usedH = 0;
			foreach (int i in order)
			{
				if (w[i] == 0 || h[i] == 0) continue;
				if (w[i] > max || h[i] > max) return false;
				if (x > 0 && x + w[i] > max)
				{
					y += shelfH + padding;
					x = 0;
					shelfH = 0;
				}
				if (y + h[i] > max) return false;
				px[i] = x;
				py[i] = y;
				x += w[i] + padding;
				shelfH = Math.Max(shelfH, h[i]);
				usedW = Math.Max(usedW, px[i] + w[i]);
				usedH = Math.Max(usedH, py[i] + h[i]);
			}
			return true;
		}
	}
}
