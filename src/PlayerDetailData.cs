/*
 * Builds a read-only view of another player from a parsed Hashtable. Account fields come from
 * "account", and each "role_data" entry yields one PlayerRoleData plus one PlayerAttributesData.
 * Roles are kept sorted by ps and then level, both descending, while attributes are looked up by
 * role type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PlayerDetailData.
/// 只停留在阅览层，不是本人
/// </summary>
public class PlayerDetailData {
	
    /// <summary>
    /// Keyed by role type; a later entry that converts to the same type replaces the stored
    /// attributes, but both roles stay in the list.
    /// </summary>
    Dictionary<EW_CONST.ROLETYPE, PlayerAttributesData> attrMap;
	public PlayerDetailData(string playerId, Hashtable data) {
		ParseData (playerId, data);
	}

	public string id { //playerId
		get;
		private set;
	}

	public int vipLevel {
		get;
		private set;
	}

	public string nickname {
		get;
		private set;
	}

	public string guildname {
		get;
		private set;
	}

	public List<PlayerRoleData> roles {
		get;
		private set;
	}

    /// <summary>
    /// Linear search returning the first role of that type, or null.
    /// </summary>
    public PlayerRoleData GetRole(EW_CONST.ROLETYPE role) {
        for (int i = 0; i < roles.Count; i++)
        {
            if (roles[i].roleType == role)
                return roles[i];
        }

        return null;
    }

    public PlayerAttributesData GetAttributesDataForRole(EW_CONST.ROLETYPE roleType) {
        if ( attrMap != null && attrMap.ContainsKey(roleType) ) {
            return attrMap[roleType];
        }
        return null;
    }

	private void ParseData(string playerId, Hashtable data) {
		this.id = playerId;

		// A Hashtable indexer returns null for a missing key, so without "account" vipLevel stays
		// 0 and both names stay null.
		Hashtable account = data["account"] as Hashtable;

		if ( account != null ) {
			if ( account.ContainsKey("vip") ) {
				this.vipLevel = int.Parse(account["vip"].ToString());
			}

			if ( account.ContainsKey("nickname") ) {
				this.nickname = account["nickname"] as String;
			}

			if ( account.ContainsKey("guild_name") ) {
				this.guildname = account["guild_name"] as String;
			}
		}

        this.attrMap = new Dictionary<EW_CONST.ROLETYPE, PlayerAttributesData>();
		this.roles = new List<PlayerRoleData>();
		Hashtable roleData = data["role_data"] as Hashtable;
		
		if ( roleData != null ) {
			foreach (DictionaryEntry de in roleData) {

				EW_CONST.ROLETYPE roleType = RoleInfo.ConvertRoleTypeFromStrToEnum(de.Key.ToString());

				PlayerRoleData role = new PlayerRoleData(roleType, de.Value as Hashtable);
				roles.Add(role);

                // Each attributes object copies the account fields, so the account must be parsed
                // before the roles.
                PlayerAttributesData attr = new PlayerAttributesData();
                attr.nickname = this.nickname;
                attr.guildname = this.guildname;
                attr.vipLevel = this.vipLevel;
                role.PopulateAttributes(attr);
                this.attrMap[roleType] = attr;
			}
		}

		// Example: ps 500 at level 10 comes before ps 400 at level 30, and equal ps puts the
		// higher level first; fully equal roles have no guaranteed order.
		roles.Sort((x, y)=>{
			if ( x.ps > y.ps ) {
				return -1;
			} else if ( x.ps < y.ps ) {
				return 1;
			} else {
				if ( x.level > y.level ) {
					return -1;
				} else if ( x.level < y.level ) {
					return 1;
				} else {
					return 0;
				}
			}
		});
	}
}

public class PlayerAttributesData {
    public String nickname;
    public String guildname;
    public int vipLevel;
    public int ps;
    public int level;
    public int exp;
    public int maxExp;
    public int attack;
    public int defence;
    public int hp;
    public List<RoleInfo.RoleDisplayProperty> properties;
}
