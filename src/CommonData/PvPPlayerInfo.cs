/*
 * Holds one PvP player's summary and builds it from a server response table. ParseOne splits the
 * owner id into player id and role type and reads the numeric fields and nickname from the nested
 * extra_data table. Any missing key leaves its field at the default: null for strings and zero for
 * numbers.
 */
using System;
using System.Collections;

namespace CommonData
{
	public class PvPPlayerInfo
	{
		public string playerId;				//玩家ID
		public string roleNickName;			//角色昵称
        public EW_CONST.ROLETYPE roleType;  //角色类型
        public int rolePsValue;				//战斗力
		public int rolePvpRank;				//PVP排名
        public int roleVIP;					//VIP等级
        public int roleScore;               //PVP积分
        
        static public PvPPlayerInfo ParseOne(Hashtable table)
        {
            PvPPlayerInfo ret = new PvPPlayerInfo();

            string key = "owner_id";
            if (table.ContainsKey(key))
            {
                //owner_id: <player id>_<role type>
                string ownerID = table[key].ToString();
                // The split is at the last underscore so that a player id containing underscores
                // stays whole: "ab_cd_2" gives player id "ab_cd" and role type "2".
                int idx = ownerID.LastIndexOf("_");
                string playerID = ownerID.Substring(0, idx);
                string roleType = ownerID.Substring(idx + 1);
                
                ret.playerId = playerID;
                ret.roleType = RoleInfo.ConvertRoleTypeFromStrToEnum(roleType);
            }

            key = "extra_data";
            if (table.ContainsKey(key))
            {
                Hashtable extraTb = table[key] as Hashtable;
                key = "ps";
                if (extraTb.ContainsKey(key))
                {
                    // Numbers are read as double and then cast, which truncates toward zero:
                    // "1234.7" becomes 1234. The same rule applies to rank, VIP level and score
                    // below.
                    ret.rolePsValue = (int)double.Parse(extraTb[key].ToString());
                }
                key = "score_rank";
                if (extraTb.ContainsKey(key))
                {
                    ret.rolePvpRank = (int)double.Parse(extraTb[key].ToString());
                }
                key = "vip";
                if (extraTb.ContainsKey(key))
                {
                    ret.roleVIP = (int)double.Parse(extraTb[key].ToString());
                }
                key = "score";
                if (extraTb.ContainsKey(key))
                {
                    ret.roleScore = (int)double.Parse(extraTb[key].ToString());
                }
                key = "nickname";
                if (extraTb.ContainsKey(key))
                {
                    ret.roleNickName = extraTb[key].ToString();
                }
            }

            return ret;
        }
    }


};
