/// <summary>
/// Makes a copy of an equipment texture for use at runtime. Start caches the BlurRenderer from
/// _cam's GameObject, so it must run before LoadFromTexAsset. LoadFromTexAsset checks graphics
/// quality and LevelManager flags: it either copies pixels directly, optionally at half size, or
/// has BuildTex render through the blur camera and read the result back into a new Texture2D.
/// </summary>
public class EquipTexBuilder : Singleton<EquipTexBuilder>
{
	public UnityEngine.Camera _cam;

	BlurRenderer _blurRenderer;

	public BlurRenderer BRender
	{
		get { return _blurRenderer; }
	}

	public bool IsMipmap { get; set; }

	void Start()
	{
		_blurRenderer = _cam.gameObject.GetComponent<BlurRenderer>();
	}
	

	//缩小原始贴图
	UnityEngine.Texture2D CloneTex(UnityEngine.Texture2D texSrc, bool isCompress, bool isMipMap, bool isDownSize2x = false)
	{
		int times = 1;
		if(isDownSize2x)
		   times = 2;
		
		int width = texSrc.width / times;
		int height = texSrc.height / times;
		var tex = new UnityEngine.Texture2D(width, height, texSrc.format, isMipMap);
		tex.name = texSrc.name + "_clone";
		tex.filterMode = texSrc.filterMode;
		tex.anisoLevel = 0; //关闭各向异性
		
		UnityEngine.Color[] pixels = texSrc.GetPixels();
		UnityEngine.Color[] pixels2 = new UnityEngine.Color[width * height];

		//缩小原始图.  get downsize image
		int y = 0;
		// With times = 2, output row i reads source row 2i and column 2j. A 256x128 source becomes
		// 128x64, and output pixel (1,1) reads source (2,2). Odd sizes drop the last row or
		// column.
		for (int i = 0; i < height; i++)
		{
			int xOffset = 0;
			for (int j = 0; j < width; j++)
			{
				pixels2[width * i + j] = pixels[texSrc.width * y + xOffset];
				xOffset += times;
			}
			y += times;
		} 

		tex.SetPixels(pixels2);
		
		if(isCompress)
		{
			tex.Apply(isMipMap, false);
			tex.Compress(false);
		}

		// Compression runs while the texture is still readable. This final Apply frees the CPU
		// copy, so GetPixels on the result fails afterwards.
		tex.Apply(isMipMap, true); //make this readonly
		return tex;
	}

	UnityEngine.Texture2D BuildTex(UnityEngine.Texture2D srcTex, bool isCompress, bool isMipMap)
	{
		UnityEngine.Texture2D tex = null;
		if(_blurRenderer.enabled && GameSettings.Instance.IsIphoneOrTouchOrPad2())
		{
			_blurRenderer.InitRT(srcTex);
			//这里使用偶数
			_blurRenderer._iterations = 4; //too few iters may introduce burrs on the edge
			_blurRenderer._spread = 0.2f; //how distant to sample. softness of the edge
			tex = RTImage(_cam, isCompress, isMipMap);
		}
		else
		{
			// This fallback ignores isCompress and isMipMap and always builds a compressed copy
			// without mipmaps.
			tex = CloneTex(srcTex, true, false, false);
		}

		tex.name = srcTex.name + "_clone";
		_blurRenderer.Release();

		return tex;
	}

	public UnityEngine.Texture2D LoadFromTexAsset(UnityEngine.Texture2D srcTex)
	{		
		// Low quality also clears LevelManager's IsOpenMip for every later reader of that flag,
		// and it returns a half-size copy.
		if(GraphicQualityManager.graphicQuality == GraphicsQuality.Low)
		{
			LevelManager.Instance.IsOpenMip = false;
			return CloneTex(srcTex, true, false, true);
		}

		if(!LevelManager.Instance.ProcessEquipTex)
		{
			return CloneTex(srcTex, true, LevelManager.Instance.IsOpenMip);
		}

		return BuildTex(srcTex, true, LevelManager.Instance.IsOpenMip);
	}

	public void Release()
	{
		_blurRenderer.Release();
	}

	//convert _cam RenderTexture into Texture2D
	UnityEngine.Texture2D RTImage(UnityEngine.Camera cam, bool isCompress, bool isMipMap) // 將RenderTexture 轉 texture2D
	{
		
		// The active RenderTexture is swapped for the camera's target so ReadPixels reads it, and
		// the previous one is restored afterwards.
		UnityEngine.RenderTexture currentActiveRT = UnityEngine.RenderTexture.active;
		UnityEngine.RenderTexture.active = cam.targetTexture;
		
		cam.Render(); //enable render
		var Image = new UnityEngine.Texture2D(cam.targetTexture.width, cam.targetTexture.height, UnityEngine.TextureFormat.ARGB32, isMipMap);
		Image.anisoLevel = 0;
		
		Image.ReadPixels(new UnityEngine.Rect(0,0,cam.targetTexture.width,cam.targetTexture.height), 0, 0); //render to texture2D through active RenderTexture
		
		if (isCompress)
		{
			Image.Apply(isMipMap,false);
			Image.Compress(false);
		}
		Image.Apply(isMipMap,false);
		
		UnityEngine.RenderTexture.active = currentActiveRT;
		
		return Image;
	}
}
