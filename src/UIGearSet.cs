/*
 * Gear set shop screen with three filtered tabs: every set, sets that are buyable and visible, and
 * sets in the current live event. RefreshGearInventory rebuilds the three lists from
 * GearSetDataManager. Refresh hands one list to the list container, chooses an item to centre and
 * scrolls to it a few frames later. While the detail screen is shown this screen's frame is
 * hidden. A gear-info update received in the meantime is applied only when the detail screen
 * hides, by rebuilding the lists and redrawing the current tab.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public class UIGearSet : UINodeDelegate
{
	enum StateEnum
	{
		STATE_UNKOWN = 0,
		STATE_ALL = 1,
		STATE_READY = 2,
		STATE_EVENT = 3,
	}

	/// <summary>
	/// Filled only by RefreshGearInventory; the ready and event lists are subsets of the all list.
	/// </summary>
	private ArrayList curAllList = new ArrayList();
	private ArrayList curReadyList = new ArrayList();
	private ArrayList curEventList = new ArrayList();

	UIListContainer itemList;
	UIGrid listGrid;
	UIToggle allTab;
	UIToggle readyTab;
	UIToggle eventTab;
	Transform readyNoneTips;

	bool needRefreshOnDetailHidden = false;
	
	Transform frame;
	UIPanel scPanel;
	UIScrollView scView;
	/// <summary>
	/// The tab last shown, which StateRefresh redraws; it is set by the filter refresh methods.
	/// </summary>
	StateEnum curState;
	
	void Awake()
	{
		Transform rt = this.transform;
		
		itemList = rt.FindChild("Frame/ListPanel").GetComponent<UIListContainer>();
		scView = rt.FindChild("Frame/ListPanel").GetComponent<UIScrollView>();
		listGrid = rt.FindChild("Frame/ListPanel/grid").GetComponent<UIGrid>();
		scPanel = rt.FindChild("Frame/ListPanel").GetComponent<UIPanel>();
		
		allTab = rt.FindChild("Frame/Tabs/All").GetComponent<UIToggle>();
		readyTab = rt.FindChild("Frame/Tabs/Ready").GetComponent<UIToggle>();
		eventTab = rt.FindChild("Frame/Tabs/Event").GetComponent<UIToggle>();
		frame = rt.FindChild("Frame");
		readyNoneTips = rt.FindChild("Frame/ReadyTip");
	}

	/// <summary>
	/// The all list is sorted by ascending VisibleLevel, with higher RareLevel first within a
	/// level. The ready and event lists are sorted the same way and then reversed, so they run from
	/// the highest VisibleLevel down. Example: levels 3, 1, 2 give all = 1, 2, 3 and ready = 3, 2,
	/// 1.
	/// </summary>
	void RefreshGearInventory()
	{
		curAllList.Clear();
		curReadyList.Clear();
		curEventList.Clear();
		List<BuyInfoGearSetData> goodsInfoList = new List<BuyInfoGearSetData>();
		goodsInfoList.AddRange(Singleton<GearSetDataManager>.Instance.GetGearShopDataList());
		goodsInfoList.Sort(CompareGearSet);
		curAllList.AddRange(goodsInfoList);
		
		goodsInfoList.Clear();
		List<BuyInfoGearSetData> eventShopList = new List<BuyInfoGearSetData>();
		foreach (BuyInfoGearSetData item in curAllList)
		{
			if (item.IsBuyable && item.IsVisible)
			{
				goodsInfoList.Add(item);
			}

			if (LiveOpsManager.Instance.IsShopInCurEvent(item.GearShopData.SetGearShopId))
			{
				eventShopList.Add(item);
			}
		}
		
		if (goodsInfoList.Count > 0)
		{
			goodsInfoList.Sort(CompareGearSet);
			curReadyList.AddRange(goodsInfoList);
			curReadyList.Reverse();
		}
		if (eventShopList.Count > 0)
		{
			eventShopList.Sort(CompareGearSet);
			curEventList.AddRange(eventShopList);
			curEventList.Reverse();
		}
	}

	/// <summary>
	/// Stores the centre choice on the shared GearSetDataManager before InitList builds the rows.
	/// The ready tip is hidden here; ReadyFilterRefresh re-shows it afterwards when needed.
	/// </summary>
	void Refresh(ArrayList array)
	{		 
		Singleton<GearSetDataManager>.Instance.ResetStatusVar();

		BuyInfoGearSetData shouldCenterData = GetMaxValueGearShopData(array);
		Singleton<GearSetDataManager>.Instance.curShouldCenterData = shouldCenterData;

		this.readyNoneTips.gameObject.SetActive(false);
		itemList.ClearList();
		itemList.InitList(array, true);

		StartCoroutine(SetFocusItem());
	}
	
	/// <summary>
	/// Scrolls after three end-of-frame waits, centring curShouldCenterItem if anything has set it
	/// and otherwise the grid's first child.
	/// </summary>
	IEnumerator SetFocusItem()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Transform target = null;
		if (Singleton<GearSetDataManager>.Instance.curShouldCenterItem != null)
		{
			target = Singleton<GearSetDataManager>.Instance.curShouldCenterItem;
		}
		else
		{
			target = this.listGrid.GetChild(0);
		}
		UIUtils.SpringTween(scPanel, scView, target);
	}
	
	/// <summary>
	/// The first item is taken unconditionally, even if hidden. A later item replaces it only when
	/// visible and strictly higher in VisibleLevel, so ties keep the earlier one: levels 2, 5, 5
	/// pick the first 5. An empty list returns null.
	/// </summary>
	private BuyInfoGearSetData GetMaxValueGearShopData(ArrayList workList)
	{
		BuyInfoGearSetData result = null;
		foreach (BuyInfoGearSetData item in workList)
		{
			if (null == result)
			{
				result = item;
			}
			else if (item.IsVisible && item.GearShopData.VisibleLevel > result.GearShopData.VisibleLevel)
			{
				result = item;
			}
		}
		return result;
	}

	void AllFilterRefresh()
	{
		this.curState = StateEnum.STATE_ALL;
		Refresh(curAllList);
		this.allTab.value = true;
	}

	void ReadyFilterRefresh()
	{
		this.curState = StateEnum.STATE_READY;
		Refresh(curReadyList);
		this.readyTab.value = true;
		if (0 == curReadyList.Count)
		{
			this.readyNoneTips.gameObject.SetActive(true);
		}
		else
		{
			this.readyNoneTips.gameObject.SetActive(false);
		}
	}

	void EventFilterRefresh()
	{
		this.curState = StateEnum.STATE_EVENT;
		Refresh(curEventList);
		this.eventTab.value = true;
	}

	void StateRefresh()
	{
		if (this.curState == StateEnum.STATE_ALL)
		{
			AllFilterRefresh();
		}
		else if (this.curState == StateEnum.STATE_READY)
		{
			ReadyFilterRefresh();
		}
		else if (this.curState == StateEnum.STATE_EVENT)
		{
			EventFilterRefresh();
		}
	}
	
	/// <summary>
	/// Opens on the ready tab when anything is buyable, otherwise on the all tab.
	/// </summary>
	void ShowList(bool reCenter = false)
	{
		if (curReadyList.Count > 0)
		{
			ReadyFilterRefresh();
		}
		else
		{
			AllFilterRefresh();
		}
	}

	void Message_All()
	{
		AllFilterRefresh();
	}
	
	void Message_Ready()
	{
		ReadyFilterRefresh();
	}

	void Message_Event()
	{
		EventFilterRefresh();
	}

	private void Message_MoreShards()
	{
		Close();
		UIManager.Instance.OpenUINode("UIGachaCoverPage");
	}

	/// <summary>
	/// isOpenPrevious decides where closing leads: the inventory screen if the node was opened with
	/// arguments, otherwise the town HUD.
	/// </summary>
	void Message_Close()
	{
		if (isOpenPrevious)
		{
			Close();
			UIManager.Instance.OpenUINode("UIInventory");
		}
		else
		{
			Close();
			UIManager.Instance.OpenTownhudUINode("GearSet");
		}
	}
	
	bool isOpenPrevious = false;
	/// <summary>
	/// Any argument at all, whatever its value, counts; an empty array means the screen was not
	/// opened from elsewhere.
	/// </summary>
	public override void OnOpenNode(object[] args)
	{
		isOpenPrevious = false;
		if (args.Length > 0)
		{
			isOpenPrevious = true;
		}
		OnOpenNode();
	}
	
	/// <summary>
	/// All three subscriptions use this as owner, so OnCloseNode's UnRegObject(this) drops them
	/// together. The inventory-update event is pushed and fully handled before the local refresh
	/// below.
	/// </summary>
	public override void OnOpenNode()
	{
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UIGEARSETDETAIL_SHOW, OnMessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UIGEARSETDETAIL_HIDDEN, OnMessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_GEARSETINFO, OnMessage, this);
		UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_GEARSET_INVENTORY);

		NGUITools.SetActive(frame.gameObject, true);
		RefreshGearInventory();
		ShowList(true);
	}

	public override void OnCloseNode()
	{
		isOpenPrevious = false;
		UIEventManager.UnRegObject(this);
	}
	
	/// <summary>
	/// The update event only sets a flag. The rebuild happens on the next HIDDEN event, so an
	/// update arriving while no detail screen is open waits until one closes.
	/// </summary>
	void OnMessage(UIEventType msgId)
	{
		if (msgId == UIEventType._TYPE_ON_UIGEARSETDETAIL_HIDDEN)
		{
			NGUITools.SetActive(frame.gameObject, true);
			if (this.needRefreshOnDetailHidden)
			{
				needRefreshOnDetailHidden = false;
				RefreshGearInventory();
				StateRefresh();
			}
		}
		if (msgId == UIEventType._TYPE_ON_UIGEARSETDETAIL_SHOW)
		{
			NGUITools.SetActive(frame.gameObject, false);
		}
		if (msgId == UIEventType._TYPE_ON_UPDATE_GEARSETINFO)
		{
			this.needRefreshOnDetailHidden = true;
		}
	}

	/// <summary>
	/// Orders by ascending VisibleLevel, then descending RareLevel, e.g. (level 1, rare 4) &lt;
	/// (level 1, rare 2) &lt; (level 2, rare 5). Items equal on both return 0, and List.Sort is not
	/// stable, so their relative order may vary.
	/// </summary>
	private static int CompareGearSet(BuyInfoGearSetData x, BuyInfoGearSetData y)
	{
		if (x.GearShopData.VisibleLevel > y.GearShopData.VisibleLevel)
		{
			return 1;
		}
		else if (x.GearShopData.VisibleLevel < y.GearShopData.VisibleLevel)
		{
			return -1;
		}

		if (x.GearShopData.RareLevel > y.GearShopData.RareLevel)
		{
			return -1;
		}
		else if (x.GearShopData.RareLevel < y.GearShopData.RareLevel)
		{
			return 1;
		}

		return 0;
	}
}
