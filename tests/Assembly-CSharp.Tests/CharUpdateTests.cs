using System.Collections;
using UnityEngine;
using Xunit;

// The character screen (UICharUpdate): the town HUD's character button opens it; it shows the role's
// level, VIP and power score, the star map button unlocks at level 10 and marks an empty socket,
// and the star map opened from it goes back to it when closed; the role as the edge stand-in gives it.
public class CharUpdateTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static UICharUpdate s_char;
	static UIConstellation s_stars;

	/// <summary>The town (the host's character and star map screens) for a warrior of that level.</summary>
	static void Town(int level, string starmap)
	{
		ConstellationTests.Role(level, starmap, new[] { "10:c_red_1:1" },
			"{\"nickname\":\"Aria\",\"vip\":1,\"bagsize\":40}");
		s_char = EconomyKit.Screen<UICharUpdate>("UICharUpdate");
		s_stars = EconomyKit.Screen<UIConstellation>("UIConstellation");
		EngineHost.Step(0.02f);
	}

	static void Run(System.Action test)
	{
		QualityConfig quality = GraphicQualityManager.qualityConfig;
		GraphicQualityManager.qualityConfig = ScriptableObject.CreateInstance<QualityConfig>();
		GraphicQualityManager.qualityConfig._isPostEffect = false;
		try
		{
			test();
		}
		finally
		{
			GraphicQualityManager.qualityConfig = quality;
		}
	}

	/// <summary>The HUD's button handler, as its button calls it (the HUD itself is not built open here).</summary>
	static void Hud(string button)
	{
		UITownHUD hud = UIManager.Instance._uiNodeRoot.FindChild("TownHUD").GetComponent<UITownHUD>();
		typeof(UITownHUD).GetMethod(button, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(hud, null);
		EngineHost.Step(0.02f);
	}

	[Fact]
	public void TheCharacterScreenShowsTheRoleAndOpensTheStarMapThatReturnsToIt()
	{
		Run(() =>
		{
			Town(12, "{\"Starmap_1\":{}}");
			Hud("Message_charinfo_button");
			Assert.Equal("UICharUpdate", UIManager.Instance.CurrentOpenNodeName);
			Assert.Equal("Aria", s_char._nickName.text);
			Assert.Equal("LV.12", s_char._level.text);
			Assert.Equal("VIP 1", s_char._vip.text);
			// The role's power score: its worn sword's.
			Assert.Equal("100", s_char._ps.text);
			Assert.True(s_char._constellationButton.isEnabled);
			Assert.False(s_char._constellationUnlockTip.gameObject.activeSelf);
			// Starmap_1's attack socket is open and empty.
			Assert.True(s_char._constellationTip.activeSelf);

			s_char.SendMessage("Message_constellation_button");
			EngineHost.Step(0.02f);
			EngineHost.Step(0.02f);
			Assert.Equal("UIConstellation", UIManager.Instance.CurrentOpenNodeName);
			Assert.False(s_char.gameObject.activeSelf);
			s_stars.SendMessage("Message_CloseButton");
			Assert.True(s_char.gameObject.activeSelf);
			Assert.False(s_stars.gameObject.activeSelf);
			Assert.Null(EngineHost.LastException);
		});
	}

	// Below level 10 the star map button is off and says at which level it opens; a filled socket
	// and a locked constellation leave nothing to mark.
	[Fact]
	public void BelowLevelTenTheStarMapIsLockedWithItsUnlockLevel()
	{
		Run(() =>
		{
			Town(9, "{\"Starmap_1\":{\"SocketType1\":\"c_red_1\"}}");
			Hud("Message_charinfo_button");
			Assert.False(s_char._constellationButton.isEnabled);
			Assert.True(s_char._constellationUnlockTip.gameObject.activeSelf);
			Assert.False(s_char._constellationTip.activeSelf);
			Assert.Null(EngineHost.LastException);
		});
	}
}
