using System.Collections.Generic;
using UnityEngine;
using Xunit;

// VIP: the levels, their HC thresholds and benefits come from the VIP table (VIPManager, the shipped
// VIPData); the host's VIP screen shows the player's progress and each level's benefits against the level below; the bag's
// VIP button points at the next level that enlarges the bag.
public class VIPTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static UIVIP s_vip;

	// A player of the VIP level who has paid totalIap, with the host's VIP screen and bag (the shipped
	// VIPData: bag 60, 80, 80, 100; friends 30 up to 40 at VIP 3; auto combat from VIP 2).
	static void Scene(int vip, int totalIap)
	{
		EconomyKit.Start();
		EconomyKit.SignIn("{\"hc\":50,\"vip\":" + vip + ",\"total_iap\":" + totalIap + ",\"bagsize\":40}");
		s_vip = EconomyKit.Screen<UIVIP>("UIVIP");
	}

	/// <summary>The component at the path under the host's bag.</summary>
	static T Bag<T>(string path) where T : Component
	{
		return EconomyKit.Screen<UIInventory>("UIInventory").transform.FindChild(path).GetComponent<T>();
	}

	static string Text(string path)
	{
		return s_vip.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	static List<string> Benefits()
	{
		List<string> rows = new List<string>();
		foreach (Transform row in s_vip.transform.FindChild("Page/ScrollView/Table"))
			if (row.gameObject.activeSelf)
				rows.Add(row.FindChild("Label").GetComponent<UILabel>().text + (row.FindChild("NewSprite").gameObject.activeSelf ? " (new)" : ""));
		return rows;
	}

	[Fact]
	public void TheVIPScreenShowsTheProgressAndWhatEachLevelAdds()
	{
		Scene(1, 160);
		UIManager.Instance.OpenNodeOnTop("UIVIP");
		Assert.Equal("VIP 1", Text("Top/VipLevelLabel"));
		// VIP 2 costs the shipped HC.
		int cost = GameTables.Number("VIPData", "2", "HCCost");
		Assert.Equal(160f / cost, s_vip.transform.FindChild("Top/ProgressBar").GetComponent<UIProgressBar>().value, 3);
		// The program ships no texts for the VIP screen: its labels show their keys.
		Assert.Equal("IDS_VIP_TIPS", Text("Top/TipsLabel"));

		// The next level's page: only what changed from level 1, the new benefit first.
		Assert.Equal("VIP 2", Text("Page/TitleLabel"));
		Assert.Equal(cost.ToString(), Text("Page/CostLabel"));
		Assert.Equal(new List<string> { "IDS_VIP_AUTOCOMBAT (new)" }, Benefits());
		Assert.True(s_vip.transform.FindChild("Page/PreviousTip").gameObject.activeSelf);

		s_vip.SendMessage("Message_button_right");
		Assert.Equal(new List<string> { "IDS_VIP_MAX_INVENTORY", "IDS_VIP_MAX_FRIEND" }, Benefits());
		Assert.False(s_vip.transform.FindChild("Page/button_right").GetComponent<UIButton>().isEnabled);
		s_vip.SendMessage("Message_button_left");
		s_vip.SendMessage("Message_button_left");
		Assert.Equal("VIP 1", Text("Page/TitleLabel"));
		Assert.Equal(new List<string> { "IDS_VIP_MAX_INVENTORY" }, Benefits());
		Assert.False(s_vip.transform.FindChild("Page/button_left").GetComponent<UIButton>().isEnabled);
	}

	// The bag's VIP button: shown while a higher level enlarges the bag, it names the first such level
	// (skipping levels with the same bag) and opens the VIP screen on it.
	[Fact]
	public void TheBagsVIPButtonLeadsToTheFirstLevelWithABiggerBag()
	{
		Scene(1, 160);
		UIManager.Instance.OpenUINode("UIInventory");
		Assert.True(Bag<UIButton>("Package/VIPButton").gameObject.activeSelf);
		UIInventory inventory = (UIInventory)Object.FindObjectOfType(typeof(UIInventory));
		inventory.Message(Bag<UIButton>("Package/VIPButton").gameObject);
		UICheckVIPPanel check = Bag<UICheckVIPPanel>("CheckVIPPanel");
		Assert.True(check.gameObject.activeSelf);
		Assert.Equal("VIP3: IDS_VIP_MAX_INVENTORY", check.contentLabel.text);

		check.CheckButtonClicked();
		Assert.False(check.gameObject.activeSelf);
		Assert.True(s_vip.gameObject.activeSelf);
		Assert.Equal("VIP 3", Text("Page/TitleLabel"));

		// At the level with the biggest bag there is no button.
		EconomyKit.Restate("{\"vip\":3,\"total_iap\":700}");
		UIManager.Instance.OpenUINode("UIInventory");
		Assert.False(Bag<UIButton>("Package/VIPButton").gameObject.activeSelf);
	}
}
