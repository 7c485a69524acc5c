/*
 * Shows a tooltip for the item that GeneralTipsManager has selected; the manager supplies the item
 * id, the inventory slot, the current inventory and the screen point that was clicked. OnOpenNode
 * looks the id up in cached display data and fills the title. Gear then gets an attribute list,
 * and any other item type gets a localized description. For gear, the list is built from the real
 * item in the selected slot (compared with the piece equipped in the same part) when a slot is
 * set, or otherwise from the static display data. Rows go to the list container as
 * InventoryItemPropertyCompare entries. The backgrounds are then resized to the row count, and the
 * panel is moved next to the click point and clamped inside the view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIGeneralTips : UINodeDelegate
{
    private UILabel titleName;
    private UILabel requireLevelVal;
    private UISprite gs;
    private UILabel gsVal;
    private UIWidget bottom;

    // 是否是点击背包中具体物品
    private bool isConcrete;

    // 其他类型tips
    private UILabel otherDesc;
    // 装备类型tips
    private UIListContainer propDescPanel;
    private UIWidget contentBg;
    private UIWidget frameBg;
    private UIWidget frame;
    private UIPanel framePanel;
    
    /// <summary>
    /// View measurements are static: they stay zero until the first RefreshPositon measures the
    /// panel, and every later open of any instance reuses them without measuring again.
    /// </summary>
    static Vector2 CurViewSize = Vector2.zero;
    /// <summary>
    /// Converts screen pixels into UI units: the root's active height divided by Screen.height,
    /// e.g. 720 / 1080 ≈ 0.667.
    /// </summary>
    static float CurViewRate = 0;
    static Vector2 halfScreentSize = Vector2.zero;
    
    // for debug, show itemId instead of it's name
    public static bool _showID = false;
    
    /// <summary>
    /// Height in UI units given to each attribute row when ReHeightContent sizes the backgrounds.
    /// </summary>
    static int colHeight = 45;
    

    /// <summary>
    /// Child references are cached once; the paths in Init must match the prefab hierarchy, or
    /// FindChild returns null and the GetComponent call on it throws.
    /// </summary>
    void Awake()
    {
        Init();
    }

    private void Init()
    {
        Transform frameTrans = transform;
        titleName = frameTrans.FindChild("Frame/TitleLabel").GetComponent<UILabel>();
        requireLevelVal = frameTrans.FindChild("Frame/bottom/lvVal").GetComponent<UILabel>();
        gs = frameTrans.FindChild("Frame/bottom/GS").GetComponent<UISprite>();
        gsVal = frameTrans.FindChild("Frame/bottom/GS/gsVal").GetComponent<UILabel>();
        bottom = frameTrans.FindChild("Frame/bottom").GetComponent<UIWidget>();
        
        otherDesc = frameTrans.FindChild("Frame/OtherDesc").GetComponent<UILabel>();
        propDescPanel = frameTrans.FindChild("Frame/ContentBG/DescList").GetComponent<UIListContainer>();
        contentBg = frameTrans.FindChild("Frame/ContentBG").GetComponent<UIWidget>();
        frameBg = frameTrans.FindChild("Frame/bg").GetComponent<UIWidget>();
        frame = frameTrans.FindChild("Frame").GetComponent<UIWidget>();
        framePanel = GetComponent<UIPanel>();
    }

    public override void OnOpenNode()
    {
        // A slot above zero means the tip was opened for a real inventory item, so gear is
        // compared against what is equipped; zero or below shows only static data.
        isConcrete = Singleton<GeneralTipsManager>.Instance.SelectedItemSlot > 0? true:false;
        string itemId = Singleton<GeneralTipsManager>.Instance.SelectedItemId;
        // One cache key names three data files separated by semicolons, so a single lookup covers
        // gear, material and crystal ids.
        ItemDisplayDataList gearDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>(
            "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        
        // 根据id 获取item数据
        ItemDisplayData itemDisplayData = gearDataList.GetItemDisplayData(itemId);
        if (itemDisplayData == null)
        {
            // An id with no display data closes the node at once, before any label is touched.
            Close();
            return;
        }
        // 填充名字
        if(itemDisplayData.itemType == RoleInfo.ItemTypes.Crystal)
        {
            titleName.text = UIUtils.GetCrystalTitleString(itemDisplayData.nameId, itemDisplayData.level);
        }
        else
        {
            titleName.text = Localization.instance.Get(itemDisplayData.nameId);
        }
        // for debug, show itemId instead of name
        if(_showID)
        {
            // Debug mode overrides the localized name after it was set, so the raw id is what
            // appears.
            titleName.text = itemDisplayData.itemId;
        }
        
        // The rare-level colour is applied even when the debug id replaces the name.
        titleName.color = UIUtils.GetColorForRareLevel(itemDisplayData.itemRareLevel);
        
        // Hidden by default; only RefreshOtherItemPanel turns the description label back on.
        NGUITools.SetActive(otherDesc.gameObject,false);

        switch(itemDisplayData.itemType)
        {
        case RoleInfo.ItemTypes.Gear:
            {
                SetGearPanelState(true);
                RefreshGearItemPanel(itemDisplayData);
            }
            break;
        default:
            {
                SetGearPanelState(false);
                RefreshOtherItemPanel(itemDisplayData);
            }
            break;
        }
        // 回落判断
        RefreshPositon();
    }
    
    // gear 
    void RefreshGearItemPanel(ItemDisplayData displayData)
    {
        // 是否拥有物品？
        RoleInfo.EquipmentPartTypes part = displayData.itemPart;
        // The item already equipped in the same part is the baseline for power score and property
        // comparison; it is null when nothing is equipped there.
        InventoryStorage invStorage = Singleton<GeneralTipsManager>.Instance.CurInventory;
        InventoryItemGear equipItem = invStorage.GetEqiupedItem(part); // 获取对应部件的装备物品
        
        
        // need level
        // 0 默认等级
        if(displayData.itemRequireLevel >= 0)
        {
            // A negative required level leaves the label with whatever text it already had.
            requireLevelVal.text = string.Format("LV.{0}",displayData.itemRequireLevel);
        }
        // Red when the requirement exceeds the current role's level, e.g. required 30 against
        // level 25; equal levels use the normal colour.
        requireLevelVal.color = ((displayData.itemRequireLevel > 
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.level)
            ?Color.red:UIUtils.normalTextColor);
        // On the inventory path, an empty slot (compareItem null) leaves both the score label and
        // the list untouched.
        if(isConcrete)
        {
            int slot = Singleton<GeneralTipsManager>.Instance.SelectedItemSlot;
            InventoryItem compareItem = invStorage.GetItemWithSlot(slot);
            if(compareItem != null)
            {
                InventoryItemGear gear = compareItem as InventoryItemGear;
            
                // ps
                string powerScoreString = "[CC6E00]" + gear.PowerScore.ToString() + "[-]";
                if(equipItem != null)
                {
                    // The comparison string is built from the equipped score first and the new
                    // score second and is appended after the coloured score.
                    powerScoreString += UIUtils.GetCompareString(equipItem.PowerScore,gear.PowerScore);
                }
                gsVal.text = powerScoreString;
            
                // 装备
                SetInventoryProps(gear,equipItem);
            }
        }
        else
        {
            // 属性panel
            SetNonInventoryProps(displayData);
        }
    }
    
    // 比较方的属性
    void SetNonInventoryProps(ItemDisplayData displayData)
    {
        // Rows here come from static data with no baseline, so each uses the custom type and
        // carries no orgItemProperty.
        ArrayList itemList = new ArrayList();
        
        // 防御力
        if(displayData.maxDefense > 0)
        {
            string name = "IDS_MAX_DEFENCE";
            float  val = displayData.maxDefense;
            InventoryItem.InventoryItemPropertyCompare displayItem = NewItemDisplayProperty(name,val,true);
            // Base stats are drawn in the base colour; NewItemDisplayProperty defaults to
            // highlighted, so this must follow it.
            displayItem.highlightColor = false;
            itemList.Add(displayItem);
        }

        // 显示血量
        if(displayData.maxHp > 0)
        {
            string name = "IDS_MAX_HP";
            float  val = displayData.maxHp;
            InventoryItem.InventoryItemPropertyCompare displayItem = NewItemDisplayProperty(name,val,true);
            displayItem.highlightColor = false;
            itemList.Add(displayItem);
        }
        
        // 最大攻击力
        if(displayData.maxAttack > 0)
        {
            string name = "IDS_MAX_ATTACK";
            float  val = displayData.maxAttack;
            InventoryItem.InventoryItemPropertyCompare displayItem = NewItemDisplayProperty(name,val,true);
            displayItem.highlightColor = false;
            itemList.Add(displayItem);
        }
        
        // 分割
        if(displayData.additionalAttributesNumber > 0)
        {
            // An empty row with showLine set renders as a separator; both blocks test the same
            // count, so the separator always sits directly above the additional-attribute row.
            InventoryItem.InventoryItemPropertyCompare itemCompare = NewItemDisplayProperty(string.Empty,0);
            itemCompare.showLine = true;
            itemList.Add(itemCompare);
        }

        // 额外属性个数
        if(displayData.additionalAttributesNumber > 0)
        {
            float val = displayData.additionalAttributesNumber;
            InventoryItem.InventoryItemPropertyCompare displayItem = NewItemDisplayProperty("IDS_ADDITIONAL_PROP_TIPS",val,true);
            // With containsFormat the row item formats the localized text with the integer count
            // and leaves the value column empty.
            displayItem.targetItemProperty.containsFormat = true;
            displayItem.targetItemProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeCustom;
            itemList.Add(displayItem);
        }
        
        // set属性
        if(!string.IsNullOrEmpty(displayData.setGearId))
        {
            string setGearId = displayData.setGearId;
            // 默认当前已经装备的套装件数
            int count = Singleton<GeneralTipsManager>.Instance.CurInventory.GetEquippedSetGearTypeCount(setGearId, PlayerAccountManager.Instance.accountInfo.curRoleInfo.equipmentDict);
            
            // 套装属性
            itemList.AddRange(UIUtils.GenerateSetGearProperties(setGearId,count));
        }
        
        // After the list is filled, the bottom strip (level and score) is hidden for data-only
        // gear, although SetGearPanelState had just shown it.
        propDescPanel.InitList(itemList,true);
        // 设置购买状态
        NGUITools.SetActive(bottom.gameObject,false);
        
        // contentBg、frameBg、bottom调高
        ReHeightContent(itemList.Count);
    }
    
    
    void SetInventoryProps(InventoryItemGear newItem, InventoryItemGear equipItem)
    {
        // 攻防血
        InventoryStorage invStorage = Singleton<GeneralTipsManager>.Instance.CurInventory;
        // The base attack, defence and HP comparison rows come first; a separator, the extra
        // properties and the set-gear rows are appended in that order.
        ArrayList itemList = UIUtils.GenerateGearItemBasePropertyCompare(invStorage,newItem);

        // 分割
        int count = newItem._propertyList.Count;
        // The separator is added whenever the item has any properties, even if every value turns
        // out to be zero and is skipped below.
        if(count > 0)
        {
            InventoryItem.InventoryItemPropertyCompare itemCompare = new InventoryItem.InventoryItemPropertyCompare();
            itemCompare.showLine = true;
            itemList.Add(itemCompare);
        }

        // 额外属性
        foreach (InventoryItem.InventoryItemProperty pro in newItem._propertyList)
        {
            InventoryItem.InventoryItemProperty equipedPro = null;
            if (equipItem != null)
            {
                // The equipped counterpart is matched by property name; when none exists the row
                // has no orgItemProperty, and the row item then shows no comparison.
                equipedPro = equipItem.GetInventoryItemProperty(pro.propertyName);
            }

            // Zero-valued properties produce no row.
            if(pro.propertyValue == 0)
                continue;

            InventoryItem.InventoryItemPropertyCompare itemCompare = new InventoryItem.InventoryItemPropertyCompare();
            if(equipedPro != null)
            {
                InventoryItem.InventoryItemDisplayProperty displayItemProperty = new InventoryItem.InventoryItemDisplayProperty();
                displayItemProperty.propertyName = equipedPro.propertyName;
                displayItemProperty.extralValue = equipedPro.propertyValue;
                displayItemProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeExtra;
                itemCompare.orgItemProperty = displayItemProperty;
            }
            InventoryItem.InventoryItemDisplayProperty targetformat = new InventoryItem.InventoryItemDisplayProperty();
            targetformat.propertyName = pro.propertyName;
            targetformat.extralValue = pro.propertyValue;
            targetformat.type = InventoryItem.ItemPropertyType.ItemPropertyTypeExtra;
            
            itemCompare.targetItemProperty = targetformat;
            itemCompare.highlightColor = true;
            itemList.Add(itemCompare);
        }
        
        // setGear
        if(newItem.IsSetGear)
        {
            string setGearId = newItem.setGearId;
            // 当前已经装备的套装件数
            int cnt = Singleton<GeneralTipsManager>.Instance.CurInventory.GetEquippedSetGearTypeCount(setGearId, PlayerAccountManager.Instance.accountInfo.curRoleInfo.equipmentDict);
            itemList.AddRange(UIUtils.GenerateSetGearProperties(setGearId,cnt));
        }
        
        propDescPanel.InitList(itemList,true);
        
        // contentBg、frameBg、bottom调高
        ReHeightContent(itemList.Count);
    }
    
    /// <summary>
    /// Resizes the content background, the frame background and the bottom strip. For example, with
    /// cnt 5: totalHeight = 5 × 45 + 10 = 235, contentBg = 230, frameBg = 375, and bottom sits 285
    /// units below the title's y.
    /// </summary>
    void ReHeightContent(int cnt)
    {
        int basicHeight = 10;
        int totalHeight = cnt * colHeight + basicHeight;
        contentBg.height = totalHeight - cnt; // 调整中心位置
        frameBg.height = totalHeight + 140;
        bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, titleName.transform.localPosition.y - totalHeight - 50);
    }


    /// <summary>
    /// Puts the tip beside the click point, on the left when the click is in the right half or when
    /// there is room, and otherwise on the right. It then shifts the tip vertically so it stays
    /// inside the view. The click is converted to centre-origin UI units by scaling and subtracting
    /// half the view size.
    /// </summary>
    void RefreshPositon()
    {
        // The inner frame is reset, while the computed offset is applied to the panel's own
        // transform at the end.
        frame.transform.localPosition = Vector2.zero; // 初始化位置
        
        if (CurViewSize == Vector2.zero)
        {
            UIPanel mainPanel = GetComponent<UIPanel>();
            Vector2 size = mainPanel.GetViewSize();
            int curActivieHeight = mainPanel.root.activeHeight;
            CurViewRate = (float)curActivieHeight / (float)UnityEngine.Screen.height;
            CurViewSize = size;
            halfScreentSize.x = size.x * 0.5f;
            halfScreentSize.y = size.y * 0.5f;
        }
        
        // 修正位置
        //点击点的位置
        Vector3 selectPos = (Vector3)Singleton<GeneralTipsManager>.Instance.SelectPosition;
        Vector2 selectClickPos = selectPos * CurViewRate;
        Vector2 pos = Vector2.zero; // 默认居中
        float detailSide = 50;
        
        float z = frameBg.width * 0.5f;
        
        // Click in the right half: the tip's centre goes half its width plus 50 to the left.
        // Example: half width 640, click x 1000, bg width 400 (z 200) gives pos.x = 1000 − 640 −
        // 200 − 50 = 110.
        if(selectClickPos.x > halfScreentSize.x)
        {
            pos.x = selectClickPos.x - halfScreentSize.x - z - detailSide;
        }
        else
        {
            // Left half: the left side is kept if the tip's left edge (frameX − z) stays within
            // the half width. Otherwise it flips right. Example: click 300, z 200: frameX = −590,
            // left = −790, |−790| > 640, so pos.x = 300 − 640 + 250 = −90.
            float frameX = selectClickPos.x - halfScreentSize.x - z - detailSide;
            float left = frameX - z;
            if(Mathf.Abs(left) < halfScreentSize.x)
            {
                // 左边
                pos.x = frameX;
            }
            else
            {
                pos.x = selectClickPos.x - halfScreentSize.x + z + detailSide;
            }
        }

        // 竖直方向
        
        float heightRange = frameBg.height * 0.5f;
        // Vertically the tip is centred on the click, corrected by the gap between half the frame
        // height and half the background height. It is then pushed back inside: e.g. half height
        // 360, heightRange 200, pos.y −300 gives down = 500 − 360 = 140, so pos.y becomes −160.
        pos.y = selectClickPos.y - halfScreentSize.y - (frame.height * 0.5f - heightRange);
        if(pos.y < 0)
        {
            float down = Mathf.Abs(pos.y - heightRange) - halfScreentSize.y;
            if(down > 0)
            {
                pos.y += down;
            }
        }
        else if(pos.y > 0)
        {
            // up turns negative when the top edge (pos.y + heightRange) passes the top of the
            // view, and adding it moves the tip down by that overflow.
            float up = halfScreentSize.y - (pos.y + heightRange);
            if(up < 0)
            {
                pos.y += up;
            }
        }
        Vector2 v = pos;
        framePanel.transform.localPosition = v;
    }

    /// <summary>
    /// The score sprite, the attribute list and the bottom strip are shown only for gear.
    /// </summary>
    void SetGearPanelState(bool state)
    {
        NGUITools.SetActive(gs.gameObject,state);
        NGUITools.SetActive(propDescPanel.gameObject,state);
        NGUITools.SetActive(bottom.gameObject,state);
    }
    
    void RefreshOtherItemPanel(ItemDisplayData displayData)
    {
        string desc = Localization.instance.Get(displayData.descriptionId);
        if(displayData.itemType == RoleInfo.ItemTypes.Crystal) // 水晶
        {
            // Crystals get their attribute line first, then a blank line, then the description.
            desc = string.Format("{0}\n\n{1}",UIUtils.GetAttributeWithId(displayData.attributeId,displayData.attributeNum),desc);
        }
        NGUITools.SetActive(otherDesc.gameObject,true);
        otherDesc.text = desc;
    }

    void RefreshRunePanel()
    {
    }
    
    void RefreshSuitePanel()
    {}

    //-------------------------------------------------
    // Node Delegate methods

    public override void OnCloseNode()
    {
    }

    public void OnTouchCentralBorad()
    {
    }

    /// <summary>
    /// Touching the empty background, the close button and the background message all end in Close.
    /// </summary>
    public void OnTouchEmptyBg()
    {
        Close();
    }

    // attention that this function contains basic implementation of UI interfaces. Do not override this 
    private void Message_CloseButton()
    {
        Close();
    }
    
    protected override void Close()
    {
        // Closing goes through UIManager by the node name rather than deactivating this object
        // directly.
        UIManager.Instance.CloseTopNode("UIGeneralTips");
    }

    public void OnBgTouched()
    {
        Close();
    }
    
    /// <summary>
    /// Builds a display row without comparison: isCustom picks the custom or extra type,
    /// showCompare is off and highlightColor on, and callers clear it for base stats. A null
    /// orgItemProperty means no baseline.
    /// </summary>
    public static InventoryItem.InventoryItemPropertyCompare NewItemDisplayProperty(string propName,float propValue,bool isCustom = false,InventoryItem.InventoryItemDisplayProperty orgItemProperty = null)
    {
        InventoryItem.InventoryItemPropertyCompare itemProperty = new InventoryItem.InventoryItemPropertyCompare();
        itemProperty.orgItemProperty = orgItemProperty;
        InventoryItem.InventoryItemDisplayProperty targetformat = new InventoryItem.InventoryItemDisplayProperty();
        targetformat.propertyName = propName;
        targetformat.extralValue = propValue;
        if (!isCustom)
        {
            targetformat.type = InventoryItem.ItemPropertyType.ItemPropertyTypeExtra;
        }
        else
        {
            targetformat.type = InventoryItem.ItemPropertyType.ItemPropertyTypeCustom;
        }
       
        itemProperty.targetItemProperty = targetformat;
        itemProperty.showCompare = false;
        itemProperty.highlightColor = true;
        return itemProperty;
    }
}
