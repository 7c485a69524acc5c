/*
 * Shows a two-tab achievement list, one tab for PVP and one for the event boss, built from cached
 * achievement tables and the current role's progress and claimed rewards. The static OpenNode sets
 * the shared static tab. It first refreshes PVP info from the server when no config exists or the
 * next season has started, and then opens the node. OnOpenNode picks the tab, which flows through
 * SwitchTabButton into UpdateContents and RefreshItems; RefreshItems fills pooled item views from
 * GetAchievementItems and runs a per-second season countdown coroutine. Claims from a row come
 * back through ClaimButtonClickedCallback, which sends the request for the active tab and redraws
 * that row in place, while a second coroutine waits for the next PVP season and refetches then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIAchievement : UINodeDelegate
{
    /// <summary>
    /// Tab selector; None means no tab has been chosen yet and becomes PVP when the node opens.
    /// </summary>
    public enum AchievementType
    {
        None = 0,
        PVP,
        EventBoss
    }

    public UILabel noActivityLabel;
    public UILabel hintLabel;
    public UISprite hintBg;
    public UIScrollView scrollView;
    public UITable table;
    public UIAchievementItem itemTemplate;
    public UIButton pvpTabButton;
    public UIButton eventBossTabButton;
    /// <summary>
    /// Badge labels showing how many event boss achievements can be claimed; each one is hidden
    /// when the count is zero.
    /// </summary>
    public UILabel[] eventBossAchieventCountLabels;
    /// <summary>
    /// Badge labels for claimable PVP achievements, set the same way as the event boss ones.
    /// </summary>
    public UILabel[] pvpAchieventCountLabels;

    /// <summary>
    /// Row views reused across refreshes. The scene's template is entry 0, added in Awake, and
    /// clones are appended under the table as lists grow. This class only adds to the pool; surplus
    /// entries are hidden, not removed.
    /// </summary>
    protected List<UIAchievementItem> uiItemsPool = new List <UIAchievementItem>();

    /// <summary>
    /// Static so OpenNode can choose the tab before the node instance exists; OnCloseNode resets it
    /// to None.
    /// </summary>
    static AchievementType curType = AchievementType.None;

	private void Awake()
    {
        // Puts the template into the pool so the first row reuses it instead of cloning a new one.
        uiItemsPool.Add(itemTemplate);
    }

    /// <summary>
    /// The parameterless entry point opens on the event boss tab.
    /// </summary>
    public static void OpenNode()
    {
        OpenNode(AchievementType.EventBoss);
    }

    public static void OpenNode(AchievementType type)
    {
        curType = type;

        RoleInfo.PVPConfig config = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig;
        // With no config yet, or once the next season has begun, PVP info and config are fetched
        // before opening so the list shows current season data; the node opens in both branches.
        if (config == null || config.IsNextSeasonStarted())
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPVPInfoAndConfig(), (BnMessage msg) =>
            {
                if (msg.IsMessageSuccess())
                {
                    Hashtable ret = msg.GetRecvReturnData();

                    RoleInfo pRoleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
                    pRoleInfo.ParseCgsResultForPVP(ret);
                    pRoleInfo.ParseCgsResultForPVPConfig(ret);
                }

                // Opened outside the success check, so a failed fetch still shows the screen using
                // the data already held.
                UIManager.Instance.OpenUINode("UIAchievement");
            });
        }
        else
        {
            UIManager.Instance.OpenUINode("UIAchievement");
        }
    }

    public override void OnOpenNode()
    {
        base.OnOpenNode();
        // If nothing chose a tab, fall back to PVP.
        if (curType == AchievementType.None)
        {
            curType = AchievementType.PVP;
        }

        UpdateAchievementCountLabels();
        SwitchTabButton(curType);

        // The next-season wait needs the config's start time, so it runs only when a config is
        // present.
        if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig != null)
        {
            StartCoroutine("CountDownNextPVPSeason");
        }
    }

    /// <summary>
    /// Waits until the next PVP season begins, then refetches PVP info and config. Example: with 90
    /// seconds left it waits 92 seconds, two past the start time. It ends at once if that time has
    /// already passed.
    /// </summary>
    IEnumerator CountDownNextPVPSeason()
    {
        RoleInfo.PVPConfig pvpConfig = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig;
        DateTime nextSeasonStartDate = Timer.ConvertTimestampToDatetime(pvpConfig.nextSeasonStartTime);
        long remainingSec = (long)Timer.GetRemainingTime(nextSeasonStartDate).TotalSeconds;

        if (remainingSec <= 0)
            yield break;

        yield return new WaitForSeconds(remainingSec + 2);
        SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPVPInfoAndConfig(), RefreshPVPNewSeasonCallback, false);
    }

    /// <summary>
    /// On success stores the new PVP data, redraws the current tab and tells the player a new
    /// season started; on failure shows the server error box.
    /// </summary>
    private void RefreshPVPNewSeasonCallback(BnMessage msg)
    {
        if (msg.IsMessageSuccess())
        {
            Hashtable ret = msg.GetRecvReturnData();

            RoleInfo pRoleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
            pRoleInfo.ParseCgsResultForPVP(ret);
            pRoleInfo.ParseCgsResultForPVPConfig(ret);
            UpdateContents();
            string msgString = Localization.instance.Get("IDS_NEW_PVP_SEASON_STARTED");
            UIMessageBoxManager.Instance.ShowMessageBox(msgString, null);
        }
        else
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
    }

    /// <summary>
    /// Stops the season-change wait, clears every pooled row's texture, id and callback, and resets
    /// the static tab so the next open starts from the default.
    /// </summary>
    public override void OnCloseNode()
    {
        StopCoroutine("CountDownNextPVPSeason");
        for (int i = 0; i < uiItemsPool.Count; ++i)
        {
            uiItemsPool[i].CloseNode();
        }
        curType = AchievementType.None;
        base.OnCloseNode();
    }

    public void PvPTabButtonClicked()
    {
        // Clicking the tab that is already active does nothing, avoiding a rebuild.
        if (curType == AchievementType.PVP)
            return;

        curType = AchievementType.PVP;
        SwitchTabButton(curType);
    }

    public void EventBossTabButtonClicked()
    {
        if (curType == AchievementType.EventBoss)
            return;

        curType = AchievementType.EventBoss;
        SwitchTabButton(curType);
    }

    /// <summary>
    /// Shows the Select child on the chosen tab and UnSelect on the other, then rebuilds the list
    /// for that tab.
    /// </summary>
    private void SwitchTabButton(AchievementType type)
    {
        SetTabButtonState(eventBossTabButton.transform, type == AchievementType.EventBoss);
        SetTabButtonState(pvpTabButton.transform, type == AchievementType.PVP);
        UpdateContents();
    }

    /// <summary>
    /// Each tab button needs children named Select and UnSelect; the two are always set to opposite
    /// states.
    /// </summary>
    private void SetTabButtonState(Transform buttonTrans, bool active)
    {
        buttonTrans.FindChild("Select").gameObject.SetActive(active);
        buttonTrans.FindChild("UnSelect").gameObject.SetActive(!active);
    }

    /// <summary>
    /// Stops the season-end countdown before returning to the previous node.
    /// </summary>
    private void Message_Close()
    {
        StopCoroutine("UpdateSeaonRemainingTime");
        UIManager.Instance.OpenPreviousUINode();
    }

    /// <summary>
    /// Returns null for None; RefreshItems treats null like an empty list and hides the scroll
    /// view.
    /// </summary>
    List<AchievementData> GetAchievementItems()
    {
        if (curType == AchievementType.EventBoss)
            return GetEventBossAchievementItems();
        else if (curType == AchievementType.PVP)
            return GetPVPAchievementItems();

        return null;
    }

    /// <summary>
    /// Builds the event boss rows. It takes the entries for the current event and progress and
    /// keeps one only if it has no previous achievement or its previous one has reached its
    /// required score, so chains reveal one step at a time. It returns an empty list when no boss
    /// event is active.
    /// </summary>
    List<AchievementData> GetEventBossAchievementItems()
    {
        RoleInfo.BossEvent bossEvent = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent;
        if (bossEvent == null)
            return new List<AchievementData>();

        EventAchievementDataList eventAchieveData = EWDataManager.Instance.GetDataFromCache<EventAchievementDataList>("JsonData/EventAchievementData");
        List<EventAchievementData> itemList = eventAchieveData.GetAchievementList(bossEvent.eventId, bossEvent.progress);

        List<AchievementData> displayList = new List<AchievementData>();
        for (int i = 0; i < itemList.Count; ++i)
        {
            EventAchievementData achieveData = itemList[i];
            if (!string.IsNullOrEmpty(achieveData.previousAchievement))
            {
                EventAchievementData preAchieveData = eventAchieveData.GetAchievementData(achieveData.eventId, achieveData.previousAchievement);
                if (preAchieveData.curScore >= preAchieveData.scoreRequired)
                {
                    displayList.Add(achieveData);
                }
            }
            else
            {
                displayList.Add(achieveData);
            }
        }

        // Order: unclaimed before claimed, then claimable first, then higher progress ratio first,
        // then the table's order field. Example: an unclaimed 3/10 (0.3) comes before an unclaimed
        // 1/10 (0.1), and any claimed row comes after both.
        displayList.Sort((AchievementData x, AchievementData y) =>
        {
            bool xAchieved = bossEvent.achievedRewards.ContainsKey(x.achievementId);
            bool yAchieved = bossEvent.achievedRewards.ContainsKey(y.achievementId);
            if (xAchieved != yAchieved)
            {
                return xAchieved ? 1 : -1;
            }

            bool xCanClaim = x.curScore >= x.scoreRequired && !xAchieved;
            bool yCanClaim = y.curScore >= y.scoreRequired && !yAchieved;
            if (xCanClaim != yCanClaim)
            {
                return xCanClaim ? -1 : 1;
            }

            // Capping at 1 makes 20/10 and 10/10 tie here, so the order field decides between
            // them.
            float xValue = Mathf.Min(1.0f, (float)x.curScore / x.scoreRequired);
            float yValue = Mathf.Min(1.0f, (float)y.curScore / y.scoreRequired);
            if (xValue != yValue)
            {
                return yValue.CompareTo(xValue);
            }

            return x.order.CompareTo(y.order);
        });

        return displayList;
    }

    /// <summary>
    /// Same filtering and ordering as the event boss list but for PVP, returning an empty list
    /// unless PVP is unlocked. Previous achievements are looked up by id alone.
    /// </summary>
    List<AchievementData> GetPVPAchievementItems()
    {
        List<AchievementData> displayList = new List<AchievementData>();
        RoleInfo.PVPInfo pvpInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo;
        if (pvpInfo == null || !pvpInfo.unlocked)
            return displayList;

        PVPAchievementDataList pvpAchieveData = EWDataManager.Instance.GetDataFromCache<PVPAchievementDataList>("JsonData/PVPAchievementData");
        List<AchievementData> itemList = pvpAchieveData.GetAchievementList(pvpInfo.progress);
        for (int i = 0; i < itemList.Count; ++i)
        {
            if (!string.IsNullOrEmpty(itemList[i].previousAchievement))
            {
                PVPAchievementData preAchieveData = pvpAchieveData.GetAchievementData(itemList[i].previousAchievement);
                if (preAchieveData.curScore >= preAchieveData.scoreRequired)
                {
                    displayList.Add(itemList[i]);
                }
            }
            else
            {
                displayList.Add(itemList[i]);
            }
        }

        // Same comparer as the event boss list, with claimed status read from the PVP rewards map.
        displayList.Sort((AchievementData x, AchievementData y) =>
        {
            bool xAchieved = pvpInfo.achievedRewards.ContainsKey(x.achievementId);
            bool yAchieved = pvpInfo.achievedRewards.ContainsKey(y.achievementId);
            if (xAchieved != yAchieved)
            {
                return xAchieved ? 1 : -1;
            }

            bool xCanClaim = x.curScore >= x.scoreRequired && !xAchieved;
            bool yCanClaim = y.curScore >= y.scoreRequired && !yAchieved;
            if (xCanClaim != yCanClaim)
            {
                return xCanClaim ? -1 : 1;
            }

            float xValue = Mathf.Min(1.0f, (float)x.curScore / x.scoreRequired);
            float yValue = Mathf.Min(1.0f, (float)y.curScore / y.scoreRequired);
            if (xValue != yValue)
            {
                return yValue.CompareTo(xValue);
            }

            return x.order.CompareTo(y.order);
        });

        return displayList;
    }

    /// <summary>
    /// Gathers, for the current tab, whether a season exists, when it ends and which rewards were
    /// claimed, then hands them to RefreshItems. Defaults are no season, an end time of now and an
    /// empty claimed map.
    /// </summary>
    private void UpdateContents()
    {
        bool hasSeason = false;
        DateTime seasonEndTime = System.DateTime.UtcNow;
        Dictionary<string, long> achievedMap = new Dictionary<string, long>();
        if (curType == AchievementType.EventBoss)
        {
            hasSeason = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent != null;
            if (hasSeason)
            {
                seasonEndTime = Timer.ConvertTimestampToDatetime(PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent.endTime);
                achievedMap = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent.achievedRewards;
            }
        }
        else if (curType == AchievementType.PVP)
        {
            hasSeason = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo != null && PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo.unlocked;
            if (hasSeason)
            {
                // Without a PVP config the end time stays at the current UTC time set above.
                if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig != null)
                {
                    seasonEndTime = Timer.ConvertTimestampToDatetime(PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig.endTime);
                }
                achievedMap = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpInfo.achievedRewards;
            }
        }

        RefreshItems(hasSeason, seasonEndTime, achievedMap);
    }

    private void RefreshItems(bool hasSeason, System.DateTime seasonEndTime, Dictionary <string, long> achievedMap)
    {
        // Stops any running countdown first so a tab switch does not leave two coroutines writing
        // the hint label.
        StopCoroutine("UpdateSeaonRemainingTime");

        // With no season, shows the no-activity label and hides both the hint and the list.
        if (!hasSeason)
        {
            noActivityLabel.enabled = true;
            hintLabel.gameObject.SetActive(false);
            scrollView.gameObject.SetActive(false);
            return;
        }

        hintLabel.gameObject.SetActive(true);

        noActivityLabel.enabled = false;
        TimeSpan remaining = Timer.GetRemainingTime(seasonEndTime);
        // An ended season shows a fixed text with no background; otherwise the countdown coroutine
        // keeps the hint updated each second.
        if (remaining <= System.TimeSpan.Zero)
        {
            hintLabel.text = Localization.instance.Get("IDS_SEASON_ENDED");
            hintBg.enabled = false;
        }
        else
        {
            hintBg.enabled = true;
            StartCoroutine("UpdateSeaonRemainingTime", seasonEndTime);
        }

        List<AchievementData> displayItems = GetAchievementItems();
        if (displayItems == null || displayItems.Count == 0)
        {
            scrollView.gameObject.SetActive(false);
            return;
        }

        scrollView.gameObject.SetActive(true);
        // Reuses pool slots in order and clones the template under the table when the list
        // outgrows the pool. Example: a pool of 3 and 5 rows clones two new items; a later list of
        // 2 rows hides slots 2 to 4.
        for (int index = 0; index < displayItems.Count; ++index)
        {
            UIAchievementItem item = null;
            if (index < uiItemsPool.Count)
            {
                item = uiItemsPool[index];
            }
            else
            {
                GameObject go = NGUITools.AddChild(table.gameObject, itemTemplate.gameObject);
                item = go.GetComponent<UIAchievementItem>();
                uiItemsPool.Add(item);
            }
            
            item.gameObject.SetActive(true);
            // Claimed state comes from the map passed in, taken from the same tab's rewards.
            bool achieved = achievedMap.ContainsKey(displayItems[index].achievementId);
            item.UpdateContent(displayItems[index], achieved, ClaimButtonClickedCallback);
        }
        for (int index = displayItems.Count; index < uiItemsPool.Count; ++index)
        {
            uiItemsPool[index].gameObject.SetActive(false);
        }
        // Lays out the table again after rows were shown or hidden, then resets the scroll
        // position.
        table.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Rewrites the hint every second as the countdown text plus the time left. Once the end time
    /// has passed it shows the ended text, hides the background and stops.
    /// </summary>
    IEnumerator UpdateSeaonRemainingTime(DateTime endTime)
    {
        hintBg.enabled = true;
        string ids = Localization.instance.Get("IDS_SEASON_END_COUNTDOWN");
        while (true)
        {
            TimeSpan remaining = Timer.GetRemainingTime(endTime);
            if (remaining < System.TimeSpan.Zero)
            {
                hintLabel.text = Localization.instance.Get("IDS_SEASON_ENDED");
                hintBg.enabled = false;
                break;
            }
            else
            {
                hintLabel.text = string.Format("{0} {1}", ids, Timer.GetRemainingTimeString(endTime));
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

    /// <summary>
    /// Refreshes both tabs' badge labels from the role's counts of claimable achievements.
    /// </summary>
    private void UpdateAchievementCountLabels()
    {
        int availableCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailablePVPAchievement();
        foreach (UILabel countLabel in pvpAchieventCountLabels)
        {
            SetCountLabel(countLabel, availableCount);
        }

        availableCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailableBossEventAchievement();
        foreach (UILabel countLabel in eventBossAchieventCountLabels)
        {
            SetCountLabel(countLabel, availableCount);
        }
    }

    /// <summary>
    /// Hides the badge at zero or below, so only positive counts show.
    /// </summary>
    private void SetCountLabel(UILabel l, int count)
    {
        if (count > 0)
        {
            l.gameObject.SetActive(true);
            l.text = count.ToString();
        }
        else
        {
            l.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Routes a row's claim to the request for the active tab; with None nothing is sent.
    /// </summary>
    private void ClaimButtonClickedCallback(UIAchievementItem item, string achievementId)
    {
        if (curType == AchievementType.PVP)
        {
            ClaimButtonClickedForPVP(item, achievementId);
        }
        else if (curType == AchievementType.EventBoss)
        {
            ClaimButtonClickedForBossEvent(item, achievementId);
        }
    }

    /// <summary>
    /// Claims an event boss reward. Any returned data counts as success: account, event and item
    /// data are parsed, badges refreshed, the row redrawn as claimed and the reward queued for
    /// display. The row keeps its list position until the next rebuild.
    /// </summary>
    private void ClaimButtonClickedForBossEvent(UIAchievementItem item, string achievementId)
    {
        string eventId = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent.eventId;
        SydanoClient.Instance().SendBnMessage(CGSGenerator.ClaimEventBossAchievement(eventId, achievementId), (BnMessage bnMessage) =>
        {
            Hashtable ret = bnMessage.GetRecvReturnData();
            if (ret != null)
            {
                List<int> itemIDs = null;

                PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(ret);
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForEvent(ret);
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(ret, ref itemIDs);

                UpdateAchievementCountLabels();

                EventAchievementDataList eventAchieveData = EWDataManager.Instance.GetDataFromCache<EventAchievementDataList>("JsonData/EventAchievementData");
                EventAchievementData achievementData = eventAchieveData.GetAchievementData(eventId, achievementId);
                item.UpdateContent(achievementData, true, ClaimButtonClickedCallback);
                AchievementData.Item rewardItem = achievementData.GetRewardItem();
                ReceiveItemsManager.PushItem(rewardItem.itemId, rewardItem.count, rewardItem.isCurrency);
            }
            else
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
        });
    }

    private void ClaimButtonClickedForPVP(UIAchievementItem item, string achievementId)
    {
        RoleInfo.PVPConfig config = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig;
        // A null tournament id is sent when there is no PVP config.
        string tournamentId = config != null ? config.tournamentId : null;
        SydanoClient.Instance().SendBnMessage(CGSGenerator.ClaimPVPAchievement(tournamentId, achievementId), (BnMessage bnMessage) =>
        {
            Hashtable ret = bnMessage.GetRecvReturnData();
            if (ret != null)
            {      
                List<int> itemIDs = null;

                PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(ret);
                // Both PVP info and config are parsed from the reply, along with account and item
                // data, before the row is redrawn.
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForPVP(ret);
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForPVPConfig(ret);
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(ret, ref itemIDs);

                UpdateAchievementCountLabels();

                PVPAchievementDataList pvpAchieveData = EWDataManager.Instance.GetDataFromCache<PVPAchievementDataList>("JsonData/PVPAchievementData");
                PVPAchievementData achievementData = pvpAchieveData.GetAchievementData(achievementId);
                item.UpdateContent(achievementData, true, ClaimButtonClickedCallback);
                AchievementData.Item rewardItem = achievementData.GetRewardItem();
                ReceiveItemsManager.PushItem(rewardItem.itemId, rewardItem.count, rewardItem.isCurrency);
            }
            else
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
        });
    }
}
