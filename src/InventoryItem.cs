/*
 * Client-side inventory data: a base item with identity, display, type and level and class
 * requirement fields, plus gear, crystal and material subtypes. Equip checks compare the item
 * against the current role held by PlayerAccountManager. Gear keeps a name and value property list
 * filled from a Hashtable. It derives total HP, attack and defence as its base value plus the
 * matching extra property. Nested types carry display and comparison data for property lists, and
 * read percentage formatting from a cached UI attribute list asset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InventoryItem
{
    public string itemID;
    public string descID;

    public int count;
    public string name;
    public string iconName = "";
    public string grooveIconName = "";
    public int slot;
    public int rareLevel;
    public int requireLevel;
    
    /// <summary>
    /// Defaults mark an untyped item usable by all filters and classes with no equipment part.
    /// </summary>
    public RoleInfo.ItemTypes itemType = RoleInfo.ItemTypes.None;
    public RoleInfo.ItemFilters itemFilter = RoleInfo.ItemFilters.All;
    public RoleInfo.ItemClass itemClass = RoleInfo.ItemClass.All;
    public RoleInfo.EquipmentPartTypes itemPart = RoleInfo.EquipmentPartTypes.None;

    public int sellPrice;

	public bool isNew = true;

    public bool CanEquip()
    {
        // All three must hold: gear type, role level at least requireLevel, and a class match.
        return IsGear() && IsLevelOK() && IsClassOK();
    }

    public bool IsClassOK()
    {
        return RoleInfo.DoesClassMatch(itemClass, PlayerAccountManager.Instance.accountInfo.curRoleType);
    }

    public bool IsLevelOK()
    {
        // Inclusive, so requireLevel 20 passes at role level 20.
        return PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= requireLevel;
    }
	
	public bool IsGear()
	{
		return itemType == RoleInfo.ItemTypes.Gear;
	}
	
	public bool IsCrystal()
	{
		return itemType == RoleInfo.ItemTypes.Crystal;
	}

    /// <summary>
    /// ItemPropertyTypeNone is pinned to 0 and the rest follow in declaration order.
    /// </summary>
    public enum ItemPropertyType
    {
        ItemPropertyTypeNone = 0,
        ItemPropertyTypeBase,
        ItemPropertyTypeExtra,
        ItemPropertyTypeSetGear,
        ItemPropertyTypeSetGearTitle,
        ItemPropertyTypeCustom,//set to tmp widget
    }

    /// <summary>
    /// Pairs a current and a target display property with three flags for how the pair is shown.
    /// </summary>
    public class InventoryItemPropertyCompare
    {
        public InventoryItemDisplayProperty orgItemProperty;
        public InventoryItemDisplayProperty targetItemProperty;

        public bool showLine;
        public bool showCompare;
        public bool highlightColor;
    }

    public class InventoryItemDisplayProperty
    {
        public ItemPropertyType type;
        public int count;

        public string propertyName = "";
        public float baseValue;
        public float extralValue; //for extral property
        public float setGearValue; // for setgear property
        public int order;
		public bool containsFormat;

        //get
        public bool IsPercentage
        {
            get
            {
                // Fetched from the data manager cache on every read, then asked whether
                // propertyName is a percentage attribute.
                UIAttributeList attributeList = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset");
                return attributeList.IsAttributePercentage(propertyName);
            }
        }
    }

    public class InventoryItemProperty
    {
        public string propertyName = "";
        public float propertyValue;

        //get
        public bool IsPercentage
        {
            get
            {
                UIAttributeList attributeList = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset");
                return attributeList.IsAttributePercentage(propertyName);
            }
        }
    }
}

public class InventoryItemGear : InventoryItem
{
    public string setGearId;//if not empty, means this is a set gear nevertheless !!!
    public string breakDownRule;
	public int maxPs;
    public bool canReforge;
    public string reforgeCostItemId;
    public int reforgeCostItemCount;
    public int reforgeCostSc;

    /// <summary>
    /// Stays 0 until set from outside through PowerScore.
    /// </summary>
    private int _powerScore = 0;

    /// <summary>
    /// Defaults apply until values from gear info are assigned.
    /// </summary>
    public int _baseAttack = 1000;//get from gear info
    public int _baseDefence = 100; //get from gear info
    public int _baseHp = 0;//get from gear info
    public int _tier;
    public bool isEquiped;

    public List<InventoryItemProperty> _propertyList = new List<InventoryItemProperty>();

    public bool IsSetGear
    {
        get
        {
            return string.IsNullOrEmpty(setGearId) == false;
        }
    }

    public bool canBreakDown
    {
        get
        {
            return !string.IsNullOrEmpty(breakDownRule);
        }
    }

    //get
    public int PowerScore
    {
        get
        {
            return _powerScore; //could be initalized in outside
        }

        set 
        { 
            _powerScore = value; 
        }
    }
    
    //get
    public int CurExtralHP
    {
        get
        {
            // Takes the "Hp" property truncated to int, so 12.7 gives 12, and 0 when absent.
            InventoryItemProperty pp = GetInventoryItemProperty("Hp");
            if (pp != null)
            {
                return (int)pp.propertyValue;
            }
            return 0;
        }
    }

    //get
    public int CurTotalHP
    {
        get
        {
            // For example, an Hp property of 50 plus _baseHp 200 gives 250; the attack and defence
            // totals follow the same rule.
            return CurExtralHP + _baseHp;
        }
    }

    // Extral 
    public int CurExtralAttack
    {
        get
        {
            InventoryItemProperty pp = GetInventoryItemProperty("Attack");
            if (pp != null)
            {
                return (int)pp.propertyValue;
            }
            return 0;
        }
    }
    
    //get
    public int CurTotalAttack
    {
        get
        {
            return CurExtralAttack + _baseAttack;
        }
    }

    //get
    public int CurExtralDefence
    {
        get
        {
            InventoryItemProperty pp = GetInventoryItemProperty("Defence");
            if (pp != null)
            {
                return (int)pp.propertyValue;
            }
            return 0;
        }
    }

    //get
    public int CurTotalDefence
    {
        get
        {
            return CurExtralDefence + _baseDefence;
        }
    }

    #region Util Functions
    /// <summary>
    /// Replaces the list; null input leaves it empty. Each key is cast to string and each value's
    /// text is parsed with float.Parse, which throws on non-numeric text.
    /// </summary>
    public void InitPropertyList(System.Collections.Hashtable orgData)
    {
        _propertyList.Clear();
        if (orgData == null)
        {
            return;
        }

        foreach (string key in orgData.Keys)
        {
            InventoryItemProperty newProperty = new InventoryItemProperty();
            newProperty.propertyName = key;
            newProperty.propertyValue = float.Parse(orgData[key].ToString());
            _propertyList.Add(newProperty);
        }
    }

    /// <summary>
    /// Linear search returning the first exact, case-sensitive name match, or null when none
    /// matches.
    /// </summary>
    public InventoryItemProperty GetInventoryItemProperty(string propertyName)
    {
        foreach (InventoryItemProperty pp in _propertyList)
        {
            if (pp.propertyName == propertyName)
            {
                return pp;
            }
        }

        return null;
    }

    #endregion
}
