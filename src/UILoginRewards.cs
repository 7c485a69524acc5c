/*
 * Builds the monthly login-reward calendar. On open it fills up to 31 grid cells from cached
 * reward, currency and item data for the current month. It marks each day's state against the
 * manager's current index and claimed flag, and records the current day's reward details back on
 * UILoginRewardManager. It then springs the panel toward the current day, enables the claim button
 * only while the reward is unclaimed, and writes the description. The claim and close buttons only
 * forward to the manager.
 */
using System;
using UnityEngine;

public class UILoginRewards : UINodeDelegate
{
	#region NGUI
	public UIScrollView _uiScrollView;
	public UIGrid _uiRewardGrids;
	public UIButton _uiClaimButton;
	public UILabel _uiDescription;
	#endregion

	private UILoginRewardItem _selectItem;
	private bool _oneMoreRow;
	/// <summary>
	/// Day number from the manager; cell i stands for day i + 1, so the current day's cell is
	/// _curIndex - 1.
	/// </summary>
	private int _curIndex = -1;
	private string _descLocalize = String.Empty;

	public override void OnOpenNode()
	{
		_uiScrollView.onDragStarted += OnDragStart;

		_curIndex = Singleton<UILoginRewardManager>.Instance.CurIndex;
		bool isClaimed = Singleton<UILoginRewardManager>.Instance.IsClaimed;
		CurrencyDisplayDataList cdd = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
		ItemDisplayDataList idd = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		LoginRewardDataObject lrdo = EWDataManager.Instance.GetDataFromCache<LoginRewardDataObject>("JsonData/LoginRewardData");
		System.DateTime a = Singleton<UILoginRewardManager>.Instance.LoginRewardFixedNow();
		var year = a.Year;
		var month = a.Month;
		var days = DateTime.DaysInMonth(year, month);
		// True only for 31-day months; Reposition scrolls further down when this extra cell is
		// shown.
		_oneMoreRow = days > 30;

		for (int i = 0; i < 31; i++)
		{
			GameObject itemGO;
			// Existing grid children are reused, and a prefab instance is added only when fewer
			// than 31 exist, so reopening does not grow the grid.
			if (_uiRewardGrids.transform.childCount > i)
			{
				itemGO = _uiRewardGrids.transform.GetChild(i).gameObject;
			}
			else
			{
				GameObject itemPrefab = EWDataManager.Instance.LoadData("Assets/UI/UINodes/LoginReward/UILoginRewardItem.prefab") as GameObject;
				itemGO = NGUITools.AddChild(_uiRewardGrids.gameObject, itemPrefab);
			}
			UILoginRewardItem uiRewardItem = itemGO.GetComponent<UILoginRewardItem>();

			if (i < days)
			{
				itemGO.SetActive(true);
			}
			else
			{
				itemGO.SetActive(false);
				continue;
			}

			// The key is year-month-day without zero padding; e.g. month 3 and i = 4 give a key
			// ending in "-3-5".
			var key = year + "-" + month + "-" + (i + 1);
			LoginRewardData lrd = lrdo.GetLoginRewardDataByDay(key);
			if (lrd == null)
			{
				continue;
			}

			CurrencyData cd = cdd.GetCurrencyData(lrd._reward);
			ItemDisplayData itd = idd.GetItemDisplayData(lrd._reward);
            string iconPath, grooveIcon, itemId;
            int rareLevel;
			bool isCurrency = false;
			// The currency lookup wins when the reward id matches both tables; a reward found in
			// neither shows with an empty icon and rarity 1.
			if (cd != null)
			{
				isCurrency = true;
                iconPath = cd._icon;
				rareLevel = cd._rareLevel;
				itemId = cd._id;
				grooveIcon = String.Empty;
				if (i == _curIndex - 1)
					Singleton<UILoginRewardManager>.Instance.CurIsClaimCurrency = true;
			}
			else if (itd != null)
			{
                iconPath = itd.GetIconPath();
				grooveIcon = itd.grooveIcon;
				rareLevel = itd.itemRareLevel;
				itemId = itd.itemId;
				if (i == _curIndex - 1)
				{
					Singleton<UILoginRewardManager>.Instance.CurClaimItemId = itemId;
					Singleton<UILoginRewardManager>.Instance.CurClaimItemCnt = lrd._count;
					Singleton<UILoginRewardManager>.Instance.CurIsClaimCurrency = false;
				}
			}
			else
			{
                iconPath = String.Empty;
				grooveIcon = String.Empty;
				rareLevel = 1;
				itemId = String.Empty;
			}

			// State is 2 for earlier days, 1 or 2 for the current day depending on the claimed
			// flag, and 0 for later days; e.g. _curIndex 5 and unclaimed gives cells 0-3 state 2,
			// cell 4 state 1 and cells 5+ state 0.
			int state = 0;
			if(i < _curIndex - 1)
			{
				state = 2;
			}
			else if(i == _curIndex - 1)
			{
				_selectItem = uiRewardItem;

				if(isClaimed)
				{
					state = 2;
				}
				else
				{
					state = 1;
				}
			}

            uiRewardItem.InitItem(itemId, isCurrency, lrd._count, rareLevel, state, iconPath, grooveIcon);
		}
		Reposition();
		RefreshClaimButton();
		RefreshSelectItem();
		_uiRewardGrids.repositionNow = true;
		// With _curIndex 5 the text shows 5 once claimed and 4 before, filling the placeholder of
		// the localized format read in Awake.
		int selectIndex = isClaimed ? _curIndex : _curIndex - 1;
		_uiDescription.text = string.Format(_descLocalize, selectIndex.ToString());
	}

	public override void OnCloseNode()
	{
		_uiScrollView.onDragStarted -= OnDragStart;
	}

	private void Awake()
	{
		_descLocalize = Localization.instance.Get("IDS_LOGIN_REWARD_DESCRIPTION");
	}

	private void OnDragStart()
	{
		return;
	}

	private void Reposition()
	{
		Vector3 pos = Vector3.zero; //top
		// An index below 15 keeps the top (y 33); otherwise the panel springs to 415 for 31-day
		// months or to 303.
		pos.y = Singleton<UILoginRewardManager>.Instance.CurIndex < 15 ? 33f : 
			_oneMoreRow ? 415f : 303f;
		SpringPanel.Begin(_uiScrollView.panel.cachedGameObject, pos, 8.0f);
	}

	private void RefreshClaimButton()
	{
		_uiClaimButton.isEnabled = !Singleton<UILoginRewardManager>.Instance.IsClaimed;
	}

	public void RefreshSelectItem()
	{
		_selectItem.SetState(Singleton<UILoginRewardManager>.Instance.IsClaimed ? 2 : 1);
	}

	#region Action
	void Message_Claim_Button()
	{
		Singleton<UILoginRewardManager>.Instance.ClaimLoginReward();
	}

	void Message_Close_Button()
	{
		Singleton<UILoginRewardManager>.Instance.CloseLoginRewards();
	}
	#endregion
}
