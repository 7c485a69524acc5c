// The shop's screens, as their prefabs hold them: the trades of HC for energy (UIHC2Energy, the currency
// bar's stamina button) and for coins (UIHCExchangeSC, its coin button), the refills of AP and BP
// (UIHC2AP, UIHC2BP, its AP and BP buttons). Each has the children its code
// finds by path and the buttons named after its messages (UINodeDelegate.Message).
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		public const string IAPItemPath = "Assets/UI/UINodes/UIIAPItem.prefab";

		/// <summary>The shop's screens under the node root.</summary>
		public static void BuildShopScreens(Transform nodes)
		{
			BuildHC2Energy(nodes);
			BuildHCExchangeSC(nodes);
			BuildHC2AP(nodes);
			BuildHC2BP(nodes);
			Resources.RegisterPrefab(IAPItemPath, IAPItemPrefab());
			BuildIAP(nodes);
			BuildVIP(nodes);
			BuildBuyMaterial(nodes);
		}

		/// <summary>A trade of HC for what gain names ("Energy", "SC"): the cost and the gain, the VIP level,
		/// the trades left, the exchange and close buttons, and the hint shown after a trade.</summary>
		static T ExchangeScreen<T>(string name, string gain, Transform nodes) where T : UINodeDelegate
		{
			T screen = Node<T>(name, nodes);
			Transform t = screen.transform;
			foreach (string path in new[] { "FrameBG/ContentBG/HC/Count/CountLabel", "FrameBG/ContentBG/" + gain + "/Count/CountLabel",
				"FrameBG/BottomPart/VIPIcon/VIPLevelLabel", "FrameBG/BottomPart/ExchangeCountLabel", "FrameBG/BottomPart/ExchangeButton/Label" })
				Under<UILabel>(t, path);
			Under(t, "FloatingHintPanel");
			Clickable(t, "FrameBG/BottomPart/ExchangeButton", screen);
			Clickable(t, "FrameBG/CloseButton", screen);
			return screen;
		}

		/// <summary>HC for energy: the level's energy (ExchangeLevelData) for the day's next trade (ExchangeTimesData).</summary>
		public static UIHC2Energy BuildHC2Energy(Transform nodes)
		{
			return ExchangeScreen<UIHC2Energy>("UIHC2Energy", "Energy", nodes);
		}

		/// <summary>A refill of an energy for HC (EnergyData's EnergyHCPrice): the buy button, the close button;
		/// returns a sprite per point of the energy's five.</summary>
		static UISprite[] RefillScreen(UINodeDelegate screen, UIButton buy)
		{
			ScreenButton(buy.gameObject, "BuyButton", screen);
			Clickable(screen.transform, "CloseButton", screen);
			UISprite[] points = new UISprite[5];
			for (int i = 0; i < points.Length; i++)
				points[i] = Under<UISprite>(screen.transform, "Points/Point" + i);
			return points;
		}

		/// <summary>AP refilled for HC (store.buy_ap_energy).</summary>
		public static UIHC2AP BuildHC2AP(Transform nodes)
		{
			UIHC2AP ap = FilledScreen<UIHC2AP>("UIHC2AP", nodes);
			ap.progressSprites = RefillScreen(ap, ap.buyButton);
			return ap;
		}

		/// <summary>BP refilled for HC (store.buy_bp_energy).</summary>
		public static UIHC2BP BuildHC2BP(Transform nodes)
		{
			UIHC2BP bp = FilledScreen<UIHC2BP>("UIHC2BP", nodes);
			bp.stoneSprites = RefillScreen(bp, bp.buyButton);
			return bp;
		}

		/// <summary>HC for coins: the level's coins (ExchangeLevelData) for the day's next trade; the hint shows what a trade gave.</summary>
		public static UIHCExchangeSC BuildHCExchangeSC(Transform nodes)
		{
			UIHCExchangeSC sc = ExchangeScreen<UIHCExchangeSC>("UIHCExchangeSC", "SC", nodes);
			Under<UILabel>(sc.transform, "FloatingHintPanel/Container/SCCountLabel");
			return sc;
		}

		/// <summary>A product of the bank (UIIAPItem): its HC and bonus, icon, price on the buy button, the tips
		/// (limited, first purchase) and the ad board.</summary>
		static GameObject IAPItemPrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("UIIAPItem");
			UIIAPItem item = prefab.AddComponent<UIIAPItem>();
			Transform t = prefab.transform;
			foreach (string path in new[] { "top_bg/label_hc", "top_bg/label_prime_hc", "button_buy/label_real_hc", "node_tips/label_red",
				"node_tips/label_normal", "node_tips/label_sales", "node_1st_tips/label_1st", "node_1st_tips/label_red", "node_1st_tips/normal_label" })
				Under<UILabel>(t, path);
			Under<UITexture>(t, "icon");
			Under(t, "node_tips/red_bg");
			Under<WebTexture>(t, "ad_board");
			Clickable(t, "button_buy", item);
			prefab.AddComponent<UIWidget>().height = 120;
			return prefab;
		}

		/// <summary>The bank: the VIP tips (none below VIP 1), the products' grid in its scroll view, and the
		/// close, VIP benefits and video buttons.</summary>
		public static UIIAP BuildIAP(Transform nodes)
		{
			UIIAP iap = Node<UIIAP>("UIIAP", nodes);
			Transform t = iap.transform;
			iap.gameObject.AddComponent<UIPanel>().depth = 10;
			Under(t, "node_not_vip");
			Under<UILabel>(t, "node_vip/label_vip_title");
			Under<UILabel>(t, "node_vip/label_tips");
			Under<UIProgressBar>(t, "node_vip/progress_bar");
			GameObject scroll = Under(t, "scroll_view");
			scroll.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 900, 400);
			scroll.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Horizontal;
			Under<UIGrid>(scroll.transform, "grid").cellWidth = 200;
			foreach (string button in new[] { "button_close", "button_vip_benifits", "button_watch_video", "button_more_video", "button_more_apps" })
				Clickable(t, button, iap);
			return iap;
		}

		/// <summary>The VIP levels: the player's level and progress, a level's page (title, cost, its benefits
		/// from the row template, the tip of the level below), the page arrows, recharge and close.</summary>
		public static UIVIP BuildVIP(Transform nodes)
		{
			UIVIP vip = Node<UIVIP>("UIVIP", nodes);
			Transform t = vip.transform;
			foreach (string path in new[] { "Top/VipLevelLabel", "Top/TipsLabel", "Page/TitleLabel", "Page/CostLabel", "Page/ScrollView/Table/Item/Label" })
				Under<UILabel>(t, path);
			Under<UIProgressBar>(t, "Top/ProgressBar");
			Under<UITable>(t, "Page/ScrollView/Table");
			Under(t, "Page/ScrollView/Table/Item/NewSprite");
			Under(t, "Page/PreviousTip");
			foreach (string button in new[] { "Page/button_left", "Page/button_right", "button_recharge", "button_close" })
				Clickable(t, button, vip);
			return vip;
		}

		/// <summary>The purchase of missing materials: one material (its icon, name, count, price, the buy and
		/// obtain buttons), all of them (four slots and the confirm button), and where one drops (four
		/// missions of the story, the locked hint).</summary>
		public static UIBuyMaterial BuildBuyMaterial(Transform nodes)
		{
			UIBuyMaterial buy = Node<UIBuyMaterial>("UIBuyMaterial", nodes);
			Transform t = buy.transform;
			Under<UITexture>(Under<UISprite>(t, "BuyItem/Mat/MaterialBG").transform, "MaterialTexture");
			foreach (string path in new[] { "BuyItem/Mat/LabelMat", "BuyItem/Mat/LabelContent", "BuyItem/Mat/BuyMaterialButton/LabelPrice", "BuyAllMaterials/ConfirmBuyAll/Label" })
				Under<UILabel>(t, path);
			for (int i = 0; i < 4; i++)
			{
				Transform slot = Under<UITexture>(t, "BuyAllMaterials/ContentBG/Mat" + i).transform;
				Under<UISprite>(slot, "BGSprite");
				Under<UILabel>(slot, "NameAndCountLabel");
				Transform mission = Under(t, "MatObtain/PanelList/Grid/Mission" + i).transform;
				mission.gameObject.AddComponent<BoxCollider>();
				Under<UILabel>(mission, "LabelChapter");
				Under<UILabel>(mission, "LabelBattle");
				Under<UITexture>(mission, "Background/Texture");
			}
			Under<UIWidget>(t, "MatObtain/PanelList/MissionLocked");
			Under<UIGrid>(t, "MatObtain/PanelList/Grid");
			Under(t, "leftPos").transform.localPosition = new Vector3(-200, 0, 0);
			foreach (string button in new[] { "BuyItem/Mat/BuyMaterialButton", "BuyItem/Mat/Obtain", "BuyItem/CloseBuyItem",
				"BuyAllMaterials/ConfirmBuyAll", "BuyAllMaterials/CloseBuyAll", "MatObtain/MatBack", "BgClose" })
				Clickable(t, button, buy);
			return buy;
		}
	}
}
