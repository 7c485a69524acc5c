/*
 * Drives the guild window, which has two tabs. The apply tab lists recommended guilds or search
 * results, and the create tab holds the new-guild form. OnOpenNode resets the search and selects
 * the apply tab. The first time that tab is selected, TabButtonClicked fetches recommendations and
 * then calls itself again to switch content. Search results and recommendations share one pool of
 * UIGuildItem rows. The create form shows requirement and length hints, validates the name,
 * requirements and intro in order, and only then sends the create request. On success it closes
 * this node and opens the guild info node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static EW_CONST;
using UnityEngine;
#pragma warning disable 0618
public class UIGuild : UINodeDelegate
{
    public UIButton applyGuildTabButton;
    public UIButton createGuildTabButton;

    /// <summary>
    /// Tab currently shown. TabButtonClicked returns early when the same button is clicked again.
    /// </summary>
    private UIButton curSelectedTabButton;

    public GameObject applyGuildContainer;
    public GameObject createGuildContainer;

    public UIInput searchInput;
    /// <summary>
    /// Last string sent to SearchGuild, used to skip repeated identical searches.
    /// </summary>
    string lastSearchString;

    public UILabel indicateLabel;

    public UILabel hintLabel;

    public UIScrollView addGuildScrollView;
    public UIGrid addGuildGrid;
    public GameObject guildItemPrefab;
    /// <summary>
    /// Pooled rows reused for both recommendations and search results.
    /// </summary>
    private List<UIGuildItem> recommendGuildItems = new List<UIGuildItem>();
    /// <summary>
    /// Null until the first recommendation response arrives. The null value is what triggers the
    /// fetch in TabButtonClicked.
    /// </summary>
    private List<GuildInfo> recommendGuilds;

    string lastCreatNameString;
    public UIInput guildNameInput;
    public UIInput guildIntroInput;
    public UILabel guildNameLengthLabel;
    public UILabel guildIntroLengthLabel;
    public UILabel guildNoteLabel;
    /// <summary>
    /// Set by UpdateGuildIntroduceLengthLabel and checked by Message_CreateButton before sending.
    /// </summary>
    bool introExceed = false;
    /// <summary>
    /// Kept between calls, so a later refresh without the config key keeps the earlier limit.
    /// </summary>
    int introMaxChars = 0;

    public GameObject errMsgObj;
    public UILabel errMsgLabel;

    void Awake()
    {

    }

    public override void OnOpenNode()
    {
        base.OnOpenNode();
        searchInput.value = string.Empty;
        lastSearchString = string.Empty;

        HideErrMsg();
        TabButtonClicked(applyGuildTabButton);
    }

    public override void OnCloseNode()
    {
        recommendGuilds = null;
        // Both are cleared so the next open fetches recommendations again. Without clearing the
        // tab, the early return would skip the apply tab.
        curSelectedTabButton = null;
    }

    public void ShowErrMsg(string text)
    {
        errMsgLabel.text = text;
        errMsgObj.SetActive(true);
    }

    public void HideErrMsg()
    {
        errMsgObj.SetActive(false);
    }

    private void TabButtonClicked(UIButton button)
    {
        if (button == curSelectedTabButton)
        {
            return;
        }

        // When the request returns, the list is no longer null, so the recursive call takes the
        // else branch and switches content. A null response leaves an empty list and no tab
        // switch.
        if (button == applyGuildTabButton && recommendGuilds == null)
        {
            Singleton<GuildManager>.Instance.GetRecommendationGuilds(1, returnData =>
            {
                recommendGuilds = new List<GuildInfo>();
                if (returnData != null)
                {
                    Hashtable applyAppData = returnData["apply_info"] as Hashtable;
                    //更新玩家申请信息
                    Singleton<GuildManager>.Instance.UpdateApplys(applyAppData);
                    ArrayList guilds = returnData["guilds"] as ArrayList;
                    foreach (Hashtable guild in guilds)
                    {
                        GuildInfo info = new GuildInfo();
                        info.guildName = guild["guild_name"].ToString();
                        info.guildID = guild["guild_id"].ToString();
                        // Numbers are parsed as double and then truncated, so "20" and "20.0" both
                        // give 20.
                        info.curSize = (int)double.Parse(guild["size"].ToString());
                        info.maxSize = (int)double.Parse(guild["max_size"].ToString());
                        info.guildIntro = guild["intro"].ToString();
                        info.lastUpdateTime = (long)double.Parse(guild["last_update_time"].ToString());
                        recommendGuilds.Add(info);
                    }
                    TabButtonClicked(applyGuildTabButton);
                }
            });
        }
        else
        {
            curSelectedTabButton = button;
            SwitchContent(button == applyGuildTabButton);
        }
    }

    private void UpdateApplyGuildContainer(List<GuildInfo> guildInfoList, bool isSearchResult)
    {
        indicateLabel.text = Localization.instance.Get(isSearchResult ? "IDS_SEARCH_RESULT" : "IDS_GUILD_MANAGEMENT_RECOMMENDED");

        // The "no such guild" hint appears only for an empty search result, never for an empty
        // recommendation list.
        if (isSearchResult == true && guildInfoList.Count == 0)
        {
            hintLabel.text = Localization.instance.Get("IDS_GUILD_NO_SUCH_GUILD");
        }
        else
        {
            hintLabel.text = string.Empty;
        }
        UpdateApplyGuildGrid(guildInfoList, recommendGuildItems);
    }

    private void UpdateApplyGuildGrid(List<GuildInfo> guildInfoList, List<UIGuildItem> guildItemList)
    {
        // Rows are reused where they exist, and new ones are added from the prefab when more are
        // needed. For example, 3 guilds with 5 pooled rows updates rows 0–2 and hides rows 3–4.
        for (int i = 0; i < guildInfoList.Count; i++)
        {
            UIGuildItem item = null;
            if (i < guildItemList.Count)
            {
                item = guildItemList[i];
            }
            else
            {
                GameObject go = NGUITools.AddChild(addGuildGrid.gameObject, guildItemPrefab);
                if (go.GetComponent<UIGuildItem>() == null)
                {
                    go.AddComponent<UIGuildItem>();
                }

                item = go.GetComponent<UIGuildItem>();
                guildItemList.Add(item);
            }
            item.gameObject.SetActive(true);
            item.UpdateContent(guildInfoList[i]);
        }

        for (int i = guildInfoList.Count; i < guildItemList.Count; i++)
        {
            guildItemList[i].gameObject.SetActive(false);
        }

        // The grid is repositioned and the scroll reset after rows change, so the list is laid out
        // from the top.
        addGuildGrid.Reposition();
        addGuildScrollView.ResetPosition();
    }

    private void UpdateCreateGuildContainer()
    {
        guildNameInput.value = string.Empty;
        guildIntroInput.value = string.Empty;

        string prefix = Localization.instance.Get("IDS_GUILD_MEMBER_LV") + Singleton<GuildManager>.Instance.createRoleLevelRequired;

        // NGUI colour tags mark each requirement red when the current role falls short and green
        // when it meets it.
        prefix = Singleton<GuildManager>.Instance.createRoleLevelRequired > PlayerAccountManager.Instance.accountInfo.curRoleInfo.level ? "[ff0000]" + prefix + "[-]" : "[00ff00]" + prefix + "[-]";
        string pssNum = Singleton<GuildManager>.Instance.createPSRequired.ToString();
        pssNum = Singleton<GuildManager>.Instance.createPSRequired > PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore ? "[ff0000]" + pssNum + "[-]" : "[00ff00]" + pssNum + "[-]";
        guildNoteLabel.text = string.Format(Localization.instance.Get("IDS_GUILD_MANAGEMENT_NOTE_CONTENT"), prefix, pssNum);

        PlayerBasicDataList dataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
        string key = "guild_msg_max_length";

        if (dataList.ContainsKey(key))
        {
            introMaxChars = (int)(dataList.GetPlayerBasicData(key).configVal);
        }

        // A missing key or a value of 0 or less falls back to 140 characters.
        introMaxChars = introMaxChars > 0 ? introMaxChars : 140;

        introExceed = false;
        guildIntroLengthLabel.text = string.Format("{0}/{1}", 0, introMaxChars);

        int nameMinChars = 0, nameMaxChars = 0;
        PlayerBasicDataList dataList1 = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
        string key1 = "name_min_length";

        if (dataList.ContainsKey(key1))
        {
            nameMinChars = (int)(dataList1.GetPlayerBasicData(key1).configVal);
        }

        key1 = "name_max_length";

        if (dataList1.ContainsKey(key1))
        {
            nameMaxChars = (int)(dataList1.GetPlayerBasicData(key1).configVal);
        }

        // If the config gives no positive limits, the hint shows 1 and 12.
        nameMinChars = nameMinChars > 0 ? nameMinChars : 1;
        nameMaxChars = nameMaxChars > 0 ? nameMaxChars : 12;

        guildNameLengthLabel.text = string.Format(Localization.instance.Get("IDS_LEFT_CHARACTER_COUNT"),
                                                  nameMinChars,
                                                  nameMaxChars);
    }

    private void SwitchContent(bool isApplyGuild)
    {
        SetTabButtonHighlightStatus(applyGuildTabButton, applyGuildTabButton == curSelectedTabButton);
        SetTabButtonHighlightStatus(createGuildTabButton, createGuildTabButton == curSelectedTabButton);

        applyGuildContainer.SetActive(isApplyGuild);
        createGuildContainer.SetActive(!isApplyGuild);

        if (isApplyGuild)
        {
            UpdateApplyGuildContainer(recommendGuilds, false);
        }
        else
        {
            // Leaving the apply tab forgets the last search, so the same text can be searched
            // again.
            searchInput.value = string.Empty;
            lastSearchString = string.Empty;

            UpdateCreateGuildContainer();
        }
    }

    private void SetTabButtonHighlightStatus(UIButton button, bool state)
    {
        button.transform.FindChild("Select").gameObject.SetActive(state);
        button.transform.FindChild("UnSelect").gameObject.SetActive(!state);
    }

    public void GuildIntroChangedCallBack()
    {
        UpdateGuildIntroduceLengthLabel();
    }

    /// <summary>
    /// 更新公会创建界面所需的公告剩余字数统计
    /// </summary>
    public void UpdateGuildIntroduceLengthLabel()
    {
        string intro = guildIntroInput.value;

        if (String.IsNullOrEmpty(intro))
        { intro = string.Empty; }

        string lengthStr = string.Format("{0}/{1}", intro.Length, introMaxChars);
        introExceed = false;

        // For example, with a 140-character limit, a 150-character intro shows "150/140" in red
        // and blocks creation.
        if (intro.Length > introMaxChars)
        {
            lengthStr = UIUtils.GetRedString(lengthStr);
            introExceed = true;
        }

        guildIntroLengthLabel.text = lengthStr;
    }

    private void Message_Close()
    {
        UIManager.Instance.OpenTownhudUINode("UIGuild");
    }

    private void Message_SearchButton()
    {
        string searchString = searchInput.value;

        // Empty input, or the same text as the previous search, sends no request.
        if (String.IsNullOrEmpty(searchString))
        {
            return;
        }

        if (lastSearchString == searchString)
        {
            return;
        }

        lastSearchString = searchString;

        Singleton<GuildManager>.Instance.SearchGuild(searchString, returnData =>
        {
            List<GuildInfo> guildInfo = new List<GuildInfo>();

            // A null response only logs, leaving the current list as it was. Search results do not
            // fill lastUpdateTime.
            if (returnData != null)
            {
                foreach (Hashtable guild in returnData)
                {
                    GuildInfo info = new GuildInfo();

                    info.guildName = guild["guild_name"].ToString();
                    info.guildID = guild["guild_id"].ToString();
                    info.curSize = (int)double.Parse(guild["size"].ToString());
                    info.maxSize = (int)double.Parse(guild["max_size"].ToString());
                    info.guildIntro = guild["intro"].ToString();

                    guildInfo.Add(info);
                }
                UpdateApplyGuildContainer(guildInfo, true);
            }
            else
            {
                Debug.Log("returndata is null");
            }
        });
    }

    private void Message_CreateButton()
    {
        string guildName = guildNameInput.value;

        if (String.IsNullOrEmpty(guildName))
        {
            string msg = Localization.instance.Get("IDS_GUILD_MANAGEMENT_NAME_INPUT");
            ShowErrMsg(msg);
            return;
        }

        int nameMinChars = 0, nameMaxChars = 0;
        PlayerBasicDataList dataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
        string key = "name_min_length";

        if (dataList.ContainsKey(key))
        {
            nameMinChars = (int)(dataList.GetPlayerBasicData(key).configVal);
        }

        key = "name_max_length";

        if (dataList.ContainsKey(key))
        {
            nameMaxChars = (int)(dataList.GetPlayerBasicData(key).configVal);
        }

        // Name limits fall back to 6 and 12 when the config gives no positive value.
        nameMinChars = nameMinChars > 0 ? nameMinChars : 6;
        nameMaxChars = nameMaxChars > 0 ? nameMaxChars : 12;

        // A name is rejected if it is outside the length range, contains a listed bad word, or has
        // characters that are not alphanumeric. The message is formatted with the two limits.
        if (guildName.Length < nameMinChars || guildName.Length > nameMaxChars
          || UIUtils.IsContainBadWords(guildName)
          || !UIUtils.IsStringAlphanumeric(guildName))
        {
            string msg = string.Format(Localization.instance.Get("IDS_CONTAIN_SPECIAL_CHARACTERS"),
                                                  nameMinChars,
                                                  nameMaxChars);
            ShowErrMsg(msg);
            return;
        }

        if (Singleton<GuildManager>.Instance.createPSRequired > PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore
            || Singleton<GuildManager>.Instance.createRoleLevelRequired > PlayerAccountManager.Instance.accountInfo.curRoleInfo.level)
        {
            // Reuses the requirement note built by UpdateCreateGuildContainer, colours included,
            // as the error text.
            ShowErrMsg(guildNoteLabel.text);
            return;
        }

        if (introExceed)
        {
            string msg = Localization.instance.Get("IDS_GUILD_DES_TOO_LONG");
            ShowErrMsg(msg);
            return;
        }

        Singleton<GuildManager>.Instance.CreatGuild(guildName, guildIntroInput.value, (returnData) =>
        {
            if (returnData != null)
            {
                PluginManager.Instance.TraceCurrencyEvents(returnData, "CREATE_GUILD", "GUILD", "CREATE_GUILD", "GUILD", string.Empty, 0);

                // The new guild's data comes from guild_info inside guild. Role data is refreshed
                // only when role_info is present.
                Hashtable guild = returnData["guild"] as Hashtable;
                Hashtable guildInfo = guild["guild_info"] as Hashtable;
                Singleton<GuildManager>.Instance.UpdateGuildHT(guildInfo);

                if (returnData.ContainsKey("role_info"))
                {
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(returnData);
                }

                UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_GUILD_CREATE_SUCCESS"));

                // After success, this node is closed, the guild info node is opened and the guild
                // chat room is joined.
                UIManager.Instance.CloseTopNode(gameObject.name);
                UIManager.Instance.OpenUINode("UIGuildInfo");
                Singleton<UIChatManager>.Instance.JoinGuildRoom(true);
            }
        });
    }
}

public class ApplyMsg
{
    public string guildID;
    public long applyTime;
}

/// <summary>
/// Row data built from server hashtables. ownerID is not filled by either parser here, and
/// lastUpdateTime only by the recommendation parser.
/// </summary>
public class GuildInfo
{
    public string guildID;
    public string guildName;
    public string guildIntro;
    public int curSize;
    public int maxSize;
    public string ownerID;
    public long lastUpdateTime;
}
