/*
 * Parses one role's Hashtable. Numeric fields become properties, "attrs" is kept as a raw table,
 * and each "equipment" entry becomes a Gear keyed by part type, with its id added to gearIds.
 * PopulateAttributes copies these values into a PlayerAttributesData and builds a display list
 * grouped by a UI attribute asset.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PlayerRoleData.
/// One player with one RoleType mapped to one reconnaissance
/// </summary>
public class PlayerRoleData {
	
	/// <summary>
	/// Null when there is no "equipment" key; the order follows Hashtable enumeration, not part
	/// type.
	/// </summary>
	public string[] gearIds;
    public PlayerRoleData(EW_CONST.ROLETYPE roleType, Hashtable data) {
        this.roleType = roleType;

        // Missing keys leave 0. Values are parsed from their text, so non-integer text throws.
        if (data.ContainsKey("ps")) {
            ps = int.Parse(data["ps"].ToString());
        }

        if (data.ContainsKey("level")) {
            level = int.Parse(data["level"].ToString());
        }

        if (data.ContainsKey("exp")) {
            exp = int.Parse(data["exp"].ToString());
        }

        if (data.ContainsKey("max_exp")) {
            maxExp = int.Parse(data["max_exp"].ToString());
        }

        if (data.ContainsKey("attrs")) {
            combatAttr = data["attrs"] as Hashtable;
        }

        ItemDisplayDataList idal = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");

        gears = new Dictionary<RoleInfo.EquipmentPartTypes, Gear>();
        if ( data.ContainsKey("equipment") ) {
            Hashtable equipmentAttrMaps = data["equipment"] as Hashtable;

			gearIds = new string[equipmentAttrMaps.Count];

            int index = 0;
			foreach (DictionaryEntry de in equipmentAttrMaps) {
				Hashtable equipmentAttr = de.Value as Hashtable;
				Gear gear = new Gear();
				gear.partType = RoleInfo.GetEquipmentPartTypeByName (de.Key.ToString ());
                gear.id = equipmentAttr["id"].ToString();
                gear.setGearId = idal.GetItemDisplayData(gear.id).setGearId;
                gear.ps = int.Parse(equipmentAttr["ps"].ToString());
                gear.attr = equipmentAttr["Attrs"] as Hashtable;
                gear.extraAttr = equipmentAttr["Extra_Attrs"] as Hashtable;

				// A second entry with the same part type overwrites the stored gear, but both ids
				// stay in gearIds.
				gears [gear.partType] = gear;

				gearIds[index++] = gear.id;

			}
        }
    }

	public EW_CONST.ROLETYPE roleType {
		get;
		private set;
	}

	public int level {
		get;
		private set;
	}

	public int ps {
		get;
		private set;
	}

	public int exp {
		get;
		private set;
	}

	public int maxExp {
		get;
		private set;
	}

	public Hashtable combatAttr {
		get;
		private set;
	}

	public Dictionary<RoleInfo.EquipmentPartTypes, Gear> gears {
		get;
		private set;
	}

    public void PopulateAttributes(PlayerAttributesData data) {
        data.ps = ps;
        data.exp = exp;
        data.maxExp = maxExp;
        data.level = level;
        // Requires "attrs" with Attack, Defence and Hp present.
        data.attack = int.Parse(combatAttr["Attack"].ToString());
        data.defence = int.Parse(combatAttr["Defence"].ToString());
        data.hp = int.Parse(combatAttr["Hp"].ToString());

        data.properties = new List<RoleInfo.RoleDisplayProperty>();
        UICharacterAttributeList al = EWDataManager.Instance.GetObjFromCache<UICharacterAttributeList>("Assets/UI/ScriptObjects/CharacterAttributeList.asset");
        // For each group, adds a title row, then one row per attribute present in combatAttr.
        // Example: names [Attack, Crit] with only Attack present gives the title and Attack; a
        // group with no matches still gets its title.
        for (int i = 0; i < al.groups.Length; i++ ) {
            UICharacterAttributeGroup g = al.groups[i];

            RoleInfo.RoleDisplayProperty gp = new RoleInfo.RoleDisplayProperty();
            gp.isGroupTitle = true;
            gp.propertyName = g._groupName;
            data.properties.Add(gp);

            for (int j = 0; j < g._attributeNames.Length; j++) {
                string attrName = g._attributeNames[j];
                if ( !combatAttr.ContainsKey(attrName) ) {
                    continue;
                }

                RoleInfo.RoleDisplayProperty rdp = new RoleInfo.RoleDisplayProperty();
                rdp.isGroupTitle = false;
                rdp.propertyName = attrName;
                rdp.propertyValue = float.Parse(combatAttr[rdp.propertyName].ToString());
                data.properties.Add(rdp);
            }


        }
    }

	/// <summary>
	/// One equipped item: ids, ps, slot and its raw attribute tables.
	/// </summary>
	public class Gear {
		public string id;
        public string setGearId;
		public int ps;
        public RoleInfo.EquipmentPartTypes partType;
		public Hashtable attr;
		public Hashtable extraAttr;
	}

    
}
