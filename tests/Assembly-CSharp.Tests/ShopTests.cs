using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The shop, on the host's screens and the shipped tables: HC traded for SC and for energy, AP refilled
// (from the currency bar), and in-app purchases (the store stand-in answers
// unpaid; a test's own store stands in for one that completes a purchase), answered by the edge stand-in.
public class ShopTests : System.IDisposable
{
	public void Dispose()
	{
		EconomyKit.End();
	}

	static UIHCExchangeSC s_exchange;

	// The host's exchange screen for a player of level 1 (the shipped tables: 1000 coins a trade, the
	// n-th trade of the day 10, 20, 40 ... HC) who has made usedTrades of the day's trades.
	static void ExchangeScene(int hc, int usedTrades, int maxTrades)
	{
		EconomyKit.Start();
		EconomyKit.SignIn("{\"hc\":" + hc + ",\"vip\":1,\"max_buy_sc_times\":" + maxTrades + "}",
			"{\"role_info\":{\"sc\":100,\"sc_info\":{\"last_update\":" + System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"times\":" + usedTrades + "}}}");
		s_exchange = EconomyKit.Screen<UIHCExchangeSC>("UIHCExchangeSC");
	}

	static string Text(string path)
	{
		return s_exchange.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void ExchangeScreenTradesHcForTheLevelsSc()
	{
		ExchangeScene(100, 1, 4);
		UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
		Assert.Equal("20", Text("FrameBG/ContentBG/HC/Count/CountLabel"));
		Assert.Equal("1000", Text("FrameBG/ContentBG/SC/Count/CountLabel"));
		Assert.EndsWith("3/4", Text("FrameBG/BottomPart/ExchangeCountLabel"));

		s_exchange.SendMessage("Message_ExchangeButton");
		EconomyKit.Settle();

		Assert.Equal(80, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal(1100, PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc);
		Assert.True(s_exchange.transform.FindChild("FloatingHintPanel").gameObject.activeSelf);
		Assert.Equal("1000", Text("FloatingHintPanel/Container/SCCountLabel"));
		Assert.Equal("40", Text("FrameBG/ContentBG/HC/Count/CountLabel"));
		Assert.EndsWith("2/4", Text("FrameBG/BottomPart/ExchangeCountLabel"));
	}

	// The screen refuses a trade without the HC or past the day's trades; the server refuses one that
	// the screen allowed when the trades were made meanwhile (on another device).
	[Fact]
	public void ExchangeIsRefusedWithoutHcOrTradesLeft()
	{
		ExchangeScene(19, 1, 4);
		UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
		s_exchange.SendMessage("Message_ExchangeButton");
		Assert.Empty(EconomyKit.Requests("store.buy_sc"));
		Assert.Equal(new List<string> { "IDS_HC_NOT_ENOUGH" }, EconomyKit.Boxes());

		Reopen("{\"hc\":500,\"max_buy_sc_times\":2}", 2);
		Assert.EndsWith("[ff0000]0/2[-]", Text("FrameBG/BottomPart/ExchangeCountLabel"));
		s_exchange.SendMessage("Message_ExchangeButton");
		Assert.Empty(EconomyKit.Requests("store.buy_sc"));
		Assert.Equal(new List<string> { "IDS_MORE_EXCHANGE_VIP_LEVEL" }, EconomyKit.Boxes());

		Reopen("{\"hc\":100,\"max_buy_sc_times\":4}", 0);
		EconomyKit.Profile()["role_info"]["sc_info"]["times"] = 4;
		s_exchange.SendMessage("Message_ExchangeButton");
		EconomyKit.Settle();
		Assert.Equal(100, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.False(s_exchange.transform.FindChild("FloatingHintPanel").gameObject.activeSelf);
		Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
	}

	/// <summary>The exchange screen opened again for the account and the day's trades made as given.</summary>
	static void Reopen(string account, int usedTrades)
	{
		UIManager.Instance.CloseTopNode("UIHCExchangeSC");
		EconomyKit.Restate(account, "{\"role_info\":{\"sc_info\":{\"times\":" + usedTrades + "}}}");
		UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
	}

	/// <summary>The player taps the object at the path below the UI's node root; the replies are handled.</summary>
	static void Tap(string path)
	{
		LoginWorld.Tap(UIManager.Instance._uiNodeRoot, path);
		EconomyKit.Settle();
	}

	// The currency bar's stamina button asks for the day's energy trades (store.refresh_energy_info) and
	// opens the trade of HC for the level's energy (store.buy_energy, the shipped tables: 10 HC for 30 at
	// level 1); a new day's refresh starts the trades again; its AP button refills the AP (store.buy_ap_energy).
	[Fact]
	public void TheBarsButtonsBuyTheLevelsEnergyAndRefillTheAp()
	{
		EconomyKit.Start();
		RoleInfo role = EconomyKit.SignIn("{\"hc\":100,\"max_buy_energy_times\":3}", "{\"energy\":{\"_ap\":2}}");
		// The town opens the bar (LevelManager).
		UIManager.Instance.OpenCurrencyBar();
		Tap("CurrencyBar/AnchorTop/Stamina/AddButton");
		UIHC2Energy energy = EconomyKit.Screen<UIHC2Energy>("UIHC2Energy");
		Assert.True(energy.gameObject.activeSelf);
		Assert.Equal("10", energy.transform.FindChild("FrameBG/ContentBG/HC/Count/CountLabel").GetComponent<UILabel>().text);
		Tap("UIHC2Energy/FrameBG/BottomPart/ExchangeButton");
		Assert.Single(EconomyKit.Requests("store.buy_energy"));
		Assert.Equal(90, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal(60, role.stamina.curCount);
		Assert.Equal(1, role.exchangeToEnergy.exchangedCount);
		Assert.EndsWith("2/3", energy.transform.FindChild("FrameBG/BottomPart/ExchangeCountLabel").GetComponent<UILabel>().text);
		Tap("UIHC2Energy/FrameBG/CloseButton");

		// The next day (the last trade a day ago), the refresh counts none.
		EconomyKit.Profile()["energy"]["buy_energy_info"]["last_update"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400;
		HCExchangeManager.Instance.RefreshEnergyExchInfo(null);
		EconomyKit.Settle();
		Assert.Equal(0, role.exchangeToEnergy.exchangedCount);

		Tap("CurrencyBar/AnchorTop/Ap/AddButton");
		UIHC2AP ap = EconomyKit.Screen<UIHC2AP>("UIHC2AP");
		Assert.Equal("2/5", ap.countLabel.text);
		Tap("UIHC2AP/BuyButton");
		Assert.Single(EconomyKit.Requests("store.buy_ap_energy"));
		Assert.Equal(80, PlayerAccountManager.Instance.accountInfo.HCCount);
		Assert.Equal(5, role.ap.curCount);
		Assert.Equal("5/5", ap.countLabel.text);
		Assert.False(ap.buyButton.isEnabled);
		Assert.Null(EngineHost.LastException);
	}

	// A trade that would take the stamina past the energy limit (PlayerBasicData energy_limit 120) is not
	// sent: the screen asks to close instead.
	[Fact]
	public void NoEnergyTradePastTheEnergyLimit()
	{
		EconomyKit.Start();
		RoleInfo role = EconomyKit.SignIn("{\"hc\":100}", "{\"energy\":{\"_stamina\":91}}");
		UIManager.Instance.OpenNodeOnTop("UIHC2Energy");
		Tap("UIHC2Energy/FrameBG/BottomPart/ExchangeButton");
		Assert.Empty(EconomyKit.Requests("store.buy_energy"));
		Assert.Equal(new List<string> { "IDS_MAX_ENERGY_CAPACITY" }, EconomyKit.Boxes());
		Assert.Equal(91, role.stamina.curCount);
		Assert.Equal(100, PlayerAccountManager.Instance.accountInfo.HCCount);
	}

	// A store that takes the player's money: only this test sets it, in place of the unpaid stand-in.
#pragma warning disable CS0067
	sealed class PaidStore : Zenmetor.IAP.IIAP, Zenmetor.IAP.IIAPProduct
	{
		public event System.Action<bool> onProductsValidated;
		public event System.Action<string> onTransactionCancelled;
		public event System.Action<string, int, string, string> onTransactionCompleted;
		public event System.Action<string, string, int> onTransactionFailed;
		public readonly List<string> Finalized = new List<string>();
		public int Transactions;

		public bool IsEnabled() { return true; }
		public void ValidateProducts(string[] productIds) { }
		public int GetValidatedProductsCount() { return 1; }
		public Zenmetor.IAP.IIAPProduct GetValidatedProduct(string productId) { return this; }
		public void StartProcessing() { }
		public void StartTransaction(string productId, int quantity)
		{
			Transactions++;
			onTransactionCompleted(productId, quantity, "tx-" + Transactions, "receipt-" + Transactions);
		}
		public void FinalizeTransaction(string transactionId) { Finalized.Add(transactionId); }
		public double price { get { return 4.99; } }
		public string currencyCode { get { return "USD"; } }
		public string priceAsString { get { return "$4.99"; } }
	}

#pragma warning restore CS0067

	// A product of the shipped IAPData (60 HC, 60 more on the first purchase).
	const string Product = "com.zenmetor.ewarriors4.hc_60";

	static void StoreScene(Zenmetor.IAP.IIAP store)
	{
		EconomyKit.Start();
		EconomyKit.SignIn("{\"hc\":5,\"vip\":0,\"total_iap\":0}");
		Use(store);
		IAPManager.Instance.ResetManager();
		IAPManager.Instance.Init();
	}

	static void Use(Zenmetor.IAP.IIAP store)
	{
		typeof(IAPUtil).GetField("_iap", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, store);
	}

	// The currency bar's HC button opens the bank with the store's products as the server counts them
	// (iap.get_iap_info); the store stand-in is off, so a product's buy button says so and sells nothing.
	[Fact]
	public void TheBankListsTheProductsAndTheStoreStandInSellsNothing()
	{
		StoreScene(new Zenmetor.IAP.IAPCocoa());
		UIManager.Instance.OpenCurrencyBar();
		Tap("CurrencyBar/AnchorTop/HardCurrency/HardCurrencyButton");
		UIIAP bank = EconomyKit.Screen<UIIAP>("UIIAP");
		Assert.True(bank.gameObject.activeSelf);
		List<string> rows = new List<string>();
		foreach (UIIAPItem row in bank.GetComponentsInChildren<UIIAPItem>())
			rows.Add(row.transform.FindChild("top_bg/label_hc").GetComponent<UILabel>().text);
		Assert.Equal(new List<string> { "60", "330" }, rows);
		IAPData product = EWDataManager.Instance.GetDataFromCache<IAPDataObject>("JsonData/IAPData").GetIapData(Product);
		Assert.Equal(60, product.PrimeHcCount);
		Assert.True(IAPManager.Instance.IsFristBuy());

		LoginWorld.Tap(bank.GetComponentInChildren<UIIAPItem>(), "button_buy");
		Assert.Equal(new List<string> { "IDS_IAP_NOT_TRUN_ON" }, EconomyKit.Boxes());
		Assert.False(IAPManager.Instance.IsInTransctionActive);
		Assert.Empty(EconomyKit.Requests("iap.verify_iap"));
		Assert.Equal(5, PlayerAccountManager.Instance.accountInfo.HCCount);
	}

	// A purchase that a store completes reaches the server, which finds no payment for its receipt (no
	// store here takes money): the client shows the error, grants nothing and keeps the transaction open.
	[Fact]
	public void AReceiptTheServerFindsUnpaidIsRefused()
	{
		PaidStore store = new PaidStore();
		StoreScene(store);
		try
		{
			IAPManager.Instance.BuyProduct(Product);
			Assert.True(IAPManager.Instance.IsInTransctionActive);
			IAPManager.Instance.BuyProduct(Product);
			Assert.Equal(1, store.Transactions);
			Hashtable verify = Assert.Single(EconomyKit.Requests("iap.verify_iap"));
			Assert.Equal("receipt-1", verify["receipt"]);
			Assert.False(IAPManager.Instance.IsInTransctionActive);
			Assert.Equal(5, PlayerAccountManager.Instance.accountInfo.HCCount);
			Assert.Empty(store.Finalized);
			Assert.Equal(new List<string> { "IDS_CGS_ERROR_UNKNOWN" }, EconomyKit.Boxes());
		}
		finally
		{
			Use(new Zenmetor.IAP.IAPCocoa());
		}
	}
}
