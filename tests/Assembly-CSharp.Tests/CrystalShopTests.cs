using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The crystal shop: the crystals of one socket type from the shipped shop table (ConstellationShopData), each with its price, the
// VIP level it needs and how many the bag holds; a purchase (store.buy_gem) is checked against the
// VIP level and HC first, and its reply (from the edge stand-in) refreshes the counts.
public class CrystalShopTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static UICrystalShop s_shop;

	static void Scene(int vip, int hc)
	{
		InventoryTests.InventoryScene("{\"hc\":" + hc + ",\"vip\":" + vip + ",\"bagsize\":40}");
		s_shop = EconomyKit.Screen<UICrystalShop>("UICrystalShop");
	}

	static List<string> Shown()
	{
		List<string> rows = new List<string>();
		foreach (UICrystalShopItem item in s_shop.GetComponentsInChildren<UICrystalShopItem>(false))
			rows.Add(item.name + " " + item.transform.FindChild("OwnedCountLabel").GetComponent<UILabel>().text + " " +
				item.transform.FindChild("PurchaseButton/PriceLabel").GetComponent<UILabel>().text);
		return rows;
	}

	[Fact]
	public void TheCrystalShopSellsTheSocketsCrystalsAndCountsThePurchase()
	{
		Scene(0, 50);
		UICrystalShop.OpenNodeForType(2);
		Assert.Equal(new List<string> { "c_red_1 IDS_OWNED_COUNT 20", "c_red_2 IDS_OWNED_COUNT 45" }, Shown());

		s_shop.PurchaseButtonClicked(s_shop.transform.FindChild("ScrollView/ItemsTable/c_red_1").gameObject);
		Assert.Equal("c_red_1", Assert.Single(EconomyKit.Requests("store.buy_gem"))["gem_id"]);
		Assert.Equal(30, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal(1, new InventoryStorage(RoleInfo.ItemTypes.Crystal).GetCrystal("c_red_1").count);
	}

	[Fact]
	public void ACrystalAboveTheVIPLevelOrTheHcIsNotBought()
	{
		Scene(1, 50);
		UICrystalShop.OpenNodeForType(2);
		s_shop.PurchaseButtonClicked(s_shop.transform.FindChild("ScrollView/ItemsTable/c_red_2").gameObject);
		Assert.Empty(EconomyKit.Requests("store.buy_gem"));
		Assert.Equal(new List<string> { "IDS_LEVEL_UP_VIP_BUY_CRYSTAL" }, EconomyKit.Boxes());
		// OK there shows the VIP level the crystal needs.
		((UIMessageBox)Object.FindObjectOfType(typeof(UIMessageBox))).OnClickOK();
		UIVIP vip = (UIVIP)Object.FindObjectOfType(typeof(UIVIP));
		Assert.True(vip.gameObject.activeSelf);
		Assert.Equal("VIP 2", vip.transform.FindChild("Page/TitleLabel").GetComponent<UILabel>().text);

		EconomyKit.Restate("{\"hc\":44,\"vip\":2}");
		UICrystalShop.OpenNodeForType(2);
		s_shop.PurchaseButtonClicked(s_shop.transform.FindChild("ScrollView/ItemsTable/c_red_2").gameObject);
		Assert.Empty(EconomyKit.Requests("store.buy_gem"));
		Assert.Equal(new List<string> { "IDS_HC_NOT_ENOUGH" }, EconomyKit.Boxes());
	}
}
