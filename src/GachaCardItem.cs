/*
 * Drives one card in the gacha cover list. The constructor finds child widgets by fixed hierarchy
 * paths. After that the card either shows an ad texture or, once content is set, shows a gacha
 * item. RefreshBasicInfo must run before RefreshCurrencyInfo: it loads the icon and name and
 * caches the live-ops discount and weight records that the currency pass reads when choosing a
 * promotion banner. RefreshCurrencyInfo picks the currency to display, applies any discounted
 * price, and hides the price when a free draw is available.
 */
using UnityEngine;
using System;

internal class GachaCardItem
{
	/// <summary>
	/// SetCurrencySprite renders the price through this format, so a price of 300 reads X300.
	/// </summary>
	private static readonly string countFormat = "X{0}";

	/// <summary>
	/// The owning page sets this before calling the refresh methods, and ShowAd resets it to null.
	/// </summary>
	public GachaItem content;

	private WebTexture adWeb;

	private UIWidget normalWidget;
	private UILabel typeLabel;
	private UITexture gachaTexture;
	private UILabel promotionLabel;
	private UILabel primeCostLabel;
	private UILabel freeIndicatorLabel;
	private UIWidget priceInfoWidget;
	private UISprite currencySprite;
	private UILabel countLabel;
	private UILabel nowFreeLabel;

	/// <summary>
	/// RefreshBasicInfo caches this. When it is non-null and the item is not special,
	/// RefreshCurrencyInfo shows the discount banner, which is checked before the weight banner.
	/// </summary>
	private GachaDiscountData gachaDiscountData;
	private GachaWeightData gachaWeightData;
	
	public GachaCardItem(GameObject go)
	{
		// Every FindChild path below must exist in the card prefab; a missing child yields a null
		// Transform and the chained GetComponent throws.
		rootWidget = go.GetComponent<UIWidget>();

		adWeb = go.transform.FindChild("AdWebTexture").GetComponent<WebTexture>();

		normalWidget = go.transform.FindChild("Normal").GetComponent<UIWidget>();
		typeLabel = go.transform.FindChild("Normal/TypeLabel").GetComponent<UILabel>();
		gachaTexture = go.transform.FindChild("Normal/GachaTexture").GetComponent<UITexture>();
		promotionLabel = go.transform.FindChild("Normal/PromotionBGSprite/PromotionLabel").GetComponent<UILabel>();
		primeCostLabel = go.transform.FindChild("Normal/BottomPart/PrimeCostLabel").GetComponent<UILabel>();
		freeIndicatorLabel = go.transform.FindChild("Normal/BottomPart/FreeIndicatorLabel").GetComponent<UILabel>();
		priceInfoWidget = go.transform.FindChild("Normal/BottomPart/PriceInfo").GetComponent<UIWidget>();
		currencySprite = go.transform.FindChild("Normal/BottomPart/PriceInfo/CurrencySprite").GetComponent<UISprite>();
		countLabel = go.transform.FindChild("Normal/BottomPart/PriceInfo/CountLabel").GetComponent<UILabel>();
		nowFreeLabel = go.transform.FindChild("Normal/BottomPart/NowFreeLabel").GetComponent<UILabel>();
		
		// Exposed so the page can attach click listeners and switch it on or off while locking
		// buttons.
		clickableCollider = go.transform.FindChild("ClickableCollider").collider as BoxCollider;
	}

	public UIWidget rootWidget { get; private set; }
	public BoxCollider clickableCollider { get; set; }

	public int itemWidth
	{
		get { return rootWidget.width; }
	}

	public void OnCloseNode()
	{
		adWeb.InactiveWebTexture();

		// Dropping the icon reference here is undone by RefreshBasicInfo, which loads the texture
		// again.
		gachaTexture.mainTexture = null;
	}

	public void ShowAd()
	{
		// Nulling content and hiding the normal widget means no gacha fields are shown for an ad
		// card.
		content = null;

		normalWidget.gameObject.SetActive(false);

		adWeb.gameObject.SetActive(true);
		adWeb.ActiveWebTexture();
	}

	public void RefreshBasicInfo()
	{
		adWeb.gameObject.SetActive(false);

		normalWidget.gameObject.SetActive(true);

		gachaTexture.mainTexture = EWDataManager.Instance.LoadData(content._iconPath) as Texture2D;
		typeLabel.text = Localization.instance.Get(content._nameID);

		// discount
		gachaDiscountData = LiveOpsManager.Instance.GetCurGachaDiscountDataByGachaId(content._id);
		
		// weight
		gachaWeightData = LiveOpsManager.Instance.GetCurGachaWeightDataByGachaId(content._id);
	}

	public void RefreshCurrencyInfo()
	{
		SetFreeIndicatorLabel(GachaUtils.GetFreeIndicatorString(content));

		// A draw is free now only for a non-special item with free draws left and a cooldown at
		// zero or below. For example, 1 of 3 used with 0 seconds left gives true, so the now-free
		// label appears and the price is hidden.
		bool freeForNow = (!content._isSpecial &&
		                   content._alreadyFreeDrawCount < content._freeDrawMax &&
		                   content.GetRemainingSecToNextFree().TotalSeconds <= 0);
		nowFreeLabel.enabled = freeForNow;
		priceInfoWidget.gameObject.SetActive(!freeForNow);

		RoleInfo roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		int tokenCount = roleInfo.GetTokenCount(content._tokenId);
		int scCount = roleInfo.sc;

		BuyButton.CurrencyType type = BuyButton.CurrencyType.Unkown;
		int count = 0;

		// Currency is chosen by priority: token if priced and affordable, then SC if priced and
		// affordable, then HC if priced, else SC regardless of balance. For example, token price
		// 0, SC price 500 with 300 coins, and HC price 20 gives HC at 20.
		if (content._tokenPriceX1 > 0 && tokenCount >= content._tokenPriceX1)
		{
			type = BuyButton.CurrencyType.Token;
			count = content._tokenPriceX1;
		}
		else if (content._scPriceX1 > 0 && scCount >= content._scPriceX1)
		{
			type = BuyButton.CurrencyType.SC;
			count = content._scPriceX1;
		}
		else if (content._hcPriceX1 > 0)
		{
			type = BuyButton.CurrencyType.HC;
			count = content._hcPriceX1;
		}
		else
		{
			type = BuyButton.CurrencyType.SC;
			count = content._scPriceX1;
		}

		// Until the gacha tutorial is complete, neither the promotion banner nor the original
		// price is shown.
		if(!Singleton<TutorialManager>.Instance.IsCompleteTutorial("Gacha")) {
			promotionLabel.transform.parent.gameObject.SetActive(false);
			primeCostLabel.gameObject.SetActive(false);
		} else if(!content._isSpecial && gachaDiscountData != null) {
			primeCostLabel.gameObject.SetActive(true);
			primeCostLabel.text = count.ToString();
			
			int gachaDiscountDataPrice = 0;
			switch(type) {
				case BuyButton.CurrencyType.SC:
					gachaDiscountDataPrice = gachaDiscountData._discountSCPrice1;
					break;
				
				case BuyButton.CurrencyType.HC:
					gachaDiscountDataPrice = gachaDiscountData._discountHCPrice1;
					break;
				
				case BuyButton.CurrencyType.Token:
					gachaDiscountDataPrice = gachaDiscountData._discountTokenPrice1;
					break;
			}
	
			// The percent off is truncated to an int for display. For example, original 500 and
			// discounted 400 gives (500-400)*100/500 = 20.
			float promotionRatio = (count-gachaDiscountDataPrice)*100.0f/count;
			int leftDays = LiveOpsManager.Instance.GetRemainDaysOfCurGachaDiscount(content._id);
			promotionLabel.transform.parent.gameObject.SetActive(true);
			string text = Localization.instance.Get(gachaDiscountData._promtionTextKey);
			promotionLabel.text = string.Format(text, ((int)promotionRatio).ToString(), leftDays.ToString());
			count = gachaDiscountDataPrice;

		}
		else if (!content._isSpecial && gachaWeightData != null)
		{
			primeCostLabel.gameObject.SetActive(false);
			promotionLabel.transform.parent.gameObject.SetActive(true);

			// Keys are built from the enum names upper-cased, so each class and part value needs a
			// matching localization entry.
			string classType = Localization.instance.Get("IDS_NAME_CLASS_"+gachaWeightData._classType.ToString().ToUpper());
			string partType = Localization.instance.Get("IDS_PART_"+gachaWeightData._partType.ToString().ToUpper());
			string color = string.Empty;
			// Colors 2 to 5 map to the green, blue, purple and golden rarity names; every other
			// value falls back to white.
			switch (gachaWeightData._color) 
			{
				case 2:
					color = Localization.instance.Get("IDS_RARE_GREEN");	
					break;
				case 3:
					color = Localization.instance.Get("IDS_RARE_BLUE");
					break;
				case 4:
					color = Localization.instance.Get("IDS_RARE_PURPLE");
					break;
				case 5:
					color = Localization.instance.Get("IDS_RARE_GOLDEN");
					break;
				default:
					color = Localization.instance.Get("IDS_RARE_WHITE");
					break;
			}
			int remainingDays = LiveOpsManager.Instance.GetRemainDaysOfCurGachaWeight(content._id);
			string text = Localization.instance.Get(gachaWeightData._promtionTextKey);
			// The localized text receives six arguments in this order: remaining days, class,
			// part, part factor, color, color factor.
			promotionLabel.text = string.Format(text, remainingDays, classType, partType, gachaWeightData._partFactor.ToString(), color, gachaWeightData._colorFactor.ToString());

		}
		else
		{
			promotionLabel.transform.parent.gameObject.SetActive(false);
			primeCostLabel.gameObject.SetActive(false);
		}

		if (!freeForNow)
		{
			SetCurrencySprite(type, count);
		}
		else
		{
			// The price widget is already hidden for a free draw, but the discount branch may have
			// shown the original price, so it is turned off here.
			primeCostLabel.gameObject.SetActive(false);
		}
	}

	public void SetFreeIndicatorLabel(string text)
	{
		freeIndicatorLabel.text = text;
	}

	/// <summary>
	/// Token prices share the hard-currency icon, and any other type clears the sprite name.
	/// </summary>
	private void SetCurrencySprite(BuyButton.CurrencyType type, int count)
	{
		if (type == BuyButton.CurrencyType.SC)
		{
			currencySprite.spriteName = "comm_icon_coin_02";
		}
		else if (type == BuyButton.CurrencyType.HC)
		{
			currencySprite.spriteName = "comm_icon_hc_01";
		}
		else if (type == BuyButton.CurrencyType.Token)
		{
			currencySprite.spriteName = "comm_icon_hc_01";
		}
		else
		{
			currencySprite.spriteName = string.Empty;
		}

		countLabel.text = string.Format(countFormat, count);
	}
}
