/*
 * Holds two small view wrappers used on the gacha result page. BuyButton binds a draw button's
 * labels and currency icon. Its RefreshContent records the currency type and current price, sets
 * the claim count, and shows the original price beside the cost when the current price is lower.
 * GiftItem binds one reward tile and fills its background, icon, overlay sprite and gear-score
 * comparison from an ItemReward.
 */
using UnityEngine;



internal class BuyButton
{
	/// <summary>
	/// GachaCardItem chooses among Token, SC and HC; Free is handled only by BuyButton.
	/// </summary>
	public enum CurrencyType
	{
		Unkown,
		Free,
		Token,
		SC,
		HC
	}

	public CurrencyType type;

	private static string hcSpriteName = "comm_icon_hc_01";
	private static string scSpriteName = "comm_icon_coin_02";

	/// <summary>
	/// Captured in the constructor so SC and HC refreshes can put the count label back at its
	/// prefab position.
	/// </summary>
	private Vector3 countLabelOrgPos;

	public BuyButton(GameObject go)
	{
		rootObject = go;
		button = go.GetComponent<UIButton>();
		countLabel = go.transform.FindChild("CountLabelBG/CountLabel").GetComponent<UILabel>();
		costLabel = go.transform.FindChild("CostLabel").GetComponent<UILabel>();
		primeCostlabel = go.transform.FindChild("PrimeCostLabel").GetComponent<UILabel>();
		currencySprite = go.transform.FindChild("CurrencySprite").GetComponent<UISprite>();
		countLabelOrgPos = countLabel.transform.localPosition;
	}

	/// <summary>
	/// Holds the curPrice from the last RefreshContent, that is, the price after any discount.
	/// </summary>
	public int currencyPrice { get; private set; }

	public bool IsHcType { get { return type == CurrencyType.HC; } }

	public GameObject rootObject { get; private set; }
	public UIButton button { get; private set; }
	public UILabel countLabel { get; private set; }
	public UILabel costLabel { get; private set; }
	public UILabel primeCostlabel { get; private set; }
	public UISprite currencySprite { get; private set; }

	/// <summary>
	/// Maps the current type to a lowercase word, with Unkown giving an empty string.
	/// </summary>
	public string GetTypeString()
	{
		if (type == CurrencyType.Free)
		{
			return "free";
		}
		else if (type == CurrencyType.HC)
		{
			return "hc";
		}
		else if (type == CurrencyType.SC)
		{
			return "sc";
		}
		else if (type == CurrencyType.Token)
		{
			return "token";
		}

		return string.Empty;
	}

	public void RefreshContent(CurrencyType type, bool forOne, int curPrice, int orgPrice)
	{
		this.type = type;

		currencyPrice = curPrice;
		
		countLabel.enabled = true;

		// The claim text receives the draw count: 1 for a single draw, 10 otherwise.
		countLabel.text = string.Format(Localization.instance.Get("IDS_GACHA_CLAIM"), forOne ? 1 : 10);
			
		// Free keeps the soft-currency icon and replaces the cost with localized free text,
		// without resetting the count label position.
		if (type == CurrencyType.Free)
		{
			currencySprite.spriteName = scSpriteName;
			costLabel.text = Localization.instance.Get("IDS_BUTTON_FREE");
			primeCostlabel.gameObject.SetActive(false);
		}
		else if (type == CurrencyType.SC)
		{
			countLabel.transform.localPosition = countLabelOrgPos;
			currencySprite.spriteName = scSpriteName;
			costLabel.text = curPrice.ToString();

			// A current price below the original counts as a discount, so the original price is
			// shown.
			if (curPrice < orgPrice)
			{
				primeCostlabel.gameObject.SetActive(true);
				primeCostlabel.text = orgPrice.ToString();

				// Right-aligns the original-price label: half the button width, minus half the
				// printed text width, minus the align edge width. For a 200-wide button, 40-wide
				// text and edge 5, that is 100-20-5 = 75.
				float offsetx = rootObject.GetComponent<UIWidget>().width * 0.5f - primeCostlabel.printedSize.x * 0.5f - 1 * rootObject.GetComponent<UIAlignChildren>().edgeWidth;
				Vector3 position = primeCostlabel.transform.localPosition;
				position.x = offsetx;
				primeCostlabel.transform.localPosition = position;
			}
			else
			{
				primeCostlabel.gameObject.SetActive(false);
			}
		}
		else if (type == CurrencyType.HC)
		{
			countLabel.transform.localPosition = countLabelOrgPos;
			currencySprite.spriteName = hcSpriteName;
			costLabel.text = curPrice.ToString();

			if (curPrice < orgPrice)
			{
				primeCostlabel.gameObject.SetActive(true);
				primeCostlabel.text = orgPrice.ToString();

				float offsetx = rootObject.GetComponent<UIWidget>().width * 0.5f - primeCostlabel.printedSize.x * 0.5f - 1 * rootObject.GetComponent<UIAlignChildren>().edgeWidth;
				Vector3 position = primeCostlabel.transform.localPosition;
				position.x = offsetx;
				primeCostlabel.transform.localPosition = position;
			}
			else
			{
				primeCostlabel.gameObject.SetActive(false);
			}
		}
	}
}


internal class GiftItem
{
	/// <summary>
	/// With unknown true only rootObject is set and the component properties stay null, so
	/// RefreshContent would throw on such an item.
	/// </summary>
	public GiftItem(GameObject go, bool unknown)
	{
		rootObject = go;

		if (unknown)
		{
			return;
		}
		
		bgSprite = go.GetComponent<UISprite>();
		// GetComponentInChildren also checks the object itself and returns the first match. The
		// overlay sprite is searched under the icon texture rather than the root.
		iconTexture = go.GetComponentInChildren<UITexture>();
		extraSprite = iconTexture.GetComponentInChildren<UISprite>();
		attrLabel = go.GetComponentInChildren<UILabel>();
	}

	public ItemReward itemConfig { get; private set; }

	public GameObject rootObject { get; private set; }
	public UISprite bgSprite { get; private set; }
	public UITexture iconTexture { get; private set; }
	public UISprite extraSprite { get; private set; }
	public UILabel attrLabel { get; private set; }

	public void RefreshContent(InventoryStorage myStorage, ItemReward itemConfig)
	{
		this.itemConfig = itemConfig;

		// Currency rewards take a background chosen by currency id; other items take one chosen by
		// rarity level.
		if (itemConfig._isCurrency)
		{
			bgSprite.spriteName = UIUtils.GetCurrencyBgSpriteName(itemConfig._itemID);
		}
		else
		{
			bgSprite.spriteName = UIUtils.GetItemBgSpriteName(itemConfig._rareLvl);
		}

		iconTexture.mainTexture = EWDataManager.Instance.LoadData(itemConfig._iconPath) as Texture2D;
		extraSprite.spriteName = itemConfig._grooveName;

		attrLabel.text = GachaUtils.GetGearScoreCompareString(myStorage, itemConfig);
	}
}
