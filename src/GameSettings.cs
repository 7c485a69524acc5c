using UnityEngine;

/// <summary>
/// Settings that depend on the device: the graphics level it can carry (from its memory), the
/// quality config of that level, and whether it is an iPhone/iPod touch (or an iPad 2).
/// </summary>
public class GameSettings : SingletonPtr<GameSettings>
{
	/// <summary>
	/// Per-level quality configs, indexed by GraphicsQuality.
	/// </summary>
	public class LODConfig
	{
		private QualityConfig[] _configs;

		/// <summary>
		/// Low below 1 GB of memory, MID below 2 GB, else Normal; the editor is always Normal.
		/// </summary>
		public int GetDeviceLevel()
		{
			if (Application.isEditor)
			{
				return (int)GraphicsQuality.Normal;
			}
			int memory = SystemInfo.systemMemorySize;
			if (memory < 1024)
			{
				return (int)GraphicsQuality.Low;
			}
			if (memory < 2048)
			{
				return (int)GraphicsQuality.MID;
			}
			return (int)GraphicsQuality.Normal;
		}

		public QualityConfig GetQualityConfig()
		{
			if (_configs == null)
			{
				_configs = new QualityConfig[]
				{
					NewConfig((int)GraphicsQuality.Low, false, false, false, false, false, 512),
					NewConfig((int)GraphicsQuality.MID, true, false, true, true, false, 512),
					NewConfig((int)GraphicsQuality.Normal, true, true, true, true, true, 1024),
				};
			}
			return _configs[Mathf.Clamp(GetDeviceLevel(), 0, _configs.Length - 1)];
		}

		private static QualityConfig NewConfig(int lodLevel, bool postEffect, bool bloom, bool blur, bool shadow, bool shadowScene, int shadowMapSize)
		{
#if UNITY_EDITOR
			QualityConfig config = ScriptableObject.CreateInstance<QualityConfig>();
#else
			QualityConfig config = new QualityConfig();
#endif
			config._lodLevel = lodLevel;
			config._targetFps = 30;
			config._isPostEffect = postEffect;
			config._isBloomEnabled = bloom;
			config._isBlurEnabled = blur;
			config._isShadowEnabled = shadow;
			config._isShadowSceneInteractiveEnabled = shadowScene;
			config._ShadowMapSize = shadowMapSize;
			return config;
		}
	}

	private LODConfig _lodSettings = new LODConfig();

	public LODConfig LODSettings
	{
		get { return _lodSettings; }
	}

	/// <summary>
	/// Puts every shader at its highest LOD (see GraphicQualityManager.SetGraphicLOD).
	/// </summary>
	public bool DebugShader { get; set; }

	/// <summary>
	/// True on an iPhone or an iPod touch.
	/// </summary>
	public bool IsIphoneOrTouch()
	{
		string generation = iPhone.generation.ToString();
		return generation.StartsWith("iPhone") || generation.StartsWith("iPodTouch");
	}

	/// <summary>
	/// True on an iPhone, an iPod touch or an iPad 2.
	/// </summary>
	public bool IsIphoneOrTouchOrPad2()
	{
		return IsIphoneOrTouch() || iPhone.generation.ToString().StartsWith("iPad2");
	}
}
