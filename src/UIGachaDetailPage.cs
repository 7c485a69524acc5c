/*
 * Drives a gacha detail screen. On open it finds the GachaItem whose id matches the static
 * GachaItemId among gachas for the current role's level. It then fills the artwork and texts, the
 * free-draw timer, the reward preview slots, the guarantee panel and the one-draw and ten-draw buy
 * buttons. Each button picks a currency in the order token, SC, HC and may show a live-ops
 * discount price or a weight-promotion banner. A press checks inventory and funds, then sends a
 * buy request; the response updates the account, splits draws from guarantee rewards, refreshes
 * the panel and opens the result page. GachaItemId must be set before OnOpenNode runs, and closing
 * through Message_Close clears the static Item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;
using System;

public class UIGachaDetailPage : UINodeDelegate
{
    #region Constants and Fields

    /// <summary>
    /// Set by the caller before the page opens; ResetGachaItem matches it against each GachaItem's
    /// _id, and the live-ops lookups and remaining-day queries use it as their key.
    /// </summary>
    public static string GachaItemId;

    /// <summary>
    /// Static, so it outlives page instances: if GachaItemId is empty or matches nothing at
    /// Refresh, the previous value is kept; Message_Close sets it back to null.
    /// </summary>
    static private GachaItem Item;

    /// <summary>
    /// Rebuilt on every Refresh over all item types and handed to each gift slot when its content
    /// is refreshed.
    /// </summary>
    private InventoryStorage myStorage;

    private UITexture gachaTexture;
    private GameObject promotionObj;
    private UILabel gachaTitleLabel;
    private UILabel gachaDescLabel;
    private UILabel promotionLabel;
    private UILabel freeLabel;

    private UIGachaGuarantee guarantee;
    private BuyButton batchBuyButton;
    private BuyButton buyButton;
    /// <summary>
    /// The map and the list hold the same GiftItem objects; the list keeps child order for slot
    /// indexing, and the map finds a slot by its GameObject.
    /// </summary>
    private Dictionary<GameObject, GiftItem> giftItemsMap = new Dictionary<GameObject, GiftItem>();
    private List<GiftItem> giftItems = new List<GiftItem>();
    /// <summary>
    /// The child at this index is built as the question slot and is skipped when rewards are
    /// placed, so rewards fill the other slots in order.
    /// </summary>
    private readonly int questionItemIndex = 4;

    #endregion

    /// <summary>
    /// Filled outside this code; LockButtons switches these colliders and InitButtonCollidersStates
    /// snapshots them.
    /// </summary>
    public BoxCollider[] _allButtons;
    /// <summary>
    /// One enabled flag per entry of _allButtons, same order, restored when LockButtons unlocks.
    /// </summary>
    private bool[] _lastButtonCollidersStates;

    /// <summary>
    /// Fetched on each open; null means no discount for this gacha, and UpdateCurrencyButton then
    /// falls through to the weight promotion or the plain layout.
    /// </summary>
    GachaDiscountData gachaDiscountData;
    GachaWeightData gachaWeightData;

    #region Methods

    /// <summary>
    /// Caches widgets by fixed hierarchy paths, so a renamed child makes FindChild return null and
    /// the following call throw; the guarantee component is added at runtime.
    /// </summary>
    private void Awake()
    {
        gachaTexture = transform.FindChild("LeftPart/GachaTexture").GetComponent<UITexture>();
        promotionObj = transform.FindChild("LeftPart/PromotionBGSprite").gameObject;
        promotionLabel = transform.FindChild("LeftPart/PromotionBGSprite/PromotionLabel").GetComponent<UILabel>();
        gachaTitleLabel = transform.FindChild("LeftPart/GachaTitleLabel").GetComponent<UILabel>();
        gachaDescLabel = transform.FindChild("LeftPart/TipBG/GachaDescLabel").GetComponent<UILabel>();
        freeLabel = transform.FindChild("LeftPart/FreeLabel").GetComponent<UILabel>();

        guarantee = transform.FindChild("GuaranteePanel").gameObject.AddComponent<UIGachaGuarantee>();

        Transform item = transform.FindChild("RightPart/Items");
        giftItemsMap.Clear();
        giftItems.Clear();
        int i = 0;
        // i counts children in hierarchy order, so the fifth child (index 4) becomes the question
        // slot.
        foreach (Transform child in item)
        {
            GiftItem ins = new GiftItem(child.gameObject, i == questionItemIndex);
            giftItems.Add(ins);
            giftItemsMap[child.gameObject] = ins;

            i++;
        }

        GameObject batchBuyButtonObj = transform.FindChild("BottomPart/BatchBuyButton").gameObject;
        batchBuyButton = new BuyButton(batchBuyButtonObj);

        GameObject buyButtonObj = transform.FindChild("BottomPart/BuyButton").gameObject;
        buyButton = new BuyButton(buyButtonObj);
    }

    /// <summary>
    /// The live-ops data is fetched before Refresh because UpdateCurrencyButton reads it; the
    /// SC-update registration lets the buttons reprice when soft currency changes while the page is
    /// open.
    /// </summary>
    public override void OnOpenNode()
    {
        //message register
        UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_SC, OnMessage, this);

        gachaDiscountData = LiveOpsManager.Instance.GetCurGachaDiscountDataByGachaId(GachaItemId);
        gachaWeightData = LiveOpsManager.Instance.GetCurGachaWeightDataByGachaId(GachaItemId);
        Refresh();
        InitButtonCollidersStates();

        TutorialManager.Instance.CheckCondition(TriggerConditions.OnOpenGachaDetailPage);
    }
	
	/// <summary>
	/// Drops texture references held by the page and its slots, and removes the icon touch
	/// callbacks that UpdateGiftItems registered, so nothing stays bound while closed.
	/// </summary>
	public override void OnCloseNode()
    {
        //message unregister
        UIEventManager.UnRegObject(this);

        gachaTexture.mainTexture = null;
        for (int i = 0; i < giftItems.Count; i++)
        {
            if (giftItems[i].iconTexture != null)
            {
                giftItems[i].iconTexture.mainTexture = null;
            }
        }
        UIUtils.RemoveIconTouchCallbacks(this);
        guarantee.CloseNode();
        base.OnCloseNode();
    }

    /// <summary>
    /// Coming back from the result page after a purchase that earned guarantee rewards plays the
    /// animation prepared by SetAnimInfo in OnBuyGachaCGSResponse.
    /// </summary>
    public override void OnNodeWillBeAppeared(string fromNode)
    {
        if (fromNode == "UIGachaResultPage" && guarantee.needShowAnim)
        {
            guarantee.PlayAnimation(Item);
        }
    }

    private void OnMessage(UIEventType msgId)
    {
        if (msgId == UIEventType._TYPE_ON_UPDATE_SC)
        {
            UpdateBuyButtons();
        }
    }

    /// <summary>
    /// The item is resolved first, and a null Item returns before any update that would dereference
    /// it.
    /// </summary>
    void Refresh()
    {
        ResetGachaItem();
        myStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
        if (Item == null)
        {
            LoggerSingleton<AppLogger>.Error("[GachaDetail] No item is set to display!");
            return;
        }
        UpdateBasicInfo();
        UpdateDiscountInfo();
        UpdateFreeInfo();
        UpdateGiftItems();
        UpdateBuyButtons();

        guarantee.UpdateContent(Item);
    }

    void ResetGachaItem()
    {
        if (string.IsNullOrEmpty(GachaItemId))
        {
            return;
        }
        // Only gachas offered at the current role's level are searched, and the first id match
        // wins.
        List<GachaItem> gachaItems = GachaManager.Instance.GetGachaItemsListByLevel(PlayerAccountManager.Instance.accountInfo.curRoleInfo.level);
        for (int i = 0; i < gachaItems.Count; i++)
        {
            if (gachaItems[i]._id == GachaItemId)
            {
                Item = gachaItems[i];
                break;
            }
        }
    }

    void UpdateBasicInfo()
    {
        gachaTexture.mainTexture = EWDataManager.Instance.LoadData(Item._iconPath) as Texture2D;
        gachaTitleLabel.text = Localization.instance.Get(Item._nameID);
        gachaDescLabel.text = Localization.instance.Get(Item._descriptionID);
    }

    void UpdateDiscountInfo()
    {
		bool isInDiscount = false;
        if (!Item._isSpecial && isInDiscount)
        {
            promotionObj.SetActive(true);
            promotionLabel.text = "Change to find more golden items!";
        }
        else
        {
            promotionObj.SetActive(false);
        }
    }

    /// <summary>
    /// The label is set once here; the timer runs only for non-special gachas that still have free
    /// draws left and a positive wait until the next one.
    /// </summary>
    private void UpdateFreeInfo()
    {
        freeLabel.text = GachaUtils.GetFreeIndicatorString(Item);

        if (!Item._isSpecial && Item._alreadyFreeDrawCount < Item._freeDrawMax && Item.GetRemainingSecToNextFree().TotalSeconds > 0)
        {
            // Started by name so that Message_Close can stop it with the same string.
            StartCoroutine("UpdateNextFreeTimer");
        }
    }

    /// <summary>
    /// Refreshes the free label every second; once a free draw is available it reprices the
    /// buttons, which shows the one-draw as free, and ends.
    /// </summary>
    private IEnumerator UpdateNextFreeTimer()
    {
        while (true)
        {
            freeLabel.text = GachaUtils.GetFreeIndicatorString(Item);

            if (Item.CanBuyForFreeNow())
            {
                UpdateBuyButtons();
                break;
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Keeps rewards for the current role type plus those tagged ROLETYPE.COUNT, which match any
    /// role. Example: with 6 slots and 4 kept rewards, slots 0 to 3 get rewards, slot 4 is skipped
    /// as the question slot and slot 5 logs an error.
    /// </summary>
    void UpdateGiftItems()
    {
        List<ItemReward> rewardList = new List<ItemReward>();
        foreach (ItemReward reward in Item._groupsList)
        {
            if (reward._roleType == PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleType 
                || reward._roleType == EW_CONST.ROLETYPE.COUNT)
            {
                rewardList.Add(reward);
            }
        }

        int rewardIndex = 0;
        for (int i = 0; i < giftItems.Count; i++)
        {
            if (i == questionItemIndex)
            {
                continue;
            }
            if (rewardIndex < rewardList.Count)
            {
                giftItems[i].RefreshContent(myStorage, rewardList[rewardIndex++]);
                // Runs after RefreshContent because the callback takes the item id from the
                // itemConfig that call sets.
                UIUtils.AddItemIconTouchCallbak(giftItems[i].rootObject, giftItems[i].itemConfig._itemID, this);                
            }
            else
            {
                LoggerSingleton<AppLogger>.Error("[GachaDetail] No GachaItemConfig for index: " + i);
            }
        }
    }

    /// <summary>
    /// Both buttons are enabled again before repricing; only the one-draw button can be passed
    /// isFree, the ten-draw always shows a paid price.
    /// </summary>
    void UpdateBuyButtons()
    {
        buyButton.button.isEnabled = true;
        batchBuyButton.button.isEnabled = true;
        UpdateCurrencyButton(buyButton, true, Item.CanBuyForFreeNow());
        UpdateCurrencyButton(batchBuyButton, false);
    }

    /// <summary>
    /// Chooses the currency: token if priced and the player holds enough, else SC if priced and
    /// affordable, else HC if priced at all, else SC at its list price even when unaffordable.
    /// Example: token price 1 with 0 tokens and SC price 200 with 500 SC gives SC at 200. HC
    /// balance is not checked here; DoGachaProcess does that.
    /// </summary>
    void UpdateCurrencyButton(BuyButton button, bool isOne, bool isFree = false)
    {
        RoleInfo roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        int curTokenCount = roleInfo.GetTokenCount(Item._tokenId);
        int curSCCount = roleInfo.sc;

        BuyButton.CurrencyType currencyType = BuyButton.CurrencyType.Unkown;
        int price = 0;

        if (isOne)
        {
            if (Item._tokenPriceX1 > 0 && curTokenCount >= Item._tokenPriceX1)
            {
                currencyType = BuyButton.CurrencyType.Token;
                price = Item._tokenPriceX1;
            }
            else if (Item._scPriceX1 > 0 && curSCCount >= Item._scPriceX1)
            {
                currencyType = BuyButton.CurrencyType.SC;
                price = Item._scPriceX1;
            }
            else if (Item._hcPriceX1 > 0)
            {
                currencyType = BuyButton.CurrencyType.HC;
                price = Item._hcPriceX1;
            }
            else
            {
                currencyType = BuyButton.CurrencyType.SC;
                price = Item._scPriceX1; //no enough sc
            }
        }
        else
        {
            if (Item._tokenPriceX10 > 0 && curTokenCount >= Item._tokenPriceX10)
            {
                currencyType = BuyButton.CurrencyType.Token;
                price = Item._tokenPriceX10;
            }
            else if (Item._scPriceX10 > 0 && curSCCount >= Item._scPriceX10)
            {
                currencyType = BuyButton.CurrencyType.SC;
                price = Item._scPriceX10;
            }
            else if (Item._hcPriceX10 > 0)
            {
                currencyType = BuyButton.CurrencyType.HC;
                price = Item._hcPriceX10;
            }
            else
            {
                currencyType = BuyButton.CurrencyType.SC;
                price = Item._scPriceX10; //no enough sc
            }
        }
        // Starts at list price and changes only in the discount branch. The chain below decides
        // the banner and alignment: during the Gacha tutorial no discount or banner, then discount
        // data, then weight data, else plain.
        int actualPrice = price;

        //the player has not complete the tutorial
        if (!TutorialManager.Instance.IsCompleteTutorial("Gacha"))
        {
            //disable promotion label
            promotionLabel.transform.parent.gameObject.SetActive(false);

            if (isOne)
            {
                buyButton.rootObject.GetComponent<UIAlignChildren>().alignType = UIAlignChildren.AlignType.center;
            }
            else
            {
                batchBuyButton.rootObject.GetComponent<UIAlignChildren>().alignType = UIAlignChildren.AlignType.center;
            }
        }
        else if (!Item._isSpecial && gachaDiscountData != null)
        {
            // Only the chosen currency's discount price is used; Unkown keeps the list price.
            switch (currencyType)
            {
                case BuyButton.CurrencyType.SC:
                    actualPrice = isOne ? gachaDiscountData._discountSCPrice1 : gachaDiscountData._discountSCPrice10;
                    break;
                case BuyButton.CurrencyType.HC:
                    actualPrice = isOne ? gachaDiscountData._discountHCPrice1 : gachaDiscountData._discountHCPrice10;
                    break;
                case BuyButton.CurrencyType.Token:
                    actualPrice = isOne ? gachaDiscountData._discountTokenPrice1 : gachaDiscountData._discountTokenPrice10;
                    break;
                default:
                    break;
            }

            if (isOne)
            {
                // Example: list 200 and discounted 150 give (50 * 100) / 200 = 25, shown after int
                // truncation, with remaining days as the second format argument.
                float discountpercent = (price - actualPrice) * 100.0f / price;
                int remainDays = LiveOpsManager.Instance.GetRemainDaysOfCurGachaDiscount(GachaItemId);

                promotionLabel.transform.parent.gameObject.SetActive(true);
                string tempStr = Localization.instance.Get(gachaDiscountData._promtionTextKey);
                promotionLabel.text = string.Format(tempStr, ((int)discountpercent).ToString(), remainDays.ToString());
                // Left alignment while the draw is free, right otherwise; the weight and plain
                // branches center instead.
                buyButton.rootObject.GetComponent<UIAlignChildren>().alignType = isFree ? UIAlignChildren.AlignType.left : UIAlignChildren.AlignType.right;

            }
            else
            {
                batchBuyButton.rootObject.GetComponent<UIAlignChildren>().alignType = isFree ? UIAlignChildren.AlignType.left : UIAlignChildren.AlignType.right;
            }
        }
        else if (!Item._isSpecial && gachaWeightData != null)
        {
            promotionLabel.transform.parent.gameObject.SetActive(true);
            // Keys are built from the uppercased enum names, so a class value named X looks up
            // IDS_NAME_CLASS_X.
            string classTypeStr = Localization.instance.Get("IDS_NAME_CLASS_" + gachaWeightData._classType.ToString().ToUpper());
            string partTypeStr = Localization.instance.Get("IDS_PART_" + gachaWeightData._partType.ToString().ToUpper());
            string colorStr = string.Empty;
            // Color codes 2 to 5 map to named rarity keys; any other value falls back to the white
            // key.
            switch (gachaWeightData._color)
            {
                case 2:
                    colorStr = Localization.instance.Get("IDS_RARE_GREEN");
                    break;
                case 3:
                    colorStr = Localization.instance.Get("IDS_RARE_BLUE");
                    break;
                case 4:
                    colorStr = Localization.instance.Get("IDS_RARE_PURPLE");
                    break;
                case 5:
                    colorStr = Localization.instance.Get("IDS_RARE_GOLDEN");
                    break;
                default:
                    colorStr = Localization.instance.Get("IDS_RARE_WHITE");
                    break;
            }
            int remainDays = LiveOpsManager.Instance.GetRemainDaysOfCurGachaWeight(GachaItemId);

            string tempStr = Localization.instance.Get(gachaWeightData._promtionTextKey);
            // Arguments are remaining days, class, part, part factor, color name and color factor,
            // so the localized text's placeholders must follow this order.
            promotionLabel.text = string.Format(tempStr, remainDays, classTypeStr, partTypeStr, gachaWeightData._partFactor.ToString(), colorStr, gachaWeightData._colorFactor.ToString());
            if (isOne)
            {
                buyButton.rootObject.GetComponent<UIAlignChildren>().alignType = UIAlignChildren.AlignType.center;
            }
            else
            {
                batchBuyButton.rootObject.GetComponent<UIAlignChildren>().alignType = UIAlignChildren.AlignType.center;
            }
        }
        else
        {
            promotionLabel.transform.parent.gameObject.SetActive(false);
            if (isOne)
            {
                buyButton.rootObject.GetComponent<UIAlignChildren>().alignType = UIAlignChildren.AlignType.center;
            }
            else
            {
                batchBuyButton.rootObject.GetComponent<UIAlignChildren>().alignType = UIAlignChildren.AlignType.center;
            }
        }

        // A free draw is shown with the Free type while both the effective and list prices are
        // still passed.
        button.RefreshContent(isFree ? BuyButton.CurrencyType.Free : currencyType,
            isOne, actualPrice, price);
    }

    private int GetDiscountPrice(bool forOne, BuyButton.CurrencyType type)
    {
        return forOne ? Item._hcPriceX1 : Item._hcPriceX10;
    }

    /// <summary>
    /// Opens the HC-to-SC exchange on top only when the player confirms.
    /// </summary>
    private void OnBuyMoreScCallback(ID_BUTTON buttonId)
    {
        if (buttonId == ID_BUTTON.ID_OK)
        {
            UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
        }
    }

    /// <summary>
    /// Opens the in-app purchase page on top only when the player confirms.
    /// </summary>
    private void OnBuyMoreHCCallback(ID_BUTTON buttonId)
    {
        if (buttonId == ID_BUTTON.ID_OK)
        {
            UIManager.Instance.OpenNodeOnTop("UIIAP");
        }
    }

    void Message_BatchBuyButton()
    {
        DoGachaProcess(false);
    }

    void Message_BuyButton()
    {
        TutorialManager.Instance.CheckCondition(TriggerConditions.OnClickBuyOneGachaButton);
        DoGachaProcess(true);
    }

    /// <summary>
    /// Checks only the currency the pressed button currently shows against the player's balance;
    /// token and Free types pass without a check here. An HC shortfall is reported before an SC
    /// one, and an inventory above the hard limit stops everything first.
    /// </summary>
    private void DoGachaProcess(bool forOne)
    {
        if (PlayerAccountManager.Instance.accountInfo.IsInventoryExceedHardLimit())
        {
            UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox(null, MB_TYPE.MB_OKCANCEL);
            return;
        }

        int playerHCCount = PlayerAccountManager.Instance.accountInfo.HCCount;
        int playerSCCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc;

        bool noEnoughHC = false;
        bool noEnoughSC = false;
        string source = string.Empty;
        if (forOne)
        {
            // The button's type string goes with the request as the payment source.
            source = buyButton.GetTypeString();
            if (buyButton.type == BuyButton.CurrencyType.HC)
            {
                noEnoughHC = buyButton.currencyPrice > playerHCCount;
            }
            else if (buyButton.type == BuyButton.CurrencyType.SC)
            {
                noEnoughSC = buyButton.currencyPrice > playerSCCount;
            }
        }
        else
        {
            source = batchBuyButton.GetTypeString();
            if (batchBuyButton.type == BuyButton.CurrencyType.HC)
            {
                noEnoughHC = batchBuyButton.currencyPrice > playerHCCount;
            }
            else if (batchBuyButton.type == BuyButton.CurrencyType.SC)
            {
                noEnoughSC = batchBuyButton.currencyPrice > playerSCCount;
            }
        }

        if (noEnoughHC)
        {
            UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true,
                new UIMessageBox.OnClickCallback(OnBuyMoreHCCallback));
            return;
        }
        else if (noEnoughSC)
        {
            UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(false,
                new UIMessageBox.OnClickCallback(OnBuyMoreScCallback));
            return;
        }
        // Stored before sending so the response handler and tracking can read the spin count and
        // gacha id.
        PluginManagerConst.LastGachaSpinNum = forOne ? 1 : 10;
        PluginManagerConst.LastGachaId = Item._id;

        // Asks for 1 or 10 draws; the reply is handled by OnBuyGachaCGSResponse.
        SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyGacha(Item._id, forOne? 1:10, source), OnBuyGachaCGSResponse, true);
    }

    private void OnBuyGachaCGSResponse(BnMessage message)
    {
        // Null return data is treated as failure and shows an error box for the message's error
        // code.
        Hashtable result = message.GetRecvReturnData();
        if (result != null)
        {
            // Read before the result is parsed so the guarantee animation gets the earlier round
            // and count next to Item._curRound read afterwards.
            int curRound = Item._curRound;
            int totalCount = Item._totalCount;

            PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(result);
            List<int> unlockStages = null;
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(result, ref unlockStages);
            List<ItemReward> itemsList = GachaManager.Instance.RewritefromCgs(message.RecvPayload);
            List<ItemReward> gachaItems = new List<ItemReward>();
            List<ItemReward> rewardItems = new List<ItemReward>();
            // Entries flagged _isReward are guarantee rewards, all others are normal draws; both
            // are tracked under different source tags.
            ClassifyItems(itemsList, gachaItems, rewardItems);

            PluginManager.Instance.TraceCurrencyEvents(result, Item._id, "GACHA",
                Item._id, string.Empty, PluginManagerConst.LastGachaId, PluginManagerConst.LastGachaSpinNum);
            foreach (ItemReward reward in rewardItems)
            {
                PluginManager.Instance.TraceItemSourceEvents(reward._itemID, "GACHA.GRANTEE", reward._itemCount, null);
            }
            foreach (ItemReward item in gachaItems)
            {
                PluginManager.Instance.TraceItemSourceEvents(item._itemID, "GACHA", item._itemCount, null);
            }
            
            // With guarantee rewards the animation info is stored and played on return from the
            // result page; otherwise the panel is refreshed now.
            if (rewardItems.Count > 0)
            {
                int newTotalCount = Item._curRound;
                guarantee.SetAnimInfo(rewardItems, curRound, newTotalCount, totalCount);
            }
            else
            {
                guarantee.UpdateContent(Item);
            }
            UpdateBuyButtons();
            // Called again because a free draw may have been used, which can restart the countdown
            // to the next one.
            UpdateFreeInfo();

            UIGachaResultPage.OpenNode(gachaItems);
            
            // During the Gacha tutorial the first drawn item's name id is handed to the tutorial
            // manager.
            if (!TutorialManager.Instance.IsCompleteAllNormalTutorial())
            {
                TutorialData curData = TutorialManager.Instance.GetNeedActiveTutorial();
                if (curData != null && curData._name == "Gacha" && gachaItems.Count > 0)
                {
                    TutorialManager.Instance.GachaItemNameIds = gachaItems[0]._nameID;
                }
            }
        }
        else
        {
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode);
        }
    }

    /// <summary>
    /// Appends to the caller's lists, keeping the order of allItems.
    /// </summary>
    private void ClassifyItems(List<ItemReward> allItems, List<ItemReward> gachaItems, List<ItemReward> rewardItems)
    {
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i]._isReward)
            {
                rewardItems.Add(allItems[i]);
            }
            else
            {
                gachaItems.Add(allItems[i]);
            }
        }
    }

    /// <summary>
    /// Clearing the static Item makes the next open resolve it again from GachaItemId; the free
    /// timer is stopped before returning to the cover page.
    /// </summary>
    void Message_Close()
    {
        Item = null;
        StopCoroutine("UpdateNextFreeTimer");
        Close();
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        UIManager.Instance.OpenUINode("UIGachaCoverPage");
    }

    #region

    /// <summary>
    /// Locking snapshots each collider's state, then enables only colliders whose GameObject name
    /// equals exceptButtonName and returns the last such transform, or null. Unlocking restores the
    /// snapshot. InitButtonCollidersStates must have run, and a second lock before an unlock
    /// overwrites the snapshot with locked states.
    /// </summary>
    public Transform LockButtons(bool bLockAll, string exceptButtonName="")
    {
        Transform exceptButton = null;

        if (bLockAll)
        {
            for (int i = 0; i < _allButtons.Length; i++)
            {
                _lastButtonCollidersStates[i] = _allButtons[i].enabled;

                var name = _allButtons[i].transform.name;
                bool e = (name == exceptButtonName);

                _allButtons[i].enabled = e;

                UIButton uiButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (uiButton)
                {
                    // The visual state follows the collider so disabled buttons also look
                    // disabled.
                    uiButton.SetState(e ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
                if (e)
                {
                    exceptButton = _allButtons[i].transform;
                }
            }
        }
        else
        {
            for (int i = 0; i < _allButtons.Length; i++)
            {
                bool e = _lastButtonCollidersStates[i];

                _allButtons[i].enabled = e;

                UIButton uiButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (uiButton)
                {
                    uiButton.SetState(e ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
            }
        }

        return exceptButton;
    }

    /// <summary>
    /// Sized to _allButtons at open so LockButtons can index both arrays together.
    /// </summary>
    void InitButtonCollidersStates()
    {
        _lastButtonCollidersStates = new bool[_allButtons.Length];
        for (int i = 0; i < _allButtons.Length; i++)
        {
            _lastButtonCollidersStates[i] = _allButtons[i].enabled;
        }
    }


    #endregion

    #endregion
}
