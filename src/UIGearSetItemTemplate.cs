/*
 * Fills one gear-set row in a scrolling list from a BuyInfoGearSetData record. OnCreateItem caches
 * the child widgets once and indexes the attribute labels under Frame/Desc. ApplyData then sets
 * the title with the owned part count, the cover texture, a rarity-tinted background, and the
 * shard icon with its owned count. It also sets the lock or unlock state, the buy tip and the
 * reversed attribute list. The record is kept in curBuyInfo so that OnItemClick can pass it to
 * GearSetDataManager before the detail node opens.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGearSetItemTemplate : UIListItemBase
{
    UILabel gearSetName;
    UILabel gearSetLv;
    UISprite gearSetShard;
    UITexture gearSetShardIcon;
    UILabel gearSetShardCnt;
    UITexture gearSetCover;
    UISprite gearSetBg;
    UILabel gearSetLock;
    GameObject gearSetBuyTips;
    Transform gearSetDesc;

    /// <summary>
    /// Attribute labels keyed by the number in each child's name. ApplyData reads keys 0 to
    /// Count-1, so the children must be named 0, 1, 2 … with no gaps.
    /// </summary>
    Dictionary<int, UILabel> descList = new Dictionary<int, UILabel>();


    /// <summary>
    /// Background tints chosen in ApplyData from the set's RareLevel. Any level without a tint here
    /// falls back to white.
    /// </summary>
    static Color BULE_SET_COLOR = new Color32(68, 93, 202, 255);
    static Color GOLD_SET_COLOR = new Color32(221, 173, 53, 255);
    static Color PURPLE_SET_COLOR = new Color32(163, 64, 200, 255);

    /// <summary>
    /// Record last applied to this row. OnItemClick reads it, so ApplyData must run before any
    /// click.
    /// </summary>
    BuyInfoGearSetData curBuyInfo;

    public override void OnCreateItem()
    {
        Transform tran = this.transform;
        gearSetName = tran.FindChild("Frame/Title/Text").GetComponent<UILabel>();
        gearSetLv   = tran.FindChild("Frame/Level").GetComponent<UILabel>();
        gearSetShard = tran.FindChild("Frame/Shards/bg").GetComponent<UISprite>();
        gearSetShardIcon = tran.FindChild("Frame/Shards/bg/icon").GetComponent<UITexture>();
        gearSetShardCnt  = tran.FindChild("Frame/Shards/cnt").GetComponent<UILabel>();
        gearSetCover = tran.FindChild("Frame/GearSet").GetComponent<UITexture>();
        gearSetBg = tran.FindChild("Frame/GearSet/Bg").GetComponent<UISprite>();
        gearSetLock = tran.FindChild("Frame/LockText").GetComponent<UILabel>();
        gearSetBuyTips = tran.FindChild("Frame/BuyTip").gameObject;
        gearSetDesc = tran.FindChild("Frame/Desc");
      
        int len = gearSetDesc.childCount;
        for (int i = 0; i < len; i++)
        {
            UILabel c = gearSetDesc.GetChild(i).GetComponent<UILabel>();
            // The name is parsed as a double and then truncated, so a child named "2" or "2.0"
            // gets key 2.
            int idx =(int)(double.Parse(c.name));
            descList[idx] = c;
        }

    }
    void OnDestroy()
    {
        // Removes the touch callbacks that ApplyData registers on the shard icon with this item as
        // owner.
        UIUtils.RemoveIconTouchCallbacks(this);
    }

    public override void ApplyData(object dataObject)
    {
        curBuyInfo = null;

        BuyInfoGearSetData data = dataObject as BuyInfoGearSetData;   
        curBuyInfo = data;

        // When this record is the one the manager wants centred, its transform is stored so the
        // list can scroll to this row.
        if (Singleton<GearSetDataManager>.Instance.curShouldCenterData == data)
        {
            Singleton<GearSetDataManager>.Instance.curShouldCenterItem = this.transform;
        }

        SetGearShopData setGearData = data.GearShopData;

        InventoryStorage inv = Singleton<GearSetDataManager>.Instance.CurInventory;

        if (setGearData != null)
        {
            this.transform.name = setGearData.SetGearShopId;
            int curGearPartCnt = Singleton<GearSetDataManager>.Instance.GetGearSetPartCnt(setGearData);
            SetGearDataList setGearList = EWDataManager.Instance.GetDataFromCache<SetGearDataList>("JsonData/SetGearData");
            SetGearData attribData = setGearList.GetSetGearData(setGearData.AttribSetGearId);

            string setName = Localization.instance.Get(setGearData.nameId);
            // Appends the owned part count out of 7. For example, 3 parts gives "Name(3/7)".
            gearSetName.text = setName + string.Format("({0}/7)", curGearPartCnt);
            gearSetLv.text = Localization.instance.Get(setGearData.descNameId);

            // 装备皮肤
            string curGearSkinPage = setGearData.GetCurCoverPage();
            // With no cover page, the cover keeps whatever texture it already had.
            if (!string.IsNullOrEmpty(curGearSkinPage))
            {
       
                UnityEngine.Object obj = EWDataManager.Instance.LoadData(curGearSkinPage);
                gearSetCover.mainTexture = obj as Texture2D;
              
            }

            RARE_ENUM rareLevel = RARE_ENUM._UNKOWN;

            rareLevel = (RARE_ENUM)setGearData.RareLevel;

            // Cast values 3, 4 and 5 pick blue, purple and gold. Any other value, including 0,
            // gives white.
            switch (rareLevel)
            {
                case RARE_ENUM._RARE_LEVEL_BLUE:
                    gearSetBg.color = BULE_SET_COLOR;break;
                case RARE_ENUM._RARE_LEVEL_GOLDEN:
                    gearSetBg.color = GOLD_SET_COLOR;break;
                case RARE_ENUM._RARE_LEVEL_PURPLE:
                    gearSetBg.color = PURPLE_SET_COLOR;break;
                default: gearSetBg.color = Color.white;break;
            }


            ItemDisplayDataList dispDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
            ItemDisplayData dispData = dispDataList.GetItemDisplayData(setGearData.ShardTypeId);

            // Stays 0 when the shard has no display data or the inventory holds none of that
            // material.
            int cnt = 0;

            if (null != dispData)
            {
                gearSetShardIcon.mainTexture = EWDataManager.Instance.LoadData(dispData.GetIconPath()) as Texture2D;
                gearSetShard.spriteName = UIUtils.GetItemBgSpriteName(dispData.itemRareLevel); 
                UIUtils.AddItemIconTouchCallbak(gearSetShard.gameObject, dispData.itemId, this);

                InventoryItemMaterial mat = inv.GetMat(setGearData.ShardTypeId);

                if (mat != null)
                {
                    cnt = mat.count;
                }
            }

            // Hidden sets show the unlock-level text instead of the attribute list. OnItemClick
            // ignores clicks on them.
            if (data.IsVisible == true)
            {
                gearSetLock.gameObject.SetActive(false);
                gearSetDesc.gameObject.SetActive(true);
            }
            else
            {
                gearSetLock.gameObject.SetActive(true);
                gearSetDesc.gameObject.SetActive(false);
                gearSetLock.text = string.Format(Localization.instance.Get("IDS_SET_UNLOCK_LEVEL"), setGearData.VisibleLevel);
            }

            string ownedCntText = Localization.instance.Get("IDS_OWNED_COUNT");

            gearSetShardCnt.text = string.Format(ownedCntText, cnt);

            // The buy tip appears only when the set is both buyable and visible.
            if (curBuyInfo.IsBuyable == true && curBuyInfo.IsVisible == true)
            {
                gearSetBuyTips.SetActive(true);
            }
            else
            {
                gearSetBuyTips.SetActive(false);
            }

            if (attribData != null)
            {
                List<SetGearData.SetGearProp> props = attribData.gears;

                if (props != null)
                {
                    SetGearData.SetGearProp[] propsArr = props.ToArray();
                    // Reversed so the last entry in gears fills label 0. For example, gears
                    // [A,B,C] with five labels gives labels 0–2 = C, B, A, and labels 3–4 stay
                    // hidden.
                    System.Array.Reverse(propsArr);

                    UIAttributeList atlist = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset");

                    for (int i = 0; i < descList.Count; i++)
                    {
                        UILabel c = descList[i];
                        // Each label is hidden first, so labels beyond the number of props stay
                        // hidden when the row is reused.
                        NGUITools.SetActive(c.gameObject, false);

                        if (i < propsArr.Length)
                        {
                            NGUITools.SetActive(c.gameObject, true);

                            string attrName = propsArr[i].attrName;
                            float attrVal = propsArr[i].attrValue;

                            string text = Localization.instance.Get(attrName) + ": +{0}";

                            string result;

                            // Percentage attributes are formatted by UIUtils. Other values are
                            // truncated to int, so 12.9 shows as "+12".
                            if (atlist.IsAttributePercentage(attrName) == true)
                            {
                                result = string.Format(text, UIUtils.GetPercentageString(attrVal));
                            }
                            else
                            {
                                result = string.Format(text, (int)attrVal);
                            }

                            c.text = result;
                        }
                    }

                }
            }

        }
    
    }

    void GetSetGearPartCnt()
    { 
    
    }
    public void OnItemClick()
    { 
        if (curBuyInfo.IsVisible == true)
        {
            Singleton<GearSetDataManager>.Instance.curClickGearSetItem = null;
            // The selection is stored before the detail node opens.
            Singleton<GearSetDataManager>.Instance.curClickGearSetItem = curBuyInfo;
            UIManager.Instance.OpenNodeOnTop("UIGearSetDetail");
        }
    }

    /// <summary>
    /// Numeric rarity levels as stored in SetGearShopData.RareLevel.
    /// </summary>
    enum RARE_ENUM
    {
        _UNKOWN = 0,
        _RARE_LEVEL_BLUE = 3,
        _RARE_LEVEL_PURPLE = 4,
        _RARE_LEVEL_GOLDEN = 5
    }



}
