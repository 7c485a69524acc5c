// The shop's screens, as their prefabs hold them: the trades of HC for energy (UIHC2Energy, the currency
// bar's stamina button) and for coins (UIHCExchangeSC, its coin button), the refills of AP and BP
// (UIHC2AP, UIHC2BP, its AP and BP buttons). Each has the children its code
// finds by path and the buttons named after its messages (UINodeDelegate.Message).
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>The shop's screens under the node root.</summary>
		public static void BuildShopScreens(Transform nodes)
		{
			BuildHC2Energy(nodes);
			BuildHC2AP(nodes);
			BuildHC2BP(nodes);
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
	}
}
