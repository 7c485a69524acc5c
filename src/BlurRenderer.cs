/*
 * Blurs a source texture into a render texture that the camera renders into. InitRT stores the
 * source and sizes a temporary render target, then sets it as the camera's target. After each
 * camera render, OnPostRender copies the source into two scratch textures, ping-pongs it through
 * several passes of a four-tap blur material, and writes the result into that target. InitRT must
 * run before the camera renders, and Release or OnDisable hands the texture back.
 */
using UnityEngine;

public class BlurRenderer : MonoBehaviour {
	
	public Shader _blurShader;
	private Material _blurMaterial = null;
	
	/// <summary>
	/// Creates the material from _blurShader on first use. After OnDisable destroys it, Unity's
	/// null check treats it as null, so the next access builds a new one.
	/// </summary>
	protected Material BlurMaterial
	{
		get
		{
			if (_blurMaterial == null)
			{
				_blurMaterial = new Material(_blurShader);
				_blurMaterial.hideFlags = HideFlags.HideAndDontSave; 
			}
			
			return _blurMaterial;
		}
	}

	public Camera _cam;
	
	public int _iterations = 3;
	public float _spread = 0.7f;
	RenderTexture _mainTexture;
	Texture2D _srcTex;
	
	public RenderTexture MainTexture
	{
		get { return _mainTexture; }
	}

	public bool isLoadTextLoad { get; set; }
	
	void Start () {
		if (!SystemInfo.supportsRenderTextures) {
			Debug.LogError("supportsRenderTextures = " + SystemInfo.supportsRenderTextures);
			enabled = false;
			return;
		}
	
	// Disable the image effect if the shader can't
		// run on the users graphics card
		if (!BlurMaterial.shader.isSupported)
		{
			Debug.LogError("blur shader isSupport = " + BlurMaterial.shader.isSupported);
			enabled = false;
		}

	}
	
	void OnDisable() {
		if (MainTexture) {
			Release();
		}
		
		if (_blurMaterial) {
			DestroyImmediate(_blurMaterial);
		}
	}
	
	public void InitRT(Texture2D srcTex) {
		_srcTex = srcTex;
		InitRT(srcTex.width, srcTex.height);
	}
	
	/// <summary>
	/// When the size matches, the current texture is reused and only its contents are discarded. A
	/// different size releases it first and takes a new temporary texture, which is then cleared to
	/// transparent black.
	/// </summary>
	private void InitRT (int width, int height) {
		if (_mainTexture != null) {
			if (_mainTexture.width != width || _mainTexture.height != height) {
				Release();
			} else {
				_mainTexture.DiscardContents();
				return;
			}
		}
		_mainTexture = RenderTexture.GetTemporary(width, height, 0);
		_mainTexture.name = "RT_W"+width+"_H"+height;
		if (_cam.targetTexture) 
		{
			_cam.targetTexture.DiscardContents();
		}
		_cam.targetTexture = _mainTexture;
		_mainTexture.hideFlags = HideFlags.HideAndDontSave;
		Clear();
	}
	
    private void Clear()
    {
        RenderTexture.active = _cam.targetTexture;
        GL.Viewport(new Rect(0, 0, _cam.targetTexture.width, _cam.targetTexture.height));
        GL.Clear(true, true, new Color(0, 0, 0, 0));
    }
	
	public void Release() {
		_cam.targetTexture = null;
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(_mainTexture);
		_mainTexture = null;
		_srcTex = null;
	}
	
	/// <summary>
	/// Samples four diagonal offsets that widen with each pass: with _spread 0.7, pass 0 uses 0.5
	/// and pass 2 uses 1.9.
	/// </summary>
	public void FourTapCone (RenderTexture source, RenderTexture dest, int iteration)
	{
		float off = 0.5f + iteration * _spread;
		Graphics.BlitMultiTap (source, dest, BlurMaterial,
			new Vector2(off,off), 
			new Vector2(-off,off),
			new Vector2(off,-off),
			new Vector2(-off,-off)
		);
	}
	
	void OnPreRender() {
		MainTexture.DiscardContents(); // 加速，防止blit重新把整个RenderTexture读进来
	}
	
	void OnPostRender () {
		
		if (_srcTex == null) {
			Debug.LogError("[BlurRenderer] _srcTex = null");
			return;
		}
		// The passes alternate targets, so an odd count leaves the result in rtTemp2: with 3
		// iterations the passes go 1 to 2, 2 to 1, then 1 to 2. Zero iterations copy the source
		// unchanged.
		_iterations = Mathf.Clamp (_iterations, 0, 15);
		_spread = Mathf.Clamp (_spread, 0.0f, 6.0f);
	    RenderTexture rtTemp1 = RenderTexture.GetTemporary(MainTexture.width,
	            MainTexture.height, 0);
	    RenderTexture rtTemp2 = RenderTexture.GetTemporary(MainTexture.width,
	            MainTexture.height, 0);
	    Graphics.Blit(_srcTex, rtTemp1);
		bool even=true; // 奇偶性
		for(int i = 0 ;i < _iterations;i++){
			if(even){
				FourTapCone(rtTemp1, rtTemp2, i);
			}else{
				FourTapCone(rtTemp2, rtTemp1, i);
			}
			even = !even;
		}
		if(even){
			Graphics.Blit(rtTemp1, MainTexture);
		}else{
			Graphics.Blit(rtTemp2, MainTexture);
		}
	
	    RenderTexture.ReleaseTemporary(rtTemp1);
	    RenderTexture.ReleaseTemporary(rtTemp2);
	}
}
