using System;
using System.IO;
using UnityEngine;
using Xunit;

// Settings: the town HUD's settings menu turns music and sound effects on and off (kept in
// PlayerPrefs, so they outlive a restart); the graphics quality follows the device.
public class SettingsTests : IDisposable
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "boot-settings-" + Guid.NewGuid().ToString("N"));

	public SettingsTests()
	{
		EngineHost.Reset();
		Application.persistentDataPath = _folder;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		GameSettings.Instance.DebugShader = false;
		if (Directory.Exists(_folder))
			Directory.Delete(_folder, true);
	}

	static void Managers()
	{
		EngineHost.BeginBuild();
		new GameObject("GlobalManager").AddComponent<GlobalManager>()._managerNames = new[] { "PlayerAccountManager", "UIChatManager", "SoundManager" };
		EngineHost.EndBuild();
	}

	/// <summary>The host's UI root; its town HUD, shown.</summary>
	static UITownHUD TownHUD()
	{
		EngineHost.BeginBuild();
		Transform nodes = Host.Scenes.BuildUIRoot();
		EngineHost.EndBuild();
		UITownHUD hud = nodes.Find("TownHUD").GetComponent<UITownHUD>();
		hud.gameObject.SetActive(true);
		return hud;
	}

	[Fact]
	public void TheSettingsMenuTurnsMusicAndSoundOffForGood()
	{
		Managers();
		UITownHUD hud = TownHUD();
		hud.SendMessage("Message_setting_button");
		Assert.True(hud._settingMenu.activeSelf);
		Assert.Equal(Localization.instance.Get("IDS_GAMEPAUSE_MUSIC_ON"), hud._bgmLabel.text);

		hud.SendMessage("Message_bgm_button");
		hud.SendMessage("Message_sfx_button");
		Assert.Equal(Localization.instance.Get("IDS_GAMEPAUSE_MUSIC_OFF"), hud._bgmLabel.text);
		Assert.Equal(Localization.instance.Get("IDS_GAMEPAUSE_SOUNDFX_OFF"), hud._sfxLabel.text);

		// Next start: the menu shows the choices made before.
		EngineHost.Reset();
		Managers();
		hud = TownHUD();
		hud.SendMessage("Message_setting_button");
		Assert.False(SoundManager.Instance.EnableBGM);
		Assert.Equal(Localization.instance.Get("IDS_GAMEPAUSE_SOUNDFX_OFF"), hud._sfxLabel.text);
	}

	[Fact]
	public void GraphicsQualityFollowsTheDeviceAndTheShaderDebugSwitch()
	{
		// This machine has well over 2 GB of memory: the Normal level.
		GraphicQualityManager.InitQualitySettings();
		Assert.Equal(GraphicsQuality.Normal, GraphicQualityManager.graphicQuality);
		Assert.Equal((int)GraphicsQuality.Normal, QualitySettings.GetQualityLevel());
		Assert.Equal(350, Shader.globalMaximumLOD);
		Assert.Equal(30, Application.targetFrameRate);
		Assert.True(GraphicQualityManager.qualityConfig._isShadowSceneInteractiveEnabled);

		GameSettings.Instance.DebugShader = true;
		GraphicQualityManager.SetGraphicLOD((int)GraphicsQuality.Low);
		Assert.Equal(GraphicsQuality.Low, GraphicQualityManager.graphicQuality);
		Assert.Equal(650, Shader.globalMaximumLOD);
	}
}
