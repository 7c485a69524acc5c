using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// VIP benefits screen, opened on top of the current screen. The top shows the player's VIP level
/// and the progress to the next one; the page below shows one paid level at a time: its cost, its
/// perks (those that differ from the level below, new ones marked) and, when some perks carry on
/// unchanged, the "includes the previous level" tip. Left and right browse the levels.
/// </summary>
public class UIVIP : UINodeDelegate
{
	private const string NodeName = "UIVIP";

	/// <summary>
	/// Level the next open shows; 0 means the player's next level.
	/// </summary>
	private static int _levelToOpen;

	private UILabel _vipLevelLabel;
	private UIProgressBar _vipProgressBar;
	private UILabel _vipTipsLabel;

	private UILabel _pageTitleLabel;
	private UILabel _pageCostLabel;
	private UITable _benefitTable;
	private GameObject _benefitTemplate;
	private List<GameObject> _benefitPool = new List<GameObject>();
	private GameObject _previousTip;
	private UIButton _leftButton;
	private UIButton _rightButton;

	private bool _isInitialized;
	private int _curLevel;

	/// <summary>
	/// Opens the screen on the page of the given level, e.g. the level a locked feature needs.
	/// </summary>
	public static void OpenNodeToLevel(int level)
	{
		_levelToOpen = level;
		UIManager.Instance.OpenNodeOnTop(NodeName);
	}

	private void Init()
	{
		if (_isInitialized)
		{
			return;
		}
		_isInitialized = true;

		Transform trans = transform;
		_vipLevelLabel = trans.FindChild("Top/VipLevelLabel").GetComponent<UILabel>();
		_vipProgressBar = trans.FindChild("Top/ProgressBar").GetComponent<UIProgressBar>();
		_vipTipsLabel = trans.FindChild("Top/TipsLabel").GetComponent<UILabel>();

		_pageTitleLabel = trans.FindChild("Page/TitleLabel").GetComponent<UILabel>();
		_pageCostLabel = trans.FindChild("Page/CostLabel").GetComponent<UILabel>();
		_benefitTable = trans.FindChild("Page/ScrollView/Table").GetComponent<UITable>();
		_benefitTemplate = trans.FindChild("Page/ScrollView/Table/Item").gameObject;
		// The template shows the first perk; the pool only grows.
		_benefitPool.Add(_benefitTemplate);
		_previousTip = trans.FindChild("Page/PreviousTip").gameObject;
		_leftButton = trans.FindChild("Page/button_left").GetComponent<UIButton>();
		_rightButton = trans.FindChild("Page/button_right").GetComponent<UIButton>();
	}

	public override void OnOpenNode()
	{
		Init();

		int level = _levelToOpen > 0 ? _levelToOpen : VIPManager.Instance.GetNextVipLevel();
		_levelToOpen = 0;

		RefreshTop();
		ShowLevel(level);
	}

	private void RefreshTop()
	{
		VIPManager vip = VIPManager.Instance;
		_vipLevelLabel.text = "VIP " + vip.GetVipLevel().ToString();
		_vipProgressBar.value = vip.GetCurrentVipPercentage();
		if (vip.GetVipLevel() >= vip.GetMaxLevel())
		{
			_vipTipsLabel.text = Localization.instance.Get("IDS_VIP_LEVEL_MAX");
		}
		else
		{
			_vipTipsLabel.text = string.Format(Localization.instance.Get("IDS_VIP_TIPS"), vip.GetCurrentVipSurplus(), vip.GetNextVipLevel());
		}
	}

	/// <summary>
	/// Levels outside 1..max are brought into range.
	/// </summary>
	private void ShowLevel(int level)
	{
		SortedDictionary<int, VIPItem> items = VIPManager.Instance.GetVIPItems();
		int maxLevel = VIPManager.Instance.GetMaxLevel();
		_curLevel = Mathf.Clamp(level, 1, Mathf.Max(1, maxLevel));

		_leftButton.isEnabled = _curLevel > 1;
		_rightButton.isEnabled = _curLevel < maxLevel;

		_pageTitleLabel.text = "VIP " + _curLevel.ToString();

		VIPItem item;
		if (!items.TryGetValue(_curLevel, out item))
		{
			_pageCostLabel.text = string.Empty;
			_previousTip.SetActive(false);
			SetBenefitCount(0);
			return;
		}

		_pageCostLabel.text = item._hcCost.ToString();
		_previousTip.SetActive(item.hasUnchangedBenefit);

		List<VIPItem.Benefit> benefits = item._benefits;
		SetBenefitCount(benefits.Count);
		for (int i = 0; i < benefits.Count; i++)
		{
			Transform row = _benefitPool[i].transform;
			UILabel label = row.FindChild("Label").GetComponent<UILabel>();
			label.text = benefits[i].desc;
			label.color = benefits[i].highlight ? UIUtils.extraAttrTextColor : UIUtils.normalTextColor;
			row.FindChild("NewSprite").gameObject.SetActive(benefits[i].isNew);
		}

		_benefitTable.Reposition();
	}

	/// <summary>
	/// Rows beyond count are hidden, not destroyed.
	/// </summary>
	private void SetBenefitCount(int count)
	{
		while (_benefitPool.Count < count)
		{
			GameObject go = NGUITools.AddChild(_benefitTable.gameObject, _benefitTemplate);
			go.name = "Item" + _benefitPool.Count.ToString("D2");
			_benefitPool.Add(go);
		}
		for (int i = 0; i < _benefitPool.Count; i++)
		{
			_benefitPool[i].SetActive(i < count);
		}
	}

	private void Message_button_left()
	{
		ShowLevel(_curLevel - 1);
	}

	private void Message_button_right()
	{
		ShowLevel(_curLevel + 1);
	}

	private void Message_button_recharge()
	{
		UIManager.Instance.CloseTopNode(NodeName);
		UIManager.Instance.OpenNodeOnTop("UIIAP");
	}

	private void Message_button_close()
	{
		SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
		UIManager.Instance.CloseTopNode(NodeName);
	}
}
