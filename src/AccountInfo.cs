/*
 * Holds the logged-in player's account state, filled from server hashtables. Retrieve is the entry
 * point. Its first call goes through Init, which clears the state, parses the table and marks the
 * object valid, and later calls go through Update, which reparses only once initialised. ParseData
 * rebuilds the per-role dictionary and then hands the table to UpdateAttributes, which copies each
 * scalar field whose key is present. ParseCgsResultForAccount reuses UpdateAttributes for a nested
 * "account" table without touching roles, and both paths then run the account manager's update
 * callback so the UI can refresh.
 */
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

public class AccountInfo
{
    public string nickName = string.Empty;
    public int HCCount = 0;
    public int bagSize = 0;
    public int maxBagSize = 200;
    public int vip = 0;
    public int totalIAP = 0;
    /// <summary>
    /// Per-key purchase counts taken from the "iap_info" entry and summed by totalIAPCount.
    /// </summary>
    public Hashtable totalIAPInfo = null;
    public bool isFirstBuyIAP = false;

    public int maxFriendSize = 0;

    public int maxHcExchangeScCount = 0;
    public int maxHcExchangeEnergyCount = 0;


    public string guildName = string.Empty;
    public string guildId = string.Empty;

    public EW_CONST.ROLETYPE curRoleType = EW_CONST.ROLETYPE.NONE;
    public int curUserId = 0;
    public string curPlayerID = string.Empty;
    public string curWorldChatRoom = string.Empty;

    /// <summary>
    /// Sums the values of totalIAPInfo, each parsed from its text form; for {"a": 2, "b": 3} the
    /// result is 5, and it is 0 when no table has been received.
    /// </summary>
    public int totalIAPCount
    {
        get
        {
            if (totalIAPInfo == null)
            {
                return 0;
            }
            int amount = 0;
            foreach (string key in totalIAPInfo.Keys)
            { 
                amount += int.Parse(totalIAPInfo[key].ToString());
            }
            return amount;
        }
    }

    public Dictionary<EW_CONST.ROLETYPE, RoleInfo> roleInfoDict;
    /// <summary>
    /// Returns the RoleInfo for curRoleType, or null when roles have not been parsed, no role is
    /// selected, or the selected role has no entry.
    /// </summary>
    public RoleInfo curRoleInfo
    { 
        get
        {
            if (roleInfoDict == null || curRoleType == EW_CONST.ROLETYPE.NONE || !roleInfoDict.ContainsKey(curRoleType))
            {
                return null;
            }
            return roleInfoDict[curRoleType];
        }
    }

    private bool initiated = false;
    /// <summary>
    /// True only between a completed Init and the next ResetData, which Destroy also calls.
    /// </summary>
    public bool Valid
    {
        get
        {
            return initiated;
        }
    }

    /// <summary>
    /// Clears only the initialised flag, HCCount, bagSize, the current role and the role
    /// dictionary; other fields such as nickName keep their last values until the server sends them
    /// again.
    /// </summary>
    private void ResetData()
    {
        initiated = false;
        HCCount = 0;
        bagSize = 0;
        curRoleType = EW_CONST.ROLETYPE.NONE;
        roleInfoDict = null;
    }

    private void FakeData()
    {
    }

    /// <summary>
    /// Copies each field whose key appears in the table and leaves the rest unchanged, so partial
    /// payloads update only what they carry. Numeric values go through ToString and int.Parse, so a
    /// value that is not integer text throws.
    /// </summary>
    private void UpdateAttributes(Hashtable table)
    {
        if (table.ContainsKey("hc"))
        {
            HCCount = int.Parse(table["hc"].ToString());
            // Flags the currency bar so it redraws with the new hard-currency count.
            UICurrencyBar.NeedRefresh = true;
        }

        if (table.ContainsKey("bagsize"))
        {
            bagSize = int.Parse(table["bagsize"].ToString());
        }

        if (table.ContainsKey("max_bagsize"))
        {
            maxBagSize = int.Parse(table["max_bagsize"].ToString());
        }

        if (table.ContainsKey("vip"))
        {
            vip = int.Parse(table["vip"].ToString());
        }

        if (table.ContainsKey("total_iap"))
        {
            totalIAP = int.Parse(table["total_iap"].ToString());
        }

        if (table.ContainsKey("iap_info"))
        {
            totalIAPInfo = table["iap_info"] as Hashtable;
        }

        if (table.ContainsKey("first_iap"))
        {
            // A first_iap value of 0 sets isFirstBuyIAP to true; any other number sets it to
            // false.
            isFirstBuyIAP = int.Parse(table["first_iap"].ToString()) == 0;
        }

        if (table.ContainsKey("max_friendsize"))
        {
            maxFriendSize = int.Parse(table["max_friendsize"].ToString());
        }

        if (table.ContainsKey("new_mails"))
        {
            MailManager.Instance.NewMailCount = int.Parse(table["new_mails"].ToString());
        }

        if (table.ContainsKey("total_mail_num"))
        {
            MailManager.Instance.TotalMailCount = int.Parse(table["total_mail_num"].ToString());
        }

        if (table.ContainsKey("nickname"))
        {
            nickName = table["nickname"] as string;
        }

        if (table.ContainsKey("guild_name"))
        {
            guildName = table["guild_name"] as string;
        }

        // An explicit null guild_id is ignored, keeping the previous id, whereas guild_name is
        // assigned even when it is null.
        if (table.ContainsKey("guild_id") && table["guild_id"] != null)
        {
            guildId = table["guild_id"] as string;
        }

        if (table.ContainsKey("max_buy_sc_times"))
        {
            maxHcExchangeScCount = int.Parse(table["max_buy_sc_times"].ToString());
        }

        if (table.ContainsKey("max_buy_energy_times"))
        {
            maxHcExchangeEnergyCount = int.Parse(table["max_buy_energy_times"].ToString());
        }

        if (table.ContainsKey("current_role"))
        {
            curRoleType = RoleInfo.ConvertRoleTypeFromStrToEnum(table["current_role"].ToString());
        }

        if (table.ContainsKey("player_id"))
        {
            curPlayerID = table["player_id"].ToString();
        }

        if (table.ContainsKey("uid"))
        {
            // Parsed as double and then truncated, so text such as "42" or "42.0" both yield 42.
            curUserId = (int)(double.Parse(table["uid"].ToString()));
        }

        if (table.ContainsKey("chat_room"))
        {
            curWorldChatRoom = table["chat_room"].ToString();
        }
    }

    /// <summary>
    /// Builds a fresh dictionary with one default entry for each of the four role types, so every
    /// call discards earlier RoleInfo objects before the table marks roles as played and sets their
    /// levels.
    /// </summary>
    private void ParseData(Hashtable table)
    {
        roleInfoDict = new Dictionary<EW_CONST.ROLETYPE, RoleInfo>();
        roleInfoDict[EW_CONST.ROLETYPE.WARRIOR] = new RoleInfo();
        roleInfoDict[EW_CONST.ROLETYPE.WARRIOR].roleType = EW_CONST.ROLETYPE.WARRIOR;
        roleInfoDict[EW_CONST.ROLETYPE.ASSASSIN] = new RoleInfo();
        roleInfoDict[EW_CONST.ROLETYPE.ASSASSIN].roleType = EW_CONST.ROLETYPE.ASSASSIN;
        roleInfoDict[EW_CONST.ROLETYPE.MAGE] = new RoleInfo();
        roleInfoDict[EW_CONST.ROLETYPE.MAGE].roleType = EW_CONST.ROLETYPE.MAGE;
        roleInfoDict[EW_CONST.ROLETYPE.PALADIN] = new RoleInfo();
        roleInfoDict[EW_CONST.ROLETYPE.PALADIN].roleType = EW_CONST.ROLETYPE.PALADIN;

        if (table.ContainsKey("roles"))
        {
            System.Collections.ArrayList roleList = table["roles"] as System.Collections.ArrayList;
            // Names that convert to NONE are skipped; every other name flags its entry as played.
            foreach (string key in roleList)
            {
                EW_CONST.ROLETYPE roleType = RoleInfo.ConvertRoleTypeFromStrToEnum(key);
                if (roleType == EW_CONST.ROLETYPE.NONE) continue;
                roleInfoDict[roleType].isPlayed = true;
            }
        }

        if (table.ContainsKey("roles_info"))
        {
            System.Collections.ArrayList roleInfoList = table["roles_info"] as System.Collections.ArrayList;
            foreach (Hashtable one in roleInfoList)
            {
                EW_CONST.ROLETYPE roleType = RoleInfo.ConvertRoleTypeFromStrToEnum(one["role_id"].ToString());
                if (roleType == EW_CONST.ROLETYPE.NONE) continue;
                roleInfoDict[roleType].level = int.Parse(one["level"].ToString());
            }
        }

        // Scalar attributes, including current_role, are applied only after the role entries
        // exist.
        UpdateAttributes(table);
    }

    /// <summary>
    /// This function will be triggered by AccountManager once it receives related info from server. Specifying when user logs in or rename the account.
    /// </summary>
    public void Retrieve(Hashtable table)
    {
        if (!initiated)
        {
            Init(table);
        }
        else
        {
            Update(table);
        }

        // Try to update related UI
        PlayerAccountManager.Instance.InvokeCallbackOnAccountUpdated();
    }

    /// <summary>
    /// Initiate the player account info for the first time 
    /// </summary>
    public void Init(Hashtable table)
    {
        // The reset clears old role data before parsing, and initiated becomes true only after
        // parsing returns, so an exception in ParseData leaves the object invalid and the next
        // Retrieve runs Init again.
        ResetData();

        ParseData(table);

        FakeData();

        initiated = true;
    }

    public void Update(Hashtable table)
    {
        // Ignored until Init has run, so first-time setup must go through Init or Retrieve.
        if (!initiated)
        {
            return;
        }

        ParseData(table);
    }

    public void Destroy()
    {
        // Lets each role release its own data before the dictionary is dropped and the state is
        // reset.
        if (roleInfoDict != null)
        {
            foreach (RoleInfo role in roleInfoDict.Values)
            {
                role.Destroy();
            }
            roleInfoDict = null;
        }
        ResetData();
    }

    #region Data Parsers
    public void ParseCgsResultForAccount(Hashtable data)
    {
        if (data == null)
        {
            return;
        }

        // Only the nested "account" table is read; without it nothing changes and no callback
        // fires.
        Hashtable acount = data["account"] as Hashtable;
        if (acount != null)
        { 
            UpdateAttributes(acount);
            PlayerAccountManager.Instance.InvokeCallbackOnAccountUpdated();
        }
    }
    #endregion

    #region Check Valid Data
    public bool CheckRoleInfoValid()
    {
        if (roleInfoDict == null)
        { 
            return false;
        }

        // Stops at the first role whose Valid is false; a null dictionary counts as invalid.
        bool valid = true;
        foreach (RoleInfo role in roleInfoDict.Values)
        {
            valid &= role.Valid;
            if (!valid)
            {
                return false;
            }
        }

        return true;
    }
    #endregion

    public bool IsInventoryFull()
    {
        // Compares the current role's inventory size with bagSize; for example, 30 items with a
        // bagSize of 30 counts as full.
        return curRoleInfo.inventoryDict.Count >= bagSize;
    }

    public bool IsInventoryExceedHardLimit()
    {
        // Same check against maxBagSize, which stays at 200 until the server sends max_bagsize.
        return curRoleInfo.inventoryDict.Count >= maxBagSize;
    }
}
