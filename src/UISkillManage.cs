/*
 * Drives the skill-management panel, which lists the current role's active or passive skills in a
 * centered scroll list and shows the centered skill's level, learn requirement, material cost and
 * currency cost, then sends upgrade requests. Awake caches widgets by path. OnOpenNode registers
 * UI events and runs Init, which loads skill tables, picks the starting tab and centers a focus
 * item. Centering a list item selects it and fills the description through RefreshLevelDesc, which
 * also sets curLevelData, buyMaterialInfo and isScEnought; Message_Upgrade reads these three to
 * choose between a currency prompt, a material purchase or a server request. LockButtons saves and
 * restores collider states, with InitButtonCollidersStates taking the first snapshot.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class UISkillManage : UINodeDelegate {
	TweenScale tabActiveSelect;
	TweenScale tabPassiveSelect;
	
	UILabel skillLvSpec;
	UILabel skillDesc;
	UILabel skillLearnLv;
	UILabel skillMaxLv;
    
	GameObject skillMaterialGo;
	UITexture skillMaterials;
	UISprite skillMaterialBg;
	UILabel skillMaterialCount;
	
	UIButton skillUpgrade;
	UILabel skillUpgradeHCCount;
	
	UIListContainer listContainer;
	UIScrollView listScrollview;
	
	UIToggle activeTabToggle;
	UIToggle passiveTabToggle;
	
	UIGrid listGrid;
	UICenterOnChild centerChild;
    UILabel psLabel;
	UISkillDisplayItemTemplate curSelectItem;

    SkillLevelDataList skillLevelDataList;
    SkillDataList skillDataList;

    /// <summary>
    /// True while the passive tab's list is shown; showSkillList sets it and OnCenterItem reads it
    /// to decide which last-centered index to store.
    /// </summary>
    bool _isPassive = false;
	static int NONE_INDEX = -1;
	int lastActiveCenteredIndex = 0;
	int lastPassiveCenteredIndex = 0;
	/// <summary>
	/// Index in the shown list of the skill the upgrade manager reports as upgradable, or
	/// NONE_INDEX (-1) when there is none; SetFocusItem and DoCenterIndex center on it.
	/// </summary>
	int curUpgradableIndex = NONE_INDEX;
	GameObject curCenterItem;
    /// <summary>
    /// Level record of the centered skill; Message_Upgrade, the refresh methods and the event
    /// handlers read its _skillId and _skillLevelId.
    /// </summary>
    SkillLevelData curLevelData;
	
	/// <summary>
	/// Non-null only while the centered skill's owned material is below its cost, so
	/// Message_Upgrade and Message_icon start a purchase instead of an upgrade.
	/// </summary>
	BuyMaterialManager.MaterialBuyInfo buyMaterialInfo;
	UISprite activeUnselectArrow;
	UISprite activeSelectArrow;
	UISprite passiveUnselectArrow;
	UISprite passiveSelectArrow;
	UISprite addButton;
	
	/// <summary>
	/// Sprite names taken in Awake; SetArrowTips assigns them to the tab arrows and clears the
	/// arrows with string.Empty.
	/// </summary>
	string greenArrowName = string.Empty;
	string redArrowName = string.Empty;
	
    private List<SkillData> curSkillDataList;

    public BoxCollider[] _allButtons;

    /// <summary>
    /// Enabled flags matched by index to _allButtons; LockButtons writes them when locking and
    /// reads them back when unlocking.
    /// </summary>
    bool[] _lastButtonCollidersStates;

    /// <summary>
    /// Enabled flags matched by index to listContainer._itemList; it is sized from the item count
    /// at the time it is written.
    /// </summary>
    bool[] _lastItemCollidersStates;

    /// <summary>
    /// Set by OnOpenNode(object[]) when any argument is passed; Message_Close then returns to the
    /// previous node instead of the town HUD.
    /// </summary>
    private bool isOpenPrevious = false;
    /// <summary>
    /// Written by RefreshLevelDesc from role.sc against the level's _costSc; false makes
    /// Message_Upgrade show the currency prompt.
    /// </summary>
    private bool isScEnought = true;
	
    enum LEVEL_DATA_TYPE{
        ALL,
        ACTIVE,
        PASSIVE
    }
	
	void Awake()
	{
		// Each widget is found by a fixed child path, so renaming a node in the prefab breaks the
		// matching lookup here.
		Transform tr = transform;
		tabActiveSelect = tr.FindChild("Frame/Tabs/Active/Select").GetComponent<TweenScale>();
		tabPassiveSelect = tr.FindChild("Frame/Tabs/Passive/Select").GetComponent<TweenScale>();
        
		skillLvSpec = tr.FindChild("Frame/Desc/SkillLvSpec").GetComponent<UILabel>();
		skillDesc = tr.FindChild("Frame/Desc/SkillDesc").GetComponent<UILabel>();
		skillLearnLv = tr.FindChild("Frame/Desc/RequireLevel").GetComponent<UILabel>();
		skillMaxLv = tr.FindChild("Frame/Desc/ReachMaxLevel").GetComponent<UILabel>();
        
		skillMaterialGo = tr.FindChild("Frame/Material").gameObject;
		skillMaterials = tr.FindChild("Frame/Material/icon").GetComponent<UITexture>();
		skillMaterialBg = tr.FindChild("Frame/Material/icon/bg").GetComponent<UISprite>();
		skillMaterialCount = tr.FindChild("Frame/Material/count").GetComponent<UILabel>();
		addButton = tr.FindChild("Frame/Material/icon/AddSprite").GetComponent<UISprite>();
		
		skillUpgrade = tr.FindChild("Frame/Upgrade").GetComponent<UIButton>();
		skillUpgradeHCCount = tr.FindChild("Frame/Upgrade/count").GetComponent<UILabel>();
		
		listContainer = tr.FindChild("Frame/ListPanel").GetComponent<UIListContainer>();
		listScrollview = tr.FindChild("Frame/ListPanel").GetComponent<UIScrollView>();
		listGrid = tr.FindChild("Frame/ListPanel/grid").GetComponent<UIGrid>();
		centerChild = tr.FindChild("Frame/ListPanel/grid").GetComponent<UICenterOnChild>();
		psLabel = tr.FindChild("Frame/PS/Label").GetComponent<UILabel>();
		activeTabToggle = tr.FindChild("Frame/Tabs/Active").GetComponent<UIToggle>();
		passiveTabToggle = tr.FindChild("Frame/Tabs/Passive").GetComponent<UIToggle>();
		
		activeSelectArrow = tr.FindChild("Frame/Tabs/Active/Select/Red").GetComponent<UISprite>();
		activeUnselectArrow = tr.FindChild("Frame/Tabs/Active/UnSelect/Red").GetComponent<UISprite>();
		passiveSelectArrow = tr.FindChild("Frame/Tabs/Passive/Select/Red").GetComponent<UISprite>();
		passiveUnselectArrow = tr.FindChild("Frame/Tabs/Passive/UnSelect/Red").GetComponent<UISprite>();
		
		UISprite greenArrow = tr.FindChild("Frame/Tabs/Green").GetComponent<UISprite>();
		if(greenArrow != null)
		{
			greenArrowName = greenArrow.spriteName;
		}
		// The red sprite name is read from the active Select arrow here, before SetArrowTips can
		// clear that sprite name.
		UISprite redArrow = activeSelectArrow;
		if(redArrow != null)
		{
			redArrowName = redArrow.spriteName;
		}
	}
	
    /// <summary>
    /// Runs on every open. The skill tables are loaded before InitialTab because GetLevelDataList
    /// and showSkillList read skillLevelDataList, and onCenter is set before the list is built so
    /// the first centering reaches OnCenterItem.
    /// </summary>
    void Init()
    {
        SetScrollCallback();
        skillDataList = EWDataManager.Instance.GetDataFromCache<SkillDataList>(
                "JsonData/SkillData");
        skillLevelDataList = EWDataManager.Instance.GetDataFromCache<SkillLevelDataList>(
                "JsonData/SkillLevelData");
        
        curSkillDataList = SkillUpgradeManager.Instance.GetVisibleDataList();
        centerChild.onCenter = OnCenterItem;
		RefreshTotalPowerScore();
		InitialTab();
		// Re-enables centering, which OnCloseNode turns off.
		centerChild.enabled = true;	

		StartCoroutine(SetFocusItem());
    }
	
	/// <summary>
	/// Opens the passive tab only when no active skill is upgradable and a passive one is; in every
	/// other case, including neither, it opens the active tab.
	/// </summary>
	void InitialTab()
	{
		ArrayList activeArray = GetLevelDataList(LEVEL_DATA_TYPE.ACTIVE);
		ArrayList passiveArray = GetLevelDataList(LEVEL_DATA_TYPE.PASSIVE);
		SkillLevelData lastActiveLevelData = FindLastUpgradeLevelData(activeArray);
		SkillLevelData lastPassiveLevelData = FindLastUpgradeLevelData(passiveArray);
		if(lastActiveLevelData == null)
		{
			if(lastPassiveLevelData != null)
			{
				PassiveItems();
				passiveTabToggle.value = true;
				passiveTabToggle.startsActive = true;
			}
			else
			{
				ActiveItems();
				activeTabToggle.value = true;
				activeTabToggle.startsActive = true;
			}
		}
		else
		{
			ActiveItems();
			activeTabToggle.value = true;
			activeTabToggle.startsActive = true;
		}
	}

    /// <summary>
    /// Returns null when the role has no entry for the skill; callers treat that as level 0.
    /// </summary>
    RoleInfo.SkillInfo getRoleSkillInfo(string skillId)
    {
        Dictionary<string, RoleInfo.SkillInfo> skillDict 
            = PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict;
        if(skillDict.ContainsKey(skillId))
        {
            return skillDict[skillId];
        }
        return null;
    }
	
    void SetScrollCallback()
	{
		listScrollview.onDragStarted = OnScrollStart;
	}
	
	/// <summary>
	/// Clears the highlight when a drag begins; the next onCenter callback selects whatever item
	/// ends up centered.
	/// </summary>
	void OnScrollStart()
	{
		if(curSelectItem != null)
		{
			curSelectItem.UnSelect();
		}
	}
    
	/// <summary>
	/// Recenters now, then waits for the end of the frame and centers on the upgradable item, or on
	/// child 0 when curUpgradableIndex is NONE_INDEX.
	/// </summary>
	IEnumerator SetFocusItem()
	{
		centerChild.Recenter();
		yield return new WaitForEndOfFrame();
		centerChild.CenterOn(listGrid.GetChild(curUpgradableIndex > -1 ? curUpgradableIndex : 0));
	}
	
	void PassiveItems()
	{		
		showSkillList(true);
		// Resets the tab highlight to its tween start scale and replays the tween each time the
		// tab is shown.
		tabPassiveSelect.transform.localScale = tabPassiveSelect.from;
		tabPassiveSelect.ResetToBeginning();
		tabPassiveSelect.enabled = true;
	}
	
	void ActiveItems()
	{
		showSkillList(false);
		tabActiveSelect.transform.localScale = tabActiveSelect.from;
		tabActiveSelect.ResetToBeginning();
		tabActiveSelect.enabled = true;
	}
	
	/// <summary>
	/// Builds the list from the manager's visible skills in their order. It keeps only skills whose
	/// _class matches the role type and looks up the level record for the role's current level,
	/// with level 0 for an unlearned skill. Skills with no record for that level are dropped, and
	/// the type filters on _isPassive, ACTIVE taking the non-passive ones.
	/// </summary>
	ArrayList GetLevelDataList(LEVEL_DATA_TYPE type = LEVEL_DATA_TYPE.ALL)
	{
		ArrayList retList = new ArrayList();
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		foreach(SkillData data in curSkillDataList)
		{
			if(role.roleType != RoleInfo.ConvertRoleTypeFromStrToEnum(data._class))
			{
				continue;
			}
			int curLevel = 0;
            RoleInfo.SkillInfo skillInfo = getRoleSkillInfo(data._skillId);
            if(skillInfo != null)
			{
				curLevel = skillInfo.skillLv;
			}
            SkillLevelData levelData = skillLevelDataList.GetDataWithIdLevel(data._skillId, curLevel);
			if(levelData != null)
			{
                if(type == LEVEL_DATA_TYPE.ALL)
				{
					retList.Add(levelData);
				}
				else if(type == LEVEL_DATA_TYPE.PASSIVE)
				{
					
                    if(data._isPassive && levelData != null)
					{
						retList.Add(levelData);
					}
				}
				else
				{
                    if(!data._isPassive && levelData != null)
					{
						retList.Add(levelData);
					}
				}
			}
		}
		
		return retList;
	}
	
	/// <summary>
	/// Returns the first record in list order that the role has reached the unlock level for and
	/// that is not at max level, or null when none qualifies, including for an empty list.
	/// </summary>
	SkillLevelData FindLastUpgradeLevelData(ArrayList list)
	{
		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		foreach(SkillLevelData data in list)
		{
			
            if(data != null && role.level >= data._unlockLevel && !data._isMaxLevel)
			{
				return data;
			}
		}
		
		return null;
	}
	
	
	/// <summary>
	/// Rebuilds the list for one tab and resets curUpgradableIndex first, so a value from the other
	/// tab never carries over.
	/// </summary>
	void showSkillList(bool isPassive)
	{
		_isPassive = isPassive;
		ArrayList list = null;
		curUpgradableIndex = NONE_INDEX;
		if(isPassive)
		{
			list = GetLevelDataList(LEVEL_DATA_TYPE.PASSIVE);
			SkillLevelData data = SkillUpgradeManager.Instance.curUpgradablePassive;
			if(data != null)
			{
				// ArrayList.IndexOf returns -1 when the record is not in this list, which equals
				// NONE_INDEX.
				curUpgradableIndex = list.IndexOf(data);
			}
		}
		else
		{
			list = GetLevelDataList(LEVEL_DATA_TYPE.ACTIVE);
			SkillLevelData data = SkillUpgradeManager.Instance.curUpgradableActive;
			if(data != null)
			{
				curUpgradableIndex = list.IndexOf(data);
			}
		}
		RefreshItems(list);

	}
	
	void RefreshItems(ArrayList list)
    {
		listContainer.InitList(list, true);
    }
	
	
    /// <summary>
    /// Called when a child becomes centered. It unselects the previous item, selects the new one
    /// and stores the child's grid index for the current tab, which Message_Active and
    /// Message_Passive use as a fallback focus.
    /// </summary>
    void OnCenterItem(GameObject centerItem)
    {
		if(centerItem == null){
			return;
		}
		if(curCenterItem != null)
		{
			UnSelectItem(curCenterItem);
		}
		curCenterItem = centerItem;
		SelectItem(curCenterItem);
		
		if(_isPassive)
		{
			lastPassiveCenteredIndex = listGrid.GetIndex(centerChild.centeredObject.transform);
		}
		else
		{
			lastActiveCenteredIndex = listGrid.GetIndex(centerChild.centeredObject.transform);
		}
    }
	
	/// <summary>
	/// Only objects with a UISkillDisplayItemTemplate change state; the item's SkillLevelId fills
	/// the description and sets curLevelData.
	/// </summary>
	void SelectItem(GameObject go)
	{
		if(go != null)
		{
			UISkillDisplayItemTemplate item = go.transform.GetComponent<UISkillDisplayItemTemplate>();
			if(item != null)
			{
				curSelectItem = item;
				item.Select();
				RefreshLevelDesc(item.SkillLevelId);
				curLevelData = skillLevelDataList.GetConfig(item.SkillLevelId);
			}
		}
	}
	
	void UnSelectItem(GameObject go)
	{
		if(go != null)
		{
			UISkillDisplayItemTemplate item = go.transform.GetComponent<UISkillDisplayItemTemplate>();
			if(item != null)
			{
				item.UnSelect();
			}
			// curLevelData is cleared even when the object has no template; in OnCenterItem,
			// SelectItem sets it again right after.
			curLevelData = null;
		}
	}
	
	void RefreshTotalPowerScore()
	{
        psLabel.text = PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString();
	}
	
    /// <summary>
    /// Moves curLevelData to the record for the role's current level of the same skill, read from
    /// skillsDict after an upgrade has been parsed; with no role entry it is left as it was.
    /// </summary>
    void RefreshCurLevelData()
    {
        RoleInfo.SkillInfo skillInfo = getRoleSkillInfo(curLevelData._skillId);
        int curLevel = 0;
        if(skillInfo != null)
        {
            curLevel = skillInfo.skillLv;
            curLevelData = skillLevelDataList.GetDataWithIdLevel(curLevelData._skillId, curLevel);
        }
    }
	
	
	/// <summary>
	/// Pushes the refreshed curLevelData into the centered list item so its display shows the new
	/// level.
	/// </summary>
	void RefreshCurListItem()
	{
		if(curCenterItem != null)
		{
			UISkillDisplayItemTemplate item = curCenterItem.transform.GetComponent<UISkillDisplayItemTemplate>();
			if(item != null)
			{			
                item.DataObject = curLevelData;
				item.RefreshProps();
			}
		}
	}
	
    /// <summary>
    /// Fills every description widget for one level record and sets buyMaterialInfo and
    /// isScEnought, which decide what the upgrade button does. buyMaterialInfo is cleared first so
    /// a value left from the previous skill is never used; an empty id returns with it still null.
    /// </summary>
    void RefreshLevelDesc(string skillLevelId)
    {
		buyMaterialInfo = null;
		if(string.IsNullOrEmpty(skillLevelId))
        {
            return;
        }
        SkillLevelData levelData = skillLevelDataList.GetConfig(skillLevelId);
        int maxLevel = skillLevelDataList.GetMaxSkillLevel(levelData._skillId);
        SkillData skillData = skillDataList.GetSkillData(levelData._skillId);
        RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        
        if(levelData != null && skillData != null)
        {			
            // Shows level over max level, e.g. level 3 of 10 becomes "3/10" inside the localized
            // level format.
            string curLvString = string.Format("{0}/{1}", levelData._level, maxLevel);
			string lvFormat = Localization.instance.Get("IDS_LEVEL");
            skillLvSpec.text = String.Format(lvFormat, curLvString);
            if(role.level < levelData._unlockLevel)
            {
                string format = Localization.instance.Get("IDS_SKILL_CONDITION_LEARN");
                string lvDesc = String.Format(format, levelData._unlockLevel);
                skillLearnLv.text = lvDesc;
            }
            else
            {
                skillLearnLv.text = string.Empty;
            }
            
    		string desc = Localization.instance.Get(levelData._descriptionIds);
            skillDesc.text = desc;
            
            if(!string.IsNullOrEmpty(levelData._costItem))
            {
                NGUITools.SetActive(skillMaterialGo, true);
                ItemDisplayDataList dataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>(
                        "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
                ItemDisplayData displayData = dataList.GetItemDisplayData(levelData._costItem);
				if(displayData != null)
                {
                	UIUtils.RemoveIconTouchCallbacks(this);
               		
					skillMaterials.mainTexture = EWDataManager.Instance.LoadData(
                        displayData.GetIconPath()) as Texture2D;

                    skillMaterialBg.spriteName = UIUtils.GetItemBgSpriteName(displayData.itemRareLevel);
					
					// Owned count comes from the inventory, and stays 0 when the material is not
					// stored.
					int costCount = 0;
					if(!string.IsNullOrEmpty(levelData._costItem))
					{
						InventoryStorage storage = SkillUpgradeManager.Instance.GetInventoryStorage();
						InventoryItemMaterial mat = storage.GetMat(levelData._costItem);
						if(mat != null)
						{
							costCount = mat.count;
						}
					}

                    skillMaterialCount.text = string.Format("{0}/{1}", costCount, levelData._costItemCount);

					// E.g. owning 2 of a required 5 shows "2/5" in red and records a shortfall of
					// 3 with 2 owned. Owning 5 or more shows green, hides the add sprite and
					// attaches an item-info touch callback to the icon instead.
					if(costCount < levelData._costItemCount)
					{
						skillMaterialCount.color = Color.red;
						
						buyMaterialInfo = new BuyMaterialManager.MaterialBuyInfo();
						buyMaterialInfo.HcPrice = displayData.itemHcBuyPrice;
						buyMaterialInfo.matId = displayData.itemId;
						buyMaterialInfo.matName = displayData.nameId;
						buyMaterialInfo.needBuyMatCount = levelData._costItemCount - costCount;
						buyMaterialInfo.owndMatCount = costCount; 
						
						NGUITools.SetActive(addButton.gameObject, true);
						
					}
					else
					{
						NGUITools.SetActive(addButton.gameObject, false);
						skillMaterialCount.color = Color.green;
						buyMaterialInfo = null;
                    	UIUtils.AddItemIconTouchCallbak(skillMaterials.gameObject, displayData.itemId, this, -1, 0);
					}
                }
            } 
            else 
            {
                // A level with no cost item clears the material widgets, drops any purchase info
                // and hides the whole material block.
                skillMaterials.mainTexture = null;
                skillMaterialBg.spriteName = string.Empty;
                skillMaterialCount.text = string.Empty;
				buyMaterialInfo = null;
				NGUITools.SetActive(addButton.gameObject, false);
                NGUITools.SetActive(skillMaterialGo, false);
            }
			
			// A currency cost of 0 shows the localized free text instead of a number.
			if(levelData._costSc == 0)
			{
				skillUpgradeHCCount.text = Localization.instance.Get("IDS_FREE");
			}
			else
			{
                skillUpgradeHCCount.text = string.Format("{0}", levelData._costSc);
			}
			
            if(role.sc < levelData._costSc)
            {
                skillUpgradeHCCount.color = Color.red;
                this.isScEnought = false;
            }
            else
            {
                skillUpgradeHCCount.color = Color.white;
                this.isScEnought = true;
            }
			
            // At max level the material icon, count and the upgrade button are hidden and the cost
            // text is cleared; below max they are shown again, because the same widgets are reused
            // for every skill.
            if(levelData._level >= maxLevel)
            {
				skillMaxLv.text = Localization.instance.Get("IDS_SKILL_UPGRADE_LEARNED");
			
                skillUpgradeHCCount.text = string.Empty;
                NGUITools.SetActive(skillMaterials.gameObject, false);
                NGUITools.SetActive(skillMaterialBg.gameObject, false);
                NGUITools.SetActive(skillMaterialCount.gameObject, false);
				NGUITools.SetActive(skillUpgrade.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(skillMaterials.gameObject, true);
                NGUITools.SetActive(skillMaterialBg.gameObject, true);
                NGUITools.SetActive(skillMaterialCount.gameObject, true);
                NGUITools.SetActive(skillUpgrade.gameObject, true);
				
				skillMaxLv.text = string.Empty;
            }

            // The button stays visible but disabled while the role is below the unlock level.
            if(role.level < levelData._unlockLevel || levelData._level >= maxLevel)
            {
				skillUpgrade.isEnabled = false;
            }
            else
            {
                skillUpgrade.isEnabled = true;
            }
        }  
    }
	
	/// <summary>
	/// Reads two packed fields from the event parameter: the low byte sets the passive tab arrows
	/// and the next byte sets the active tab arrows. E.g. 0x0102 gives passive type 2 and active
	/// type 1, each mapped to the red sprite for UpgradableType.NORMAL and the green one for
	/// UpgradableType.GREEN. A parameter of 0 or less, or any other type value, leaves the arrows
	/// with no sprite.
	/// </summary>
	void SetArrowTips(int para)
	{
		passiveSelectArrow.spriteName = string.Empty;
		passiveUnselectArrow.spriteName = string.Empty;
		activeSelectArrow.spriteName = string.Empty;
		activeUnselectArrow.spriteName = string.Empty;
		
		if(para > 0)
		{
			int retType = para & 0xff;
			if(retType == (int)UpgradableType.NORMAL)
			{
				passiveSelectArrow.spriteName = redArrowName;
				passiveUnselectArrow.spriteName = redArrowName;
			}
			else if(retType == (int)UpgradableType.GREEN)
			{
				passiveSelectArrow.spriteName = greenArrowName;
				passiveUnselectArrow.spriteName = greenArrowName;
			}

			retType = (para >> 8)&0xff;
			if(retType == (int)UpgradableType.NORMAL)
			{
				activeSelectArrow.spriteName = redArrowName;
				activeUnselectArrow.spriteName = redArrowName;
			}
			else if(retType == (int)UpgradableType.GREEN)
			{
				activeSelectArrow.spriteName = greenArrowName;
				activeUnselectArrow.spriteName = greenArrowName;
			}
		}
		
	}
	
	/// <summary>
	/// Asks every grid child with a display template to recompute its own arrow.
	/// </summary>
	void SetItemsArrowTips()
	{
		BetterList<Transform> list = listGrid.GetChildList();
		foreach(Transform item in list)
		{
			UISkillDisplayItemTemplate temp = item.GetComponent<UISkillDisplayItemTemplate>();
			if(temp != null)
			{
				temp.RefreshArrowState();
			}
		}
		
	}

    public void OnToggled(GameObject go)
    {
    }
	
	//button action messages
	void Message_Active()
	{
		if(_isPassive)
		{
			_isPassive = false;
			ActiveItems();
			curUpgradableIndex = curUpgradableIndex == NONE_INDEX ? 
				lastActiveCenteredIndex : curUpgradableIndex;
			StartCoroutine(DoCenterIndex());
		}

	}
	
	void Message_Passive()
	{
		if(!_isPassive)
		{
			_isPassive = true;
			PassiveItems();
			curUpgradableIndex = curUpgradableIndex == NONE_INDEX ? 
				lastPassiveCenteredIndex : curUpgradableIndex;
			StartCoroutine(DoCenterIndex());
		}
	}
	
	/// <summary>
	/// Centers child 0, then after one more frame end centers the target index, so the target is
	/// centered after the list rebuilt by the tab switch.
	/// </summary>
	IEnumerator DoCenterIndex()
	{
		yield return new WaitForEndOfFrame();
		centerChild.CenterOn(listGrid.GetChild(0));
		yield return new WaitForEndOfFrame();
		centerChild.CenterOn(listGrid.GetChild(curUpgradableIndex));
	}

	/// <summary>
	/// Checks currency first, then a material shortfall, and only then sends the upgrade request
	/// with the centered skill id; the tutorial condition is checked on every branch.
	/// </summary>
	void Message_Upgrade()
	{
		if(!this.isScEnought){
			string msgScNotEnough =  Localization.instance.Get("IDS_SC_NOT_ENOUGH");
			UIMessageBoxManager.Instance.ShowMessageBox(
                    msgScNotEnough,
                    null,
                    MB_TYPE.MB_OKCANCEL,
                    this.OnBuySCMessageBoxCallback,
                    true);
		} else if(buyMaterialInfo != null){
			SingletonPtr<BuyMaterialManager>.Instance.BuyOne(buyMaterialInfo);
		} else {
			SydanoClient.Instance().SendBnMessage(CGSGenerator.SkillUpgrade(this.curLevelData._skillId), 
				OnCGSSkillUpgrade, true);
		}
		
        TutorialManager.Instance.CheckCondition (
                TriggerConditions.OnClickSkillUpdateButton);
	}

	
	/// <summary>
	/// Only the OK button subscribes to the exchange callback and opens the exchange node on top.
	/// </summary>
	void OnBuySCMessageBoxCallback(ID_BUTTON buttonID)
	{
		if(buttonID == ID_BUTTON.ID_OK)
		{
			HCExchangeManager.Instance.ExchangedCallbacks += OnBuyScCallback;
			UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
		}
	}
	
	/// <summary>
	/// Unsubscribes itself first, so each confirmed prompt refreshes the description once after an
	/// exchange.
	/// </summary>
	void OnBuyScCallback()
	{
		HCExchangeManager.Instance.ExchangedCallbacks -= OnBuyScCallback;
		RefreshLevelDesc(curLevelData._skillLevelId);
	}
	
    /// <summary>
    /// On success the role, item and skill data are parsed before any refresh, since
    /// RefreshCurLevelData reads the new level from skillsDict. curLevelData then moves to the new
    /// level before the list item and description are redrawn, and the tracing calls below read the
    /// new level. A failure shows the server error box and changes nothing.
    /// </summary>
    void OnCGSSkillUpgrade(BnMessage message)
    {
        if(message.IsMessageSuccess())
        {
            Hashtable cgsResult = message.GetRecvReturnData();
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.
                ParseCgsResultForRole(cgsResult);
            
            List<int> newItems = new List<int>();
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(cgsResult, ref newItems);
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsSkillData(cgsResult);
			
            RefreshTotalPowerScore();
            RefreshCurLevelData();
			
			UIEventManager.PushEvent(UIEventType._TYPE_ON_NEW_SKILL_LEVELUPED, true);
			RefreshCurListItem();
            RefreshLevelDesc(curLevelData._skillLevelId);

			// buyMaterialInfo here is whatever the RefreshLevelDesc call above left; the traced
			// count is shortfall plus owned, e.g. 3 + 2 = 5, the full _costItemCount.
			if(buyMaterialInfo != null)
			{
				PluginManager.Instance.TraceItemSinkEvents(
					buyMaterialInfo.matId, "LEVEL_UP", buyMaterialInfo.needBuyMatCount+buyMaterialInfo.owndMatCount , null);
			}
			
			// The play mode reads as solo when LevelManager has no current companion id and as
			// multiplayer otherwise.
			PluginManager.Instance.TraceOnEvent(this.curLevelData._skillId, 
                                                "PROG", 
                                                "LEVEL_UP", 
                                                "SKILL", 
                                                true,
                                                PluginManagerConst.MissionID,
                                                this.curLevelData._level, 
                                                "rec_ps", 
                                                PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString(), 
                                                "playmode", 
                                                string.IsNullOrEmpty(LevelManager.Instance.CurrentAiBroId) 
                                                ? "MISSION_SOLO_MODE" : "MISSON_MULTIPLAYER_MODE");
			
			PluginManager.Instance.TraceCurrencyEvents(cgsResult, "Skill", "LevelUp", 
				this.curLevelData._skillLevelId, "Skill", string.Empty, 0);
        }
        else
        {
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
        }
    }

	/// <summary>
	/// Icon taps buy only while a shortfall is recorded; with enough material the icon's own touch
	/// callback added in RefreshLevelDesc handles the tap.
	/// </summary>
	void Message_icon()
	{
		if(buyMaterialInfo != null)
		{
			SingletonPtr<BuyMaterialManager>.Instance.BuyOne(buyMaterialInfo);
		}
	}
	
	void Message_Close()
	{
		if(isOpenPrevious)
		{
			UIManager.Instance.OpenPreviousUINode();
		}
		else
		{
			this.Close();
			UIManager.Instance.OpenTownhudUINode("SkillManage");
		}

		TutorialManager.Instance.CheckCondition(
			TriggerConditions.OnCloseSkillManage);
	}
	
	/// <summary>
	/// Material purchases and currency updates redraw the description, since both change the counts
	/// and colors, and refresh the item arrows. An upgradable-skill event updates the tab arrows
	/// and a level-up refreshes only the item arrows.
	/// </summary>
	void OnEventmessage(UIEventType eventType, int param)
	{
		if(eventType == UIEventType._TYPE_ON_NEW_BUY_MATERIAL)
		{
			RefreshLevelDesc(curLevelData._skillLevelId);
			SetItemsArrowTips();
		}
		else if(eventType == UIEventType._TYPE_ON_NEW_SKILL_UPGRADABLE)
		{
			SetArrowTips(param);
		}
		else if(eventType == UIEventType._TYPE_ON_UPDATE_SC)
		{
			RefreshLevelDesc(curLevelData._skillLevelId);
			SetItemsArrowTips();
		}
		else if(eventType == UIEventType._TYPE_ON_NEW_SKILL_LEVELUPED)
		{
			SetItemsArrowTips();
		}
	}

    /// <summary>
    /// Any argument count above zero marks the panel as opened from another node.
    /// </summary>
    public override void OnOpenNode(object[] args){
		isOpenPrevious = false;
		if(args.Length > 0){
			isOpenPrevious = true;
		}
		OnOpenNode();
	}

    /// <summary>
    /// Registers the four events before Init so changes pushed during setup are handled. The
    /// collider snapshot is taken after Init has built the list items, and the tutorial check waits
    /// for the end of the first frame.
    /// </summary>
    public override void OnOpenNode()
    {
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_NEW_BUY_MATERIAL, OnEventmessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_NEW_SKILL_UPGRADABLE, OnEventmessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_NEW_SKILL_LEVELUPED, OnEventmessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_SC, OnEventmessage, this);		
		UIEventManager.PushEvent(UIEventType._TYPE_ON_UISKILLUPGRADE_SHOW, true);
		
        Init();
       
		InitButtonCollidersStates();

        StartCoroutine(CheckConditionAfterFirstFrame());
    }

    /// <summary>
    /// Unregisters this object's events and resets the focus state; lastPassiveCenteredIndex is
    /// kept as it is.
    /// </summary>
    public override void OnCloseNode()
    {
		skillMaterials.mainTexture = null; 
		isOpenPrevious = false;
		UIEventManager.UnRegObject(this, UIEventType._TYPE_UNKOWN_);
		lastActiveCenteredIndex = 0;
		curUpgradableIndex = -1;
		centerChild.enabled = false;
    }

    /// <summary>
    /// With bLockAll true it saves every collider state and leaves at most one control enabled,
    /// returning its transform or null. LockButtons(true, 2) disables all buttons and enables only
    /// item 2's collider, while LockButtons(true, -1, "Upgrade") enables only the button named
    /// "Upgrade" and no item. With bLockAll false it restores the saved states.
    /// </summary>
    public Transform LockButtons(bool bLockAll, int exceptItemIndex = -1, string exceptButtonName = "")
    {
        Transform trButton = null;
        if (bLockAll)
        {
            for (int i = 0; i < _allButtons.Length; i++)
            {
                _lastButtonCollidersStates[i] = _allButtons[i].enabled;
                // Buttons are considered only when no item index is given; a name matching no
                // button leaves all buttons off.
                bool bEnableThis = exceptItemIndex < 0 && _allButtons[i].transform.name == exceptButtonName;
                _allButtons[i].enabled = bEnableThis;
                if (bEnableThis)
                {
                    trButton = _allButtons[i].transform;
                }
            }

            // _lastItemCollidersStates is sized again here, as the item list grows when a tab with
            // more items is shown. A later list item overwrites trButton, so an
            // unlocked item wins over a button.
            _lastItemCollidersStates = new bool[listContainer._itemList.Count];
            for (int i = 0; i < listContainer._itemList.Count; i++)
            {
                BoxCollider boxCollider = listContainer._itemList[i].GetComponent<BoxCollider>();
                _lastItemCollidersStates[i] = boxCollider.enabled;
                boxCollider.enabled = i == exceptItemIndex;
                if (boxCollider.enabled)
                {
                    trButton = boxCollider.transform;
                }
            }
        }
        else
        {
            // Restoring reads the arrays from the last lock or from InitButtonCollidersStates, so
            // it relies on one of them having run first.
            for (int i = 0; i < _allButtons.Length; i++)
            {
                bool bEnable = _lastButtonCollidersStates[i];
                _allButtons[i].enabled = bEnable;
            }

            for (int i = 0; i < _lastItemCollidersStates.Length; i++)
            {
                listContainer._itemList[i].GetComponent<BoxCollider>().enabled = _lastItemCollidersStates[i];
            }
        }

        return trButton;
    }

    /// <summary>
    /// Takes the starting snapshot of button and item colliders so an unlock without a prior lock
    /// restores states from the time the panel opened.
    /// </summary>
    void InitButtonCollidersStates()
    {
        _lastButtonCollidersStates = new bool[_allButtons.Length];
        for (int i = 0; i < _allButtons.Length; i++)
        {
            _lastButtonCollidersStates[i] = _allButtons[i].enabled;
        }

        _lastItemCollidersStates = new bool[listContainer._itemList.Count];
        for (int i = 0; i < _lastItemCollidersStates.Length; i++)
        {
            _lastItemCollidersStates[i] = listContainer._itemList[i].GetComponent<BoxCollider>().enabled;
        }
    }

    /// <summary>
    /// Delays the open-panel tutorial check until the end of the first frame after opening.
    /// </summary>
    IEnumerator CheckConditionAfterFirstFrame()
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.CheckCondition(TriggerConditions.OnOpenSkillManage);
    }
}
