/*
 * Shared helpers for NGUI screens. Static lookups turn game data (attributes, rarity, roles,
 * currencies, server status) into localized text, sprite names and colors. Builders pack gear
 * stats and set bonuses into ArrayLists of InventoryItemPropertyCompare entries for item panels.
 * Text checks screen player input, and small operations act on grids, labels, buttons and scroll
 * panels. Colored strings use NGUI's inline [rrggbb]...[-] markup, so they only show as colors
 * inside an NGUI label. Most lookups go through the EWDataManager cache, Localization and
 * PlayerAccountManager singletons. The two node classes turn a child path into an object under a
 * root component when Init is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//Serializable UI node data
[System.Serializable]
public class UINodeData<T>
{
    /// <summary>
    /// Stays default(T) until Init runs, and NodeObj returns it unchanged, so reading it earlier
    /// gives null for reference types.
    /// </summary>
    protected T _nodeObj = default(T);
    public UINodeData()
    {
    }

    public T NodeObj
    {
        get
        {
            return _nodeObj;
        }
    }

    /// <summary>
    /// Finds the child at path below rootComp's transform and fetches a component by the short name
    /// of T, so T is expected to be a Component type. The path must exist, because the result of
    /// FindChild is used directly. The double cast through object lets an unconstrained T receive
    /// the Component result.
    /// </summary>
    protected void Init(UnityEngine.Component rootComp, string path)
    {
        System.Type t = typeof(T);

        _nodeObj = (T)(object)(rootComp.transform.FindChild(path).GetComponent(t.Name));
    }
}

[System.Serializable]
public class UIGameObjectNode : UINodeData<GameObject>
{
    [ObjectToPath(typeof(GameObject), true)]
    public string _path;

    public UIGameObjectNode() : base()
    { }

    /// <summary>
    /// Stores the child GameObject itself rather than a component, because the base Init looks T up
    /// by component name and GameObject is not a component. The path comes from the serialized
    /// _path field rather than a parameter.
    /// </summary>
    public void Init(UnityEngine.Component rootComp)
    {
        _nodeObj = rootComp.transform.FindChild(_path).gameObject;
    }
}

//UIUtils is for our UI Utility
public class UIUtils
{
    /// <summary>
    /// Predicate type taken by GetStringWithColor, which calls it once per formatting.
    /// </summary>
    public delegate bool BoolFunctionDelegate();

    /// <summary>
    /// Named logger used for the errors that InvokeRegisteredHandlers reports.
    /// </summary>
    public class Logger : LoggerSingleton<UIUtils.Logger>
    {
        public Logger()
        {
            SetLoggerName("UIUtils");
        }
    }

    /// <summary>
    /// Color32 takes channels from 0 to 255 and converts implicitly to Color's 0 to 1 floats when
    /// assigned to these Color fields.
    /// </summary>
    public static Color normalTextColor = new Color32(255, 233, 197, 255);
    public static Color grayTextColor = new Color32(134, 134, 134, 255);
    public static Color baseAttrTextColor = Color.white;
    public static Color extraAttrTextColor = new Color32(255, 237, 135, 255);
    public static Color setGearAttrHighlightColor = Color.green;
    public static Color setGearAttrNormalColor = new Color32(127, 127, 127, 255);
    public static Color attrGroupTextColor = new Color32(139, 165, 201, 255);

    /// <summary>
    /// Order matters: GetItemBgSpriteName maps rare level n to entry n-1, so levels 1 to 5 cover
    /// the five names.
    /// </summary>
    static string[] _itemBgColorSpName = new string[]{"comm_white_item_normal", "comm_green_item_normal",
        "comm_blue_item_normal", "comm_purple_item_normal", "comm_glod_item_normal"};

    #region "Blocking Word Checker Logic"
    /// <summary>
    /// Each access reads the cached word-list asset and splits it on commas again.
    /// IsContainBadWords compares the entries against lowercased text and skips empty entries.
    /// </summary>
    private static string[] BadWordsRules
    {
        get
        {
            return EWDataManager.Instance.GetObjFromCache<TextAsset>("Assets/Data/WordChecker/BadWords.txt").text.Split(',');
        }
    }
    /// <summary>
    /// Comma-separated fragments that IsContainBadWords matches by plain containment against runs
    /// of non-lowercase letters.
    /// </summary>
    private static string[] BadCharactersRules
    {
        get
        {
            return EWDataManager.Instance.GetObjFromCache<TextAsset>("Assets/Data/WordChecker/BadCharactors.txt").text.Split(',');
        }
    }
    #endregion

    /// <summary>
    /// Maps an attribute name to a localization key through the cached UIAttributeList asset. The
    /// result is a key rather than display text, which is why callers pass it through Localization.
    /// </summary>
    public static string GetAttributeString(string attributeName)
    {
        var attrList = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset");

        return attrList.GetAttributeIDS(attributeName);
    }

    /// <summary>
    /// Scales a ratio to percent with one decimal, e.g. 0.1234 becomes "12.3%".
    /// </summary>
    public static string GetPercentageString(float value)
    {
        return (value * 100.0).ToString("F1") + "%";
    }

    /// <summary>
    /// The title goes through GetAttributeString and then Localization, so a value of "12" yields
    /// the localized title followed by ": 12".
    /// </summary>
    public static string GetAttributeWithTitle(string attributeTitle, string value)
    {
        return Localization.instance.Get(GetAttributeString(attributeTitle)) + ": " + value;
    }

    /// <summary>
    /// Formats the raw value according to the attribute's percentage flag before adding its title.
    /// For example, 0.25 on a percentage attribute becomes "25.0%", and 12.6 on any other attribute
    /// becomes "13" through RoundToInt.
    /// </summary>
    public static string GetAttributeWithId(string attributeId, float value)
    {
        var attrList = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset");

        string valueStr = attrList.IsAttributePercentage(attributeId) ? GetPercentageString(value) : Mathf.RoundToInt(value).ToString();

        return GetAttributeWithTitle(attributeId, valueStr);
    }

    /// <summary>
    /// Builds "name (level) " with a trailing space, resolving both parts as localization keys
    /// here; level 3 looks up the key IDS_LEVEL_3.
    /// </summary>
    public static string GetCrystalTitleString(string nameIds, int level)
    {
        return string.Format("{0} ({1}) ", Localization.instance.Get(nameIds), Localization.instance.Get("IDS_LEVEL_" + level));
    }

    /// <summary>
    /// Evaluates condition once. When it returns false, GetRedString wraps the text in red
    /// parentheses; otherwise the text comes back untouched.
    /// </summary>
    public static string GetStringWithColor(string orgString, UIUtils.BoolFunctionDelegate condition)
    {
        if (!condition())
        {
            return GetRedString(orgString);
        }

        return orgString;
    }

    /// <summary>
    /// Turns an item class into display text through GetAttributeString; classes without a case
    /// return an empty string.
    /// </summary>
    public static string GetClassString(RoleInfo.ItemClass classType)
    {
        switch (classType)
        {
            case RoleInfo.ItemClass.All:
                {
                    return GetAttributeString("ItemClassAll");
                }
				

            case RoleInfo.ItemClass.Warrior:
                {
                    return GetAttributeString("ItemClassWarrior");
                }
                

            case RoleInfo.ItemClass.Assassin:
                {
                    return GetAttributeString("ItemClassAssassin");
                }
                   

            case RoleInfo.ItemClass.Mage:
                {
                    return GetAttributeString("ItemClassMage");
                }
                

            case RoleInfo.ItemClass.Paladin:
                {
                    return GetAttributeString("ItemClassPaladin");
                }
                    
            default:
                {
                    return string.Empty;
                }

        }
    }

    /// <summary>
    /// Returns headString followed by a colored arrow and the absolute change from orgValue to
    /// targetValue, or headString alone when the two floats are exactly equal. Without
    /// usePercentage the magnitude is truncated to an int, so 10 to 15.7 gives a delta of 5.7 shown
    /// as green "(▲5)", and a change of 0.4 still shows "▲0".
    /// </summary>
    public static string GetCompareString(float orgValue, float targetValue, bool usePercentage = false, string headString = "")
    {
        if (orgValue == targetValue)
        {
            return headString;
        }

        float delta = targetValue - orgValue;

        bool isIncrease = delta > 0;

        delta = Math.Abs(delta);

        if (isIncrease)
        {
            string increString = GetUpString(usePercentage ? GetPercentageString(delta) : ((int)delta).ToString());
            return headString + increString;
        }
        else
        {
            string decreString = GetDownString(usePercentage ? GetPercentageString(delta) : ((int)delta).ToString());
            return headString + decreString;
        }
    }

    /// <summary>
    /// In NGUI markup, [ff0000] starts a red run and [-] restores the previous color; the text also
    /// gets parentheses.
    /// </summary>
    public static string GetRedString(string text)
    {
        return "[ff0000](" + text + ")[-]";
    }

    /// <summary>
    /// Green, parenthesized text with an up arrow, used by GetCompareString for gains.
    /// </summary>
    public static string GetUpString(string text)
    {
        return "[00ff00](" + GetUpArrow() + text + ")[-]";
    }

    public static string GetDownString(string text)
    {
        return "[ff0000](" + GetDownArrow() + text + ")[-]";
    }

    /// <summary>
    /// Same green markup as GetUpString, but with a right arrow.
    /// </summary>
    public static string GetRightString(string text)
    {
        return "[00ff00](" + GetRightArrow() + text + ")[-]";
    }

    public static string GetUpArrow()
    {
        return "▲";
    }

    public static string GetDownArrow()
    {
        return "▼";
    }

    public static string GetRightArrow()
    {
        return "→";
    }

    /// <summary>
    /// Lowercases the enum member name, so ROLETYPE.WARRIOR gives comm_frame_role_warrior.
    /// </summary>
    public static string GetRoleIconSpriteName(EW_CONST.ROLETYPE role)
    {
        return "comm_frame_role_" + role.ToString().ToLower();
    }

    /// <summary>
    /// Exact, case-sensitive match on the currency id; any id other than hc or sc gets an empty
    /// name. The two results are the same sprite names as the fifth and fourth entries of
    /// _itemBgColorSpName.
    /// </summary>
    public static string GetCurrencyBgSpriteName(string currencyId)
    {
        if (currencyId == "hc")
        {
            return "comm_glod_item_normal";
        }
        else if (currencyId == "sc") 
        {
            return "comm_purple_item_normal";
        }
        else 
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Accepts rare levels 1 to 5 only. Level 3 reads index 2, comm_blue_item_normal, while 0,
    /// negative levels or 6 and above return an empty string.
    /// </summary>
    public static string GetItemBgSpriteName(int rareLevel)
    {
        if (rareLevel - 1 >= 0 && rareLevel - 1 < _itemBgColorSpName.Length)
        {
            return _itemBgColorSpName[rareLevel - 1];
        }

        return string.Empty;
    }

    /// <summary>
    /// Levels outside 1 to 5 fall back to white, the same color as level 1.
    /// </summary>
    public static Color GetColorForRareLevel(int rareLevel)
    {
        switch (rareLevel)
        {
			case 1:
                return Color.white;

            case 2:
                return Color.green;

            case 3:
                return new Color32(0, 190, 255, 255);

            case 4:
                return new Color32(255, 0, 255, 255);

            case 5:
                return new Color32(255, 155, 0, 255);

			default:
				return Color.white;

		}
    }

    /// <summary>
    /// Loads a logo from Resources with the current Localization language in its path. If that
    /// asset is missing, it falls back to Logo/logo_en, and it returns null only when the fallback
    /// is missing too.
    /// </summary>
    public static Texture GetGameLogoTexture()
    {
        string logoPath = string.Format("Logo/logo_{0}", Localization.instance.currentLanguage);
        Texture logoTexture = Resources.Load<Texture>(logoPath);

        if (logoTexture == null)
        {
            logoTexture = Resources.Load<Texture>("Logo/logo_en");
        }

        return logoTexture;
    }

    /// <summary>
    /// Case-insensitive substring test. "hot" is checked first, so a status containing both words
    /// gets the red sprite, and any status without "hot" ends up with the green one.
    /// </summary>
    public static string GetServerStatusSpriteName( string status )
    {
        if ( status.ToLower().Contains("hot") )
        {
            return "comm_fwq_red";
        }
        else if ( status.ToLower().Contains("free") )
        {
            return "comm_fwq_green";
        }

        return "comm_fwq_green";
    }

    /// <summary>
    /// Binary search over a list sorted consistently with comparison, which is called as
    /// comparison(targetItem, element). It returns the index of a matching element (any one of
    /// several equal ones) or -1, and an empty list starts with right at -1, so it returns -1 at
    /// once. With [2, 5, 8] and target 8, middle 1 compares greater so left becomes 2, then middle
    /// 2 matches and 2 is returned.
    /// </summary>
    public static int BinarySearch<T>(IList<T> list, T targetItem, Comparison<T> comparison)
    {
        int left = 0, right = list.Count - 1;

        while (left <= right)
        {
            int middle = (left + right) / 2;

            int result = comparison(targetItem, list[middle]);

            if (result == 0)
            {
                return middle;
            }

            if (result < 0)
            {
                right = middle - 1;
            }
            else
            {
                left = middle + 1;
            }
        }

        return -1;
    }

    /// <summary>
    /// ROLETYPE.COUNT on a reward acts as a wildcard that matches every role; any other value must
    /// equal the current role of the account.
    /// </summary>
    public static bool CheckRewardItemMatchRole(ItemReward ir)
    {
        if (ir._roleType == EW_CONST.ROLETYPE.COUNT)
        {
            return true;
        }

        return ir._roleType == PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleType;
    }

    #region "Gear item property display logic"
    /// <summary>
    /// Builds one compare entry each for Attack, Defence and Hp, in that order, and skips any stat
    /// that is zero or negative on curItem. The item equipped in the same part supplies
    /// orgItemProperty only when it exists and has a different itemID; otherwise orgItemProperty
    /// stays null.
    /// </summary>
    public static System.Collections.ArrayList GenerateGearItemBasePropertyCompare(InventoryStorage curIS, InventoryItemGear curItem)
    {
        System.Collections.ArrayList subPropertyCompareList = new System.Collections.ArrayList();
        InventoryItemGear equippedItem = curIS.GetEqiupedItem(curItem.itemPart);

        // Remains true when nothing is equipped in that part, so those entries ask for a
        // comparison while orgItemProperty is null; it becomes false only when the equipped item
        // has the same itemID.
        bool showCompare = true;

        if (equippedItem != null)
        {
            if (curItem.itemID == equippedItem.itemID)
            {
                showCompare = false;
            }
        }

        if (curItem._baseAttack > 0)
        {
            InventoryItem.InventoryItemPropertyCompare compare1 = new InventoryItem.InventoryItemPropertyCompare();

            InventoryItem.InventoryItemDisplayProperty orgProperty = null;

            // Matching itemIDs would compare the item with itself, so no original value is
            // attached in that case.
            if (equippedItem != null && curItem.itemID != equippedItem.itemID)
            {
                orgProperty = new InventoryItem.InventoryItemDisplayProperty();
                orgProperty.propertyName = "Attack";
                orgProperty.baseValue = equippedItem._baseAttack;
                orgProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeBase;
            }

            InventoryItem.InventoryItemDisplayProperty targetProperty = new InventoryItem.InventoryItemDisplayProperty();
            targetProperty.propertyName = "Attack";
            targetProperty.baseValue = curItem._baseAttack;
            targetProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeBase;

            compare1.orgItemProperty = orgProperty;
            compare1.targetItemProperty = targetProperty;
            compare1.showCompare = showCompare;

            subPropertyCompareList.Add(compare1);
        }

        if (curItem._baseDefence > 0)
        {
            InventoryItem.InventoryItemPropertyCompare compare1 = new InventoryItem.InventoryItemPropertyCompare();

            InventoryItem.InventoryItemDisplayProperty orgProperty = null;

            if (equippedItem != null && curItem.itemID != equippedItem.itemID)
            {
                orgProperty = new InventoryItem.InventoryItemDisplayProperty();
                orgProperty.propertyName = "Defence";
                orgProperty.baseValue = equippedItem._baseDefence;
                orgProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeBase;
            }


            InventoryItem.InventoryItemDisplayProperty targetProperty = new InventoryItem.InventoryItemDisplayProperty();
            targetProperty.propertyName = "Defence";
            targetProperty.baseValue = curItem._baseDefence;
            targetProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeBase;

            compare1.orgItemProperty = orgProperty;
            compare1.targetItemProperty = targetProperty;
            compare1.showCompare = showCompare;

            subPropertyCompareList.Add(compare1);
        }

        if (curItem._baseHp > 0)
        {
            InventoryItem.InventoryItemPropertyCompare compare1 = new InventoryItem.InventoryItemPropertyCompare();

            InventoryItem.InventoryItemDisplayProperty orgProperty = null;

            if (equippedItem != null && curItem.itemID != equippedItem.itemID)
            {
                orgProperty = new InventoryItem.InventoryItemDisplayProperty();
                orgProperty.propertyName = "Hp";
                orgProperty.baseValue = equippedItem._baseHp;
                orgProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeBase;
            }

            InventoryItem.InventoryItemDisplayProperty targetProperty = new InventoryItem.InventoryItemDisplayProperty();
            targetProperty.propertyName = "Hp";
            targetProperty.baseValue = curItem._baseHp;
            targetProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeBase;

            compare1.orgItemProperty = orgProperty;
            compare1.targetItemProperty = targetProperty;
            compare1.showCompare = showCompare;

            subPropertyCompareList.Add(compare1);
        }

        return subPropertyCompareList;
    }

    /// <summary>
    /// Returns a fixed layout: a separator entry with showLine set, then a title entry pairing
    /// equippedCount with the set's maximum count, then one entry per set bonus from the cached
    /// SetGearData. Bonus entries carry only a targetItemProperty.
    /// </summary>
    public static System.Collections.ArrayList GenerateSetGearProperties(string setGearId, int equippedCount)
    {
        System.Collections.ArrayList subPropertyCompareList = new System.Collections.ArrayList();

        // Line property
        InventoryItem.InventoryItemPropertyCompare lineProperty = new InventoryItem.InventoryItemPropertyCompare();
        lineProperty.showLine = true;
        subPropertyCompareList.Add(lineProperty);

        SetGearDataList setGearDataList = EWDataManager.Instance.GetDataFromCache<SetGearDataList>("JsonData/SetGearData");
        // setGearId must exist in the cached data, because the result is used below without a null
        // check.
        SetGearData curSetGearData = setGearDataList.GetSetGearData(setGearId);

        InventoryItem.InventoryItemPropertyCompare title = new InventoryItem.InventoryItemPropertyCompare();
        InventoryItem.InventoryItemDisplayProperty titileOrgProperty = new InventoryItem.InventoryItemDisplayProperty();
        titileOrgProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeSetGearTitle;
        titileOrgProperty.count = equippedCount;

        InventoryItem.InventoryItemDisplayProperty titleTargetProperty = new InventoryItem.InventoryItemDisplayProperty();
        titleTargetProperty.type = InventoryItem.ItemPropertyType.ItemPropertyTypeSetGearTitle;
        titleTargetProperty.count = curSetGearData.GetMaxCount();

        title.orgItemProperty = titileOrgProperty;
        title.targetItemProperty = titleTargetProperty;

        subPropertyCompareList.Add(title);

        for (int i = 0; i < curSetGearData.gears.Count; ++i)
        {
            InventoryItem.InventoryItemPropertyCompare comp = new InventoryItem.InventoryItemPropertyCompare();

            // A bonus is highlighted once enough pieces are worn: with 3 equipped, bonuses needing
            // 2 or 3 pieces are highlighted and one needing 4 is not.
            comp.highlightColor = curSetGearData.gears[i].count <= equippedCount;

            InventoryItem.InventoryItemDisplayProperty targetP = new InventoryItem.InventoryItemDisplayProperty();
            targetP.propertyName = curSetGearData.gears[i].attrName;
            targetP.setGearValue = curSetGearData.gears[i].attrValue;
            targetP.type = InventoryItem.ItemPropertyType.ItemPropertyTypeSetGear;
            targetP.count = curSetGearData.gears[i].count;

            comp.targetItemProperty = targetP;

            subPropertyCompareList.Add(comp);
        }

        return subPropertyCompareList;
    }
	
	#endregion

    /// <summary>
    /// Removes every child of the grid, then repositions the grid and resets its local position to
    /// zero.
    /// </summary>
    public static void ClearGirdList(UIGrid gird)
    {
        // Children are copied out first because reparenting while enumerating gird.transform would
        // change the collection being iterated.
        List<Transform> tmpList = new List<Transform>();

        foreach (Transform t in gird.transform)
        {
            tmpList.Add(t);
        }

        foreach (Transform t in tmpList)
        {
            // Detaching first takes the child out of the grid right away, even though object
            // destruction may not finish until later in the frame, so Reposition below no longer
            // lays it out.
            t.parent = null;
            NGUITools.Destroy(t.gameObject);
        }

        tmpList.Clear();

        gird.Reposition();
        gird.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Falls back to the warrior portrait when no PlayerAccountManager instance exists.
    /// </summary>
    public static string GetProfileSpriteName()
    {
        EW_CONST.ROLETYPE curRoleType = EW_CONST.ROLETYPE.WARRIOR;
        if (null != PlayerAccountManager.Instance)
        {
            curRoleType = PlayerAccountManager.Instance.accountInfo.curRoleType;
        }

        return GetProfileSpriteName(curRoleType);
    }

    public static string GetProfileSpriteName(EW_CONST.ROLETYPE roleType)
    {
        // The enum's integer value indexes this four-name table in order, so roleType must convert
        // to 0 through 3.
        string[] roleProfileArray = new string[] { "portrait_warrior", "portrait_assassin", "portrait_mage", "portrait_paladin" };

        return roleProfileArray[(int)roleType];
    }

    public static string GetProfileBgSpriteName(EW_CONST.ROLETYPE roleType)
    {
        return GetProfileSpriteName(roleType) + "_bg";
    }

    public static string GetProfileBgSpriteName()
    {
        return GetProfileSpriteName() + "_bg";
    }

    /// <summary>
    /// Formats as mm:ss, adding an hh: prefix only when the Hours component is above zero, with
    /// each part zero-padded to two digits. For example, 1 h 5 min 3 s gives 01:05:03, and 65 s
    /// gives 01:05. Days are not shown, since TimeSpan.Hours only ranges from 0 to 23.
    /// </summary>
    public static string GetEnergyRecoverTimeString(TimeSpan recoverSpan)
    {
        string timeString = string.Empty;

        if (recoverSpan.Hours > 0)
        {
            timeString += (recoverSpan.Hours < 10 ? "0" : string.Empty) + recoverSpan.Hours + ":";
        }

        timeString += (recoverSpan.Minutes < 10 ? "0" : string.Empty) + recoverSpan.Minutes;
        timeString += ":" + (recoverSpan.Seconds < 10 ? "0" : string.Empty) + recoverSpan.Seconds;

        return timeString;
    }

    /// <summary>
    /// Negative input is clamped to zero. Under an hour it shows minutes:seconds, and otherwise
    /// hours:minutes, so 125 s gives 02:05 and 3725 s gives 01:02; the span's days component is not
    /// shown.
    /// </summary>
    public static string GetBattleTimerString(float timeConsumed)
    {
        if (timeConsumed < 0)
        {
            timeConsumed = 0;
        }

        TimeSpan span = TimeSpan.FromSeconds(timeConsumed);

        if (span.Hours == 0)
        {
            return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
        }

        return string.Format("{0:00}:{1:00}", span.Hours, span.Minutes);
    }

    /// <summary>
    /// Forces a single line and keeps the full text if it fits maxWidth. Otherwise it cuts the text
    /// to the part that fits beside the suffix and appends the suffix, or clears the label when
    /// nothing fits.
    /// </summary>
    public static void SetClampedContent(UILabel label, string text, int maxWidth, string suffix = "...")
    {
        label.maxLineCount = 1;
        label.text = text;
        if (label.printedSize.x <= maxWidth) return;

        // UpdateNGUIText loads the label's font settings into NGUIText's shared static state,
        // which CalculatePrintedSize and WrapText then read. rectWidth is set after that call so
        // wrapping uses the narrower width: maxWidth 200 with a suffix 18 wide wraps at 182.
        label.UpdateNGUIText();
        int suffixWidth = Mathf.CeilToInt(NGUIText.CalculatePrintedSize(suffix).x);
        int finalWidth = maxWidth - suffixWidth;
        NGUIText.rectWidth = finalWidth;
        string tmpstr = string.Empty;
        NGUIText.WrapText(text, out tmpstr);
        label.text = string.IsNullOrEmpty(tmpstr) ? string.Empty : tmpstr + suffix;
    }



    #region "Blocking word check logic"
    /// <summary>
    /// Lowercases the text, then cuts it into runs. A new run starts wherever the letters switch
    /// between lowercase letters (category 0) and letters that are still not lowercase after
    /// ToLower, such as caseless scripts (category 1). Digits, punctuation, spaces and symbols
    /// never start a run but stay inside the run around them. Category 0 runs are searched for
    /// whole-word bad words and category 1 runs for bad fragments; the first hit returns true, and
    /// empty text returns false.
    /// </summary>
    public static bool IsContainBadWords(string text)
    {
        text = text.ToLower();

        List<List<string>> categoryGroup = new List<List<string>>();

        categoryGroup.Add(new List<string>());
        categoryGroup.Add(new List<string>());

        // prevStart marks where the open run begins and prev holds its category, which is -1 until
        // the first letter. Non-letters before the first letter therefore become part of the first
        // run.
        int prevStart = 0;
        int prev = -1;

        int charCount = text.Length;

        for (int i = 0; i < charCount; ++i)
        {
            char c = text[i];

            // The last character closes the open run, which is filed under the category of the
            // last letter in it.
            if (i == charCount - 1)
            {
                // A final non-letter takes the open run's category, and text with no letters
                // leaves last at -1, so nothing is filed. Example: in "ab,c中文", "ab,c" is filed
                // under 0 when 中 arrives, and the last character 文 closes "中文" under 1.
                int last = char.IsLower(c) ? 0 : (char.IsLetter(c) ? 1 : prev);
                // When the last character is a letter of the other category, the open run is filed
                // first and the last character becomes a run of its own.
                if (prev != -1 && last != prev)
                {
                    categoryGroup[prev].Add(text.Substring(prevStart, i - prevStart));
                    prevStart = i;
                }
                if (last != -1)
                {
                    categoryGroup[last].Add(text.Substring(prevStart, charCount - prevStart));
                }
            }
            else
            {

                // Skipped characters leave prev and prevStart untouched, so they never split a
                // run.
                if (char.IsPunctuation(c) ||
                    char.IsSeparator(c) ||
                    char.IsSymbol(c) ||
                    char.IsWhiteSpace(c) ||
                    char.IsControl(c) ||
                    char.IsNumber(c))
                {
                    continue;
                }

                if (char.IsLower(c))
                {
                    // A switch from category 1 to 0 files the run that ended just before this
                    // character and opens a new run here; the branch below does the reverse.
                    if (prev == 1)
                    {
                        categoryGroup[prev].Add(text.Substring(prevStart, i - prevStart));
                        prevStart = i;
                    }

                    prev = 0;
                }
                else if (char.IsLetter(c))
                {
                    if (prev == 0)
                    {
                        categoryGroup[prev].Add(text.Substring(prevStart, i - prevStart));
                        prevStart = i;
                    }

                    prev = 1;
                }
            }
        }

        List<string> lowercaseWords = categoryGroup[0];

        foreach (string word in lowercaseWords)
        {
            foreach (string badWord in BadWordsRules)
            {
                if (badWord.Length <= 0)
                {
                    continue;
                }

                int searchStart = 0;
                // Finds every occurrence of the bad word in the run, resuming after the end of
                // each one.
                int findIndex = word.IndexOf(badWord, searchStart);

                while (findIndex != -1)
                {
                    searchStart = findIndex + badWord.Length;

                    // Counts only whole-word hits: the characters just before and just after the
                    // match must not be lowercase letters, so digits, spaces or punctuation inside
                    // the run act as boundaries. With the bad word "cat", "a cat." matches, while
                    // "concat" and "cats" do not.
                    if (findIndex <= 0 || !char.IsLower(word[findIndex - 1]))
                    {
                        if (searchStart >= word.Length || !char.IsLower(word[searchStart]))
                        {
                            LoggerSingleton<AppLogger>.Debug("Bad words : " + badWord + " -- " + word);

                            return true;
                        }
                    }

                    findIndex = word.IndexOf(badWord, searchStart);
                }
            }
        }

        List<string> allWords = categoryGroup[1];

        foreach (string word in allWords)
        {

            foreach (string bcRules in BadCharactersRules)
            {
                // Plain substring test with no word boundary, unlike the lowercase check above.
                if (word.Contains(bcRules))
                {
                    LoggerSingleton<AppLogger>.Debug("Bad words : " + bcRules + " -- " + word);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Check the string contain any unsafe characters.
    /// </summary>
    /// <param name="text">input text</param>
    /// <returns>Valid or not, if true means dangerous</returns>
    public static bool IsContainIllegalSymbols(string text)
    {
        // Letters and digits of any script pass, and an empty string returns false.
        int stringLength = text.Length;

        for (int i = 0; i < stringLength; ++i)
        {
            char c = text[i];

            if (char.IsPunctuation(c) ||
                char.IsSeparator(c) ||
                char.IsSymbol(c) ||
                char.IsWhiteSpace(c) ||
                char.IsControl(c))
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsStringAlphanumeric(string inputStr)
    {
        // The * quantifier lets an empty string match. Only ASCII letters and digits pass, so
        // "ab_c" or accented letters fail.
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9]*$");
        if (reg.IsMatch(inputStr))
        {
            return true;
        }

        return false;
    }

    public static bool IsEmailAddress(string emailAddr)
    {
        // Requires a local part of word characters and the listed specials, then an @, then one or
        // more dot-separated labels of 1 to 63 characters that cannot start or end with a hyphen.
        // No top-level domain is required, so user@host matches.
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[\w.!#$%&'*+/=?^`{|}~-]+@[A-z\d](?:[A-z\d\-]{0,61}[A-z\d])?(?:\.[A-z\d](?:[A-z\d\-]{0,61}[A-z\d])?)*$");
        return regex.IsMatch(emailAddr);
    }    
    #endregion

    public static string GetCurVipLevelString()
    {
        var accountInfo = PlayerAccountManager.Instance.accountInfo;
        return "VIP " + accountInfo.vip;
    }

    /// <summary>
    /// A null GameObject is ignored; otherwise the tip for itemId is registered with the
    /// GeneralTipsManager singleton, together with monoRef, slotIdx and delay.
    /// </summary>
    public static void AddItemIconTouchCallbak(GameObject go, string itemId, MonoBehaviour monoRef = null, int slotIdx = -1, float delay = 0f)
    {
        if(go == null)
        {
            return;
        }

        Singleton<GeneralTipsManager>.Instance.RegTapGameObject(go, itemId, monoRef, slotIdx, delay);
    }

    public static void RemoveIconTouchCallback(GameObject go)
    {
        Singleton<GeneralTipsManager>.Instance.UnRegTapGameObject(go);
    }

    public static void RemoveIconTouchCallbacks(MonoBehaviour monoRef)
    {
        Singleton<GeneralTipsManager>.Instance.UnRegTapGameObjects(monoRef);
    }

    /// <summary>
    /// Does nothing when target is null. Otherwise it converts the target's world position into the
    /// panel's local space and zeroes the axis the scroll view does not move on. It then springs
    /// the panel toward its current local position minus that offset with strength 10, and assigns
    /// onFinished to the SpringPanel after the spring starts.
    /// </summary>
    public static void SpringTween(UIPanel scPanel, UIScrollView scView, Transform target, SpringPanel.OnFinished onFinished = null)
    {
        if (target != null)
        {
            Vector3 targetLocalPos = scPanel.transform.InverseTransformPoint(target.position);
            Vector3 finalOffset = targetLocalPos;

            if (scView.movement == UIScrollView.Movement.Vertical)
            {
                finalOffset.x = 0;
            }
            else if (scView.movement == UIScrollView.Movement.Horizontal)
            {
                finalOffset.y = 0;
            }

            SpringPanel sp = SpringPanel.Begin(scView.panel.gameObject, scPanel.transform.localPosition - finalOffset, 10);
            sp.onFinished = onFinished;
        }
    }

	/// <summary>
	/// Handlers run in invocation-list order. A caught exception is logged with its full text
	/// through UIUtils.Logger, and the loop moves on to the next handler.
	/// </summary>
	public static void InvokeRegisteredHandlers( System.Action actions )
    {
        // we need to guard against exceptions during invocation in case one rethrows and aborts invocation of the
        // remaining handlers.  This also lets us log requests.

        foreach( var del in actions.GetInvocationList() )
        {
            try 
			{
                if( (System.Action)del != null ) {
                    ((System.Action)del)();
                }
                else {
                    LoggerSingleton<UIUtils.Logger>.Error("InvokeCallbackForCheck - Found nullified event handler");
                }
            }
            catch( System.Exception e )
            {
                LoggerSingleton<UIUtils.Logger>.Error( "InvokeCallbackForCheck - Caught exception thrown in callback:\n\n{0}\n\n", e.ToString() );
            }
        }
    }

    /// <summary>
    /// With isEnable false, every active UISprite and UILabel under the collider's GameObject is
    /// disabled, as are the collider and the UIButton, whose state is set to Disabled. True
    /// reverses all of these, and a null collider does nothing.
    /// </summary>
    public static void SetButttonIsHide(BoxCollider bc, bool isEnable)
    {
        if (bc != null)
        {
            UISprite[] bc_UISprites = bc.GetComponentsInChildren<UISprite>();
            foreach (UISprite item in bc_UISprites)
            {
                item.enabled = isEnable;
            }

            UILabel[] bc_UILabels = bc.GetComponentsInChildren<UILabel>();
            foreach (UILabel item in bc_UILabels)
            {
                item.enabled = isEnable;
            }

            bc.enabled = isEnable;

            UIButton btn = bc.GetComponent<UIButton>();
            if (btn != null)
            {
                btn.isEnabled = isEnable;
                btn.SetState(isEnable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
            }
        }
    }

    /// <summary>
    /// Unlike SetButttonIsHide, this leaves sprites and labels visible and only toggles input: the
    /// collider, plus the UIButton's enabled flag and Normal or Disabled state when a button is
    /// present. bc must not be null.
    /// </summary>
    public static void SetButttonIsEnable(BoxCollider bc, bool isEnable)
    {
        bc.enabled = isEnable;

        UIButton btn = bc.GetComponent<UIButton>();
        if (btn != null)
        {
            btn.isEnabled = isEnable;
            btn.SetState(isEnable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
        }
    }
}
