/*
 * Holds the display and shop fields of one item and resolves which icon or prefab path to use for
 * a role. The parameterless overloads use the current account's role type. GetPrefabPathAI matches
 * a lowercase class name string instead of the enum.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDisplayData {
	public string itemId;
	/// <summary>
	/// Fields start at None, All or -1 until whatever builds the record fills them.
	/// </summary>
	public RoleInfo.ItemTypes itemType = RoleInfo.ItemTypes.None;
	public RoleInfo.ItemFilters itemFilter = RoleInfo.ItemFilters.All;
	public RoleInfo.EquipmentPartTypes itemPart = RoleInfo.EquipmentPartTypes.None;
	public string setGearId;
    public string itemLevelId;
	public RoleInfo.ItemClass itemClass = RoleInfo.ItemClass.All;
	public int itemRequireLevel = -1;
	public int itemTier = -1;
	public int itemRareLevel = -1;
	public int itemHcBuyPrice;
	public int itemScSellPrice;
	public List<string> storys;
	public string nameId;
	public string descriptionId;
	public string iconWarriorPath;
	public string iconAssassinPath;
	public string iconMagePath;
	public string iconPaladinPath;
	public string iconGeneralpath;
	public string prefabWarriorPath;
	public string prefabAssassinPath;
	public string prefabMagePath;
	public string prefabPaladinPath;
	public int maxPs;
	public int socketType = -1;
	public string breakDownRule;
	public bool canReforge;
	public string reforgeCostItemId;
	public int reforgeCostItemCount;
	public int reforgeCostSc;
	public int level;
	public int compoundNum;
	public string compoundResult;
	public string attributeId;
	public float attributeNum;
    public string grooveIcon;
	
    #region item3d data
    public int maxHp;
	public int maxDefense;
	public int maxAttack;
	public int additionalAttributesNumber;
	#endregion

	public string GetIconPath(){
		return GetIconPath(PlayerAccountManager.Instance.accountInfo.curRoleType);
	}

	/// <summary>
	/// Only Gear has per-role icons. Every other item type, and gear for a role outside the four
	/// listed, gets iconGeneralpath.
	/// </summary>
	public string GetIconPath(EW_CONST.ROLETYPE roleType){
        if(this.itemType == RoleInfo.ItemTypes.Gear) {
            switch(roleType){
                case EW_CONST.ROLETYPE.WARRIOR: return this.iconWarriorPath;
                case EW_CONST.ROLETYPE.ASSASSIN: return this.iconAssassinPath;
                case EW_CONST.ROLETYPE.MAGE: return this.iconMagePath;
                case EW_CONST.ROLETYPE.PALADIN: return this.iconPaladinPath;
		       default: return this.iconGeneralpath;
            }
        }
		return this.iconGeneralpath;
	}

	public string GetPrefabPath(){
		EW_CONST.ROLETYPE roleType = PlayerAccountManager.Instance.accountInfo.curRoleType;
		return GetPrefabPath(roleType);
	}

	/// <summary>
	/// Unlike icons, there is no general fallback: a role outside the four returns an empty string.
	/// </summary>
	public string GetPrefabPath(EW_CONST.ROLETYPE roleType){
		string prefab = string.Empty;
		if(roleType == EW_CONST.ROLETYPE.WARRIOR) {
			prefab = this.prefabWarriorPath;
		} else if(roleType == EW_CONST.ROLETYPE.ASSASSIN) {
			prefab = this.prefabAssassinPath;
		} else if(roleType == EW_CONST.ROLETYPE.MAGE) {
			prefab = this.prefabMagePath;
		} else if(roleType == EW_CONST.ROLETYPE.PALADIN) {
			prefab = this.prefabPaladinPath;
		}
		return prefab;
	}

    /// <summary>
    /// Compares classId with the lowercased enum name, so mage picks prefabMagePath, while Mage or
    /// an unknown id returns an empty string.
    /// </summary>
    public string GetPrefabPathAI(string classId)
    {
        string prefab = string.Empty;
        if (classId == EW_CONST.ROLETYPE.WARRIOR.ToString().ToLower())
        {
            prefab = this.prefabWarriorPath;
        }
        else if (classId == EW_CONST.ROLETYPE.ASSASSIN.ToString().ToLower())
        {
            prefab = this.prefabAssassinPath;
        }
        if (classId == EW_CONST.ROLETYPE.MAGE.ToString().ToLower())
        {
            prefab = this.prefabMagePath;
        }
        else if (classId == EW_CONST.ROLETYPE.PALADIN.ToString().ToLower())
        {
            prefab = this.prefabPaladinPath;
        }
        return prefab;
    }
}
