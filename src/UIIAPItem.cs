/*
 * Fills one in-app purchase entry in a store list, either as a product card or as an ad board. The
 * IAPData overload sets the counts, icon and price, and picks one of three tip layouts:
 * first-purchase bonus, live sale, or limited-time and subscription tips. Each tip label it shows
 * is added to _animationLabelList. When more than one tip is collected, a chain of alpha tweens
 * and Invoke calls cycles them: hold, fade out, advance the index, fade in, repeat. Every Init
 * overload calls InitAllCompoment first, because no other field is set before it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.IAP;

public class UIIAPItem : UINodeDelegate
{

	/// <summary>
	/// The _hc label.
	/// </summary>
	UILabel			    _hcLabel;

	/// <summary>
	/// The _prime hc label.
	/// </summary>
	UILabel 		    _primeHcLabel;

	/// <summary>
	/// The _buy button.
	/// </summary>
	UIButton		    _buyButton;

    /// <summary>
    /// The currency Label
    /// </summary>
    UILabel             _currencyLabel;

    /// <summary>
	/// The _icon texture.
	/// </summary>
    UITexture           _iconTexture;

    /// <summary>
    /// The normal tips node
    /// </summary>
    GameObject          _normalTipsNode;

    /// <summary>
    /// The red tips label
    /// </summary>
    UILabel             _redTipsLabel;

	/// <summary>
	/// The normal tips label
	/// </summary>
	UILabel             _normalTipsLabel;

	/// <summary>
	/// The sale tips label
	/// </summary>
	UILabel             _saleTipsLabel;

    /// <summary>
    /// The red tips background
    /// </summary>
    GameObject          _redTipsBg;

    /// <summary>
    /// The node of First Time Buy Tips
    /// </summary>
    GameObject          _firstTipsNode;

    /// <summary>
	/// The tips label
	/// </summary>
    UILabel             _firstTipsLabel;

	/// <summary>
	/// The label of the red part to show in tips label
	/// </summary>
	UILabel             _firstRedLabel;

	/// <summary>
	/// The label of the normal part to show in tips label
	/// </summary>
	UILabel             _firstNormalLabel;

	/// <summary>
	/// The web texture of board ad
	/// </summary>
	WebTexture          _adBoardWebTexture;

    /// <summary>
    /// Product id captured by Init; the buy handler passes it to IAPManager unless it is one of the
    /// two ids it ignores.
    /// </summary>
    string              _productId;

	/// <summary>
	/// Tip labels that take part in the rotating fade; each Init branch appends the labels it makes
	/// visible, and the order they are appended is the order they are shown.
	/// </summary>
	List<UILabel>		_animationLabelList = new List<UILabel>();
	/// <summary>
	/// Index into _animationLabelList of the label currently shown; it wraps with modulo, so it
	/// stays within 0..Count-1.
	/// </summary>
	int					_animtionIndex;

	/// <summary>
	/// Looks up every child by a fixed hierarchy path; if a child is renamed or moved in the
	/// prefab, FindChild returns null and the following GetComponent call throws.
	/// </summary>
	void InitAllCompoment()
	{
		_hcLabel = transform.FindChild("top_bg/label_hc").GetComponent<UILabel>();
		_primeHcLabel = transform.FindChild("top_bg/label_prime_hc").GetComponent<UILabel>();
		_buyButton = transform.FindChild("button_buy").GetComponent<UIButton>();
        _currencyLabel = transform.FindChild("button_buy/label_real_hc").GetComponent<UILabel>();
		_iconTexture = transform.FindChild("icon").GetComponent<UITexture>();

        _normalTipsNode = transform.FindChild("node_tips").gameObject;

        _redTipsBg = transform.FindChild("node_tips/red_bg").gameObject;
        _redTipsLabel = transform.FindChild("node_tips/label_red").GetComponent<UILabel>();
		_normalTipsLabel = transform.FindChild("node_tips/label_normal").GetComponent<UILabel>();
        _saleTipsLabel = transform.FindChild("node_tips/label_sales").GetComponent<UILabel>();
        
        _firstTipsNode = transform.FindChild("node_1st_tips").gameObject;
        _firstTipsLabel = transform.FindChild("node_1st_tips/label_1st").GetComponent<UILabel>();
        _firstRedLabel = transform.FindChild("node_1st_tips/label_red").GetComponent<UILabel>();
		_firstNormalLabel = transform.FindChild("node_1st_tips/normal_label").GetComponent<UILabel>();
		
		_adBoardWebTexture = transform.FindChild("ad_board").GetComponent<WebTexture>();

	}

	/// <summary>
	/// Delegates to the ad-board overload using the image path from the first-purchase data, so no
	/// counts or price are shown.
	/// </summary>
	public void Init(UIIAP uiIap, UIScrollView sv, string productId, IAPFristData ifData)
	{
		Init(uiIap, sv, productId, ifData._adImagePath);
	}

    public void Init(UIIAP uiIap, UIScrollView sv, string productId, IAPData iData)
    {
        _productId = productId;

		InitAllCompoment();
		
		// Format "n0" adds group separators and no decimals, so 12345 shows as 12,345 under a
		// culture that groups with commas.
		_hcLabel.text = iData._hcCount.ToString("n0");
		_primeHcLabel.text = iData.PrimeHcCount.ToString("n0");
        // The original-count label stays hidden unless the sale branch below finds a changed
        // count.
        _primeHcLabel.gameObject.SetActive(false);

		_buyButton.isEnabled = true;
		_iconTexture.mainTexture = EWDataManager.Instance.LoadData("Assets/UI/Simple/" + iData._iconName) as Texture2D;

		string redTips = string.Empty;
		// The limited-time tip appears only while both the limit and the remaining count are
		// positive. A remaining count of exactly 1 switches to the single-deal text, and either
		// text receives SurplusTime as its argument.
		if(iData._limitTime > 0 && iData.SurplusTime > 0)
		{
			string key = "IDS_IAP_LIMIT_TIPS";
			if(iData.SurplusTime == 1)
			{
				key = "IDS_ONCE_DEAL";
			}
			redTips = string.Format(Localization.instance.Get(key), iData.SurplusTime);
		}
		
		string normalTips = string.Empty;
		if(iData._type == IAPData.IAPTypes.Subscription)
		{
			normalTips = string.Format(Localization.instance.Get("IDS_IAP_SUBSCRIPTION_TIPS"),
			                           iData._dailyHcCount, iData._subscriptionTime);
		}

		// The first-purchase layout is used only for plain IAP products with no time limit while
		// the first purchase is still pending. Sale data is not consulted in this branch.
		if(IAPManager.Instance.IsFristBuy() && iData._limitTime == 0 && iData._type == IAPData.IAPTypes.IAP)
		{
			_normalTipsNode.SetActive(false);
			_firstTipsNode.SetActive(true);
			IAPFristDataObject ifdo = EWDataManager.Instance.GetDataFromCache<IAPFristDataObject>("JsonData/IAPFirstData");
			// The bonus is the configured rate times the base count, truncated: a rate of 0.5 on
			// 1000 gives 500.
			int bonus = (int)(ifdo.GetIapFristData()._bonusRate * iData._hcCount);
			_firstTipsLabel.text = string.Format(Localization.instance.Get("IDS_IAP_FIRST_BUY_TIPS"), bonus.ToString());
			_animationLabelList.Add(_firstTipsLabel);

			_firstRedLabel.gameObject.SetActive(!string.IsNullOrEmpty(redTips));
			if(!string.IsNullOrEmpty(redTips))
			{
				_firstRedLabel.text = redTips;
				_animationLabelList.Add(_firstRedLabel);
			}

			_firstNormalLabel.gameObject.SetActive(!string.IsNullOrEmpty(normalTips));
			if(!string.IsNullOrEmpty(normalTips))
			{
				_firstNormalLabel.text = normalTips;
				_animationLabelList.Add(_firstNormalLabel);
			}
		}
		else
		{
			// A non-null sale record switches the card to the sale layout; null falls through to
			// the regular tip layout.
			IAPSalesData salesData = LiveOpsManager.Instance.GetCurIAPSalesDataByIAPId(productId);

			if(salesData != null)
			{
				//Sale commodity tips

				_normalTipsNode.SetActive(true);
				_firstTipsNode.SetActive(false);

				_redTipsBg.SetActive(true);
				_redTipsLabel.gameObject.SetActive(false);
				_normalTipsLabel.gameObject.SetActive(false);
				_saleTipsLabel.gameObject.SetActive(true);
				_animationLabelList.Add(_redTipsLabel);


				// When the sale changes the count, the old count moves to the prime label and the
				// new one to the main label. Otherwise only the remaining days are formatted into
				// the promotion text.
				if (iData._hcCount != salesData._newHcCount) {
					_primeHcLabel.gameObject.SetActive(true);

					_primeHcLabel.text = iData._hcCount.ToString("n0");
					_hcLabel.text = salesData._newHcCount.ToString("n0");
					
					// Percentage change against the base count, truncated by the int cast: 100
					// raised to 150 gives 50, and 100 raised to 133 gives 33.
					float salePercent = (salesData._newHcCount - iData._hcCount) * 100f / iData._hcCount;
					int validDays = LiveOpsManager.Instance.GetRemainDaysOfCurIAPSales(productId);
					
					string szTipsText = Localization.instance.Get(salesData._promtionTextKey);
					_saleTipsLabel.text = string.Format(szTipsText, ((int)salePercent).ToString(), validDays);
				} else {
					int validDays = LiveOpsManager.Instance.GetRemainDaysOfCurIAPSales(productId);
					
					string szTipsText = Localization.instance.Get(salesData._promtionTextKey);
					_saleTipsLabel.text = string.Format(szTipsText, validDays);
				}
			} else {
				_normalTipsNode.SetActive(true);
				_firstTipsNode.SetActive(false);

		        // The red background and label follow whether a limited-time tip was built, so a
		        // product with no limit shows neither.
		        _redTipsBg.gameObject.SetActive(!string.IsNullOrEmpty(redTips));
		        _redTipsLabel.gameObject.SetActive(!string.IsNullOrEmpty(redTips));
		        _saleTipsLabel.gameObject.SetActive(false);
		        if(!string.IsNullOrEmpty(redTips))
		        {
		            _redTipsLabel.text = redTips;
		            _animationLabelList.Add(_redTipsLabel);
		        }

				_normalTipsLabel.gameObject.SetActive(!string.IsNullOrEmpty(normalTips));
				if(!string.IsNullOrEmpty(normalTips))
				{
					_normalTipsLabel.text = normalTips;
					_animationLabelList.Add(_normalTipsLabel);
				}
			}
		}

		// A single tip needs no cycling and keeps its normal alpha; rotation starts only with two
		// or more tips.
		if(_animationLabelList.Count > 1)
		{
			StartTipsAnimation();
		}

        LoggerSingleton<IAPManager.Logger>.Debug("productId : " + productId + " - " + IAPUtil.GetIAPInstance().GetValidatedProduct(productId));
        IIAPProduct prod = IAPUtil.GetIAPInstance().GetValidatedProduct(productId);
        // Price text comes from the store's validated product; when none is returned, the label
        // shows the literal "00".
        if (null != prod)
        {
            _currencyLabel.text = prod.priceAsString;
        }
		else  
		{
            _currencyLabel.text = "00";
        }

		// Product cards always hide the ad board, the reverse of the ad-board overload.
		_adBoardWebTexture.gameObject.SetActive(false);
    }

	/// <summary>
	/// Turns the item into an ad board: every direct child except the web texture is deactivated,
	/// and the texture is pointed at the given path.
	/// </summary>
	public void Init(UIIAP uiIap, UIScrollView sv, string productId, string adImagePath)
	{
		_productId = productId;
		
		InitAllCompoment();
		
		foreach(Transform child in transform)
		{
			if(child != _adBoardWebTexture.transform)
			{
				child.gameObject.SetActive(false);
			}
		}
		
		_adBoardWebTexture.targetWebTextureName = adImagePath;
	}


    void Message_button_buy()
    {
		// Ad boards and the first-purchase entry carry these ids and have nothing to buy, so
		// presses on them do nothing.
		if(_productId == "ad" || _productId == "firstIap")
		{
			return;
		}

		// The purchase goes to IAPManager only when the store is available; otherwise a localized
		// notice is shown and nothing is bought.
		if (IAPManager.Instance.IsStoreEnable())
		{
			// buying
			IAPManager.Instance.BuyProduct(_productId);
		}
		else
		{
			// no store network.. show message box
			string text = Localization.instance.Get("IDS_IAP_NOT_TRUN_ON");
			UIMessageBoxManager.Instance.ShowMessageBox(text, string.Empty, MB_TYPE.MB_OK, null, true);
		}
    }

	void Message_ad_board()
	{}

	/// <summary>
	/// Shows the first label and hides the rest by alpha before the hold step, so the cycle starts
	/// from a known state.
	/// </summary>
	void StartTipsAnimation()
	{
		_animtionIndex = 0;
		_animationLabelList[_animtionIndex].alpha = 1f;
		for(int i = 0; i < _animationLabelList.Count; i++)
		{
			if(i != _animtionIndex)
			{
				_animationLabelList[i].alpha = 0f;
			}
		}
		StartTipsWait();
	}

	/// <summary>
	/// Tweening alpha to 1 over 2 seconds on a label that is already visible acts as the hold time.
	/// The callback is attached by method name, so renaming OnFinishWait breaks the chain.
	/// </summary>
	void StartTipsWait()
	{
		GameObject go = _animationLabelList[_animtionIndex].gameObject;
		TweenAlpha.Begin(go, 2f, 1);
		TweenAlpha ta = go.GetComponent<TweenAlpha>();
		ta.SetOnFinished(new EventDelegate(this, "OnFinishWait"));
	}

	void OnFinishWait()
	{
		// Invoke looks up the method by name and runs it after a 0.1 second gap; each step of the
		// cycle hands off to the next this way.
		Invoke("StartTipsFadeOut", 0.1f);
	}

	void StartTipsFadeOut()
	{
		GameObject go = _animationLabelList[_animtionIndex].gameObject;
		// Fades the current label to 0 over half a second before the index moves on.
		TweenAlpha.Begin(go, 0.5f, 0);
		TweenAlpha ta = go.GetComponent<TweenAlpha>();
		ta.SetOnFinished(new EventDelegate(this, "OnFinishFadeOut"));
	}

	void OnFinishFadeOut()
	{
		// With three labels, the index goes 0, 1, 2, 0 and so on.
		_animtionIndex = (_animtionIndex + 1) % _animationLabelList.Count;
		Invoke("StartTipsFadeIn", 0.1f);
	}

	void StartTipsFadeIn()
	{
		GameObject go = _animationLabelList[_animtionIndex].gameObject;
		TweenAlpha.Begin(go, 0.5f, 1);
		TweenAlpha ta = go.GetComponent<TweenAlpha>();
		// Forces the tween to start from 0, so the incoming label fades in from invisible before
		// control returns to the hold step.
		ta.from = 0f;
		ta.SetOnFinished(new EventDelegate(this, "OnFinishFadeIn"));
	}

	void OnFinishFadeIn()
	{
		Invoke("StartTipsWait", 0.1f);
	}
	
}
