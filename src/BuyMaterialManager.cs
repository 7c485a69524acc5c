/*
 * Drives the purchase of crafting materials with hard currency (HC). BuyOne or BuyAll fills the
 * shared toBuyList, sets buyOneState and opens the UIBuyMaterial node. DoBuyCgs then checks the
 * player's HC against GetCurNeedHc and either sends one buy request or offers the IAP screen. On a
 * successful reply the item events are traced, and the account, role and item data are updated
 * from the returned table. Any new item slots are then pushed as a UI event.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class BuyMaterialManager : SingletonPtr<BuyMaterialManager>
{
	/// <summary>
	/// One entry in the purchase list: the material, its unit HC price and how many to buy.
	/// </summary>
	public class MaterialBuyInfo
	{
		/// <summary>
		/// The count defaults to 1, so an entry that never sets it buys a single unit.
		/// </summary>
		private int _needBuyCnt = 1;

		public string matId { get; set; }
		public string matName { get; set; }
		public int HcPrice { get; set; }
		public int needBuyMatCount
		{
			get { return this._needBuyCnt; }
			set { this._needBuyCnt = value; }
		}
		public int owndMatCount { get; set; }
		public int NeedHcCount
		{
			// Total cost of this entry, e.g. price 30 times count 4 gives 120. It is 0 while
			// HcPrice has not been filled in.
			get { return this.HcPrice * this.needBuyMatCount; }
		}
	}

	private ItemDisplayDataList iddl;
	/// <summary>
	/// Selects between single-material mode, which only reads toBuyList[0], and list mode, which
	/// reads every entry. It is read again when the server reply arrives, not only when the request
	/// is sent.
	/// </summary>
	public bool buyOneState = true;
	public ArrayList toBuyList = new ArrayList();
	public BuyMaterialManager()
	{
		// Item display data is loaded once, from a cache key that joins three data paths with
		// semicolons.
		this.iddl = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
	}

	/// <summary>
	/// Starts with an empty handler and is run by CloseMe only when that is asked for.
	/// </summary>
	public static event Action callbacks = delegate() { };

	public void BuyOneTypeMaterial(string matId, int cnt)
    {
        // A null or empty id or a count of 0 is ignored. An id with no display data also does
        // nothing.
        if (string.IsNullOrEmpty(matId) || cnt == 0)
        {
            return;
        }
        ItemDisplayData materialItemDisplayData = this.iddl.GetItemDisplayData(matId);
        if (materialItemDisplayData != null)
        {
            MaterialBuyInfo singleMatToBuy = new MaterialBuyInfo();
            singleMatToBuy.HcPrice = materialItemDisplayData.itemHcBuyPrice;
            singleMatToBuy.matId = materialItemDisplayData.itemId;
            singleMatToBuy.matName = materialItemDisplayData.nameId;
            singleMatToBuy.needBuyMatCount = cnt;

            BuyOne(singleMatToBuy);
        }
    }

	//购买一种
	public void BuyOne(MaterialBuyInfo mat)
    {
        this.buyOneState = true;
        this.toBuyList.Clear();
        this.toBuyList.Add(mat);
        UIManager.Instance.OpenNodeOnTop("UIBuyMaterial");
    }

	public void BuyAll(ArrayList list)
	{
		buyOneState = false;
		this.toBuyList.Clear();
		this.toBuyList.AddRange(list);
		UIManager.Instance.OpenNodeOnTop("UIBuyMaterial");
	}
	
	public void DoBuyCgs()
    {
        // List mode sends every entry in a single request.
        if (!buyOneState)
        {
            if (PlayerAccountManager.Instance.accountInfo.HCCount >= GetCurNeedHc())
            {
                // The request array alternates id and count, e.g. [idA, 2, idB, 5] for two
                // materials.
                System.Collections.ArrayList mats = new System.Collections.ArrayList();
                foreach (MaterialBuyInfo mbf in toBuyList)
                {
                    mats.Add(mbf.matId);
                    mats.Add(mbf.needBuyMatCount);
                }
                SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyMaterials(mats.ToArray()), OnBuyMatCGSResponse);
            }
            else
            {
                // Not enough HC: the box's OK button leads to the IAP node through
                // OnBuyMoreHCCallback.
                UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, OnBuyMoreHCCallback);
            }
        }
        else
        {
            if (PlayerAccountManager.Instance.accountInfo.HCCount >= GetCurNeedHc())
            {
                // Single mode needs toBuyList to hold at least one MaterialBuyInfo, as set by
                // BuyOne.
                MaterialBuyInfo mbf = toBuyList[0] as MaterialBuyInfo;
                string mid = mbf.matId;
                int cnt = mbf.needBuyMatCount;
                SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyMaterials(mid, cnt), OnBuyMatCGSResponse);
            }
            else
            {
                UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, OnBuyMoreHCCallback);
            }
        }
    }

    private void OnBuyMoreHCCallback(ID_BUTTON buttonId)
    {
        if (buttonId == ID_BUTTON.ID_OK)
        {
            UIManager.Instance.OpenNodeOnTop("UIIAP");
        }
    }

	/// <summary>
	/// Any entry with an HcPrice of 0 is filled from the display data first, then the totals are
	/// summed. In single mode only the first entry counts.
	/// </summary>
	public int GetCurNeedHc()
    {
        if (buyOneState)
        {
            MaterialBuyInfo mbf = toBuyList[0] as MaterialBuyInfo;
            if (mbf.HcPrice == 0)
            {
                ItemDisplayData IDD = iddl.GetItemDisplayData(mbf.matId); 
                mbf.HcPrice = IDD.itemHcBuyPrice;
            }
            return mbf.NeedHcCount;
        }

        int TotalHcCnt = 0;
        foreach (MaterialBuyInfo mbf in toBuyList)
        {
            if (mbf.HcPrice == 0)
            {
                ItemDisplayData IDD = iddl.GetItemDisplayData(mbf.matId);
                mbf.HcPrice = IDD.itemHcBuyPrice;
            }
            TotalHcCnt += mbf.NeedHcCount;
        }
        return TotalHcCnt;
    }
	
	private void OnBuyMatCGSResponse(BnMessage message)
    {
        // Tracking and parsing read toBuyList when the reply arrives, so a BuyOne or BuyAll call
        // made in between changes what gets traced.
        if (message.IsMessageSuccess())
        {
            if (buyOneState)
            {
                MaterialBuyInfo mbf = toBuyList[0] as MaterialBuyInfo;
                PluginManager.Instance.TraceItemSourceEvents(mbf.matId, "BUY_MATERIAL", mbf.needBuyMatCount);
            }
            else
            {
                foreach (MaterialBuyInfo mbf in toBuyList)
                {
                    PluginManager.Instance.TraceItemSourceEvents(mbf.matId, "BUY_MATERIAL", mbf.needBuyMatCount);
                }
            }

            System.Collections.Hashtable returnData = message.GetRecvReturnData();
            System.Collections.Generic.List<int> slots = ParseCGSResult(returnData);
            HandleBuyResult(slots);
        }
        else
        {
            int code = message.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(code);
        }
    }
	
	private List<int> ParseCGSResult(System.Collections.Hashtable returnData)
    {
        if (buyOneState)
        {
            MaterialBuyInfo mbf = toBuyList[0] as MaterialBuyInfo;
            PluginManager.Instance.TraceCurrencyEvents(returnData, string.Empty, string.Empty, mbf.matId,
                "MATERIAL", mbf.matId);
        }
        else
        {
            PluginManager.Instance.TraceCurrencyEvents(returnData, string.Empty, string.Empty, "material",
                                                       "MATERIAL");
        }

        // The account data is updated first, then the current role, then the role's items, which
        // fill the list of changed slots.
        PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(returnData);
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(returnData);

        System.Collections.Generic.List<int> slots = new System.Collections.Generic.List<int>();
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(returnData, ref slots);
        return slots;
    }

	private void HandleBuyResult(System.Collections.Generic.List<int> slots)
    {
        if (slots.Count > 0)
        {
            //发送通知，放到网络回调中调用，确保引导UI可以正确显示
            UIEventManager.PushEvent(UIEventType._TYPE_ON_NEW_BUY_MATERIAL, slots);
        }
    }

	/// <summary>
	/// Runs the registered callbacks before closing when runCallBack is true, then closes the top
	/// UIBuyMaterial node.
	/// </summary>
	private static void CloseMe(bool runCallBack = false)
	{
		if (runCallBack) { UIUtils.InvokeRegisteredHandlers(callbacks); }
		UIManager.Instance.CloseTopNode("UIBuyMaterial");	
	}
}
