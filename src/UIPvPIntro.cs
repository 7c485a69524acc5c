/*
 * Drives the PvP lobby screen. Awake caches its labels and buttons by child path, OnOpenNode
 * registers for the match-update event and calls Refresh, and every later update event calls
 * Refresh again. Refresh reads the player's own entry, the opponent list and the season config
 * from the shared data managers, fills the opponent slots, preselects the first opponent and
 * starts one-second coroutines for the refresh cooldown and the season countdown. The chosen
 * opponent is stored in CommonDataManager.pvpPlayerInfo, which Message_Fight reads to start the
 * match, so a selection must happen before a fight.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIPvPIntro : UINodeDelegate
{
    UILabel seasonTitle = null;
    UILabel seasonDuration = null;
    Transform myPlayer = null;
    Transform vsPlayer = null;
    Transform otherPlayers = null;
    UILabel achievementCountLabel = null;
    UILabel refreshLimitSeconds = null;
    UILabel refreshLabel = null;
    /// <summary>
    /// Both times stay at DateTime.MinValue until Refresh converts them from server timestamps; the
    /// countdown coroutines read them on every tick, so later Refresh calls retarget a coroutine
    /// that is already running.
    /// </summary>
    DateTime refreshTime = DateTime.MinValue;
    DateTime seasonEndTime = DateTime.MinValue;
    DateTime nextSeasonTime;
    UIButton refreshButton = null;
    UIButton fightButton = null;

    GameObject noMatchPlayers = null;
    /// <summary>
    /// Set while the matching coroutine runs, so that Refresh does not start a second copy of
    /// RefreshTimerLabel or RefreshSeasonLabel.
    /// </summary>
    bool isRefreshingTime = false;
    bool isRefreshingSeason = false;
    RoleInfo.PVPConfig pvpCfg = null;

    bool isSeasonEnd = false;
    /// <summary>
    /// Maps each visible opponent slot to the player it shows. It is rebuilt on every Refresh, so
    /// Message_OnClickMatch reacts only to slots that hold a current opponent.
    /// </summary>
    Dictionary<GameObject, CommonData.PvPPlayerInfo> matchPlayers = new Dictionary<GameObject, CommonData.PvPPlayerInfo>();

    void Awake()
    {
        var root = this.transform;
        seasonDuration = root.FindChild("Frame/VS/Season/Duration").GetComponent<UILabel>();
        seasonTitle = root.FindChild("Frame/VS/Season").GetComponent<UILabel>();
        myPlayer = root.FindChild("Frame/LeftPlayer");
        vsPlayer = root.FindChild("Frame/RightPlayer");
        otherPlayers = root.FindChild("Frame/Players/Container");
        achievementCountLabel = root.FindChild("Frame/Bottom/Achievement/CountLabel").GetComponent<UILabel>();
        refreshButton = root.FindChild("Frame/Players/Refresh").GetComponent<UIButton>();
        refreshLimitSeconds = root.FindChild("Frame/Players/Refresh/Time").GetComponent<UILabel>();
        refreshLabel = root.FindChild("Frame/Players/Refresh/Label").GetComponent<UILabel>();
        fightButton = root.FindChild("Frame/Bottom/Fight").GetComponent<UIButton>();
        noMatchPlayers = root.FindChild("Frame/Players/NoPlayers").gameObject;
    }

    /// <summary>
    /// Fills a large profile panel: the left one for the player, or the right one for the chosen
    /// opponent. A null info shows the placeholder icon, "???" and dashes, which Refresh uses when
    /// there are no opponents.
    /// </summary>
    void RefreshVsPlayerNode(Transform node, CommonData.PvPPlayerInfo info)
    {
        UISprite head = node.FindChild("Head").GetComponent<UISprite>();
        UILabel name = node.FindChild("Name").GetComponent<UILabel>();
        UILabel ps = node.FindChild("Props/Ps").GetComponent<UILabel>();
        UILabel score = node.FindChild("Props/Score/Text").GetComponent<UILabel>();
        UILabel rank = node.FindChild("Props/Rank/Text").GetComponent<UILabel>();
        UILabel scoreTitle = node.FindChild("Props/Score").GetComponent<UILabel>();
        // The score caption is set from the localized AP name with a trailing colon, whether or
        // not info is null.
        scoreTitle.text = string.Format("{0}:", Localization.instance.Get("IDS_AP"));

        if (info != null) {
            head.spriteName = GetHeadSpriteName(info.roleType);
            name.text = info.roleNickName;
            ps.text = string.Format("{0}", info.rolePsValue);
            score.text = string.Format("{0}", info.roleScore);
            rank.text = string.Format("{0}", info.rolePvpRank);

        } else {
            head.spriteName = GetNonPlayerIconSpriteName();
            name.text = "???";
            ps.text = "---";
            score.text = "---";
            rank.text = "---";

        }

    }

    /// <summary>
    /// The badge is shown only for a positive count; zero or a negative value hides it.
    /// </summary>
    void RefreshAchievementCountLabel()
    {
        int validAchievementCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailablePVPAchievement();

        if (validAchievementCount > 0) {
            achievementCountLabel.gameObject.SetActive(true);
            achievementCountLabel.text = validAchievementCount.ToString();
        } else {
            achievementCountLabel.gameObject.SetActive(false);
        }
    }

    void SelectVsPlayer(CommonData.PvPPlayerInfo info)
    {
        Singleton<CommonDataManager>.Instance.pvpPlayerInfo = info;
    }

    /// <summary>
    /// Fills one small opponent slot. The selection marker defaults to off, so Refresh clears every
    /// earlier selection as it refills the slots. info is read without a null check, so it must not
    /// be null.
    /// </summary>
    void RefreshMatchPlayerNode(Transform node, CommonData.PvPPlayerInfo info, bool isSelect = false)
    {
        UISprite head = node.GetComponent<UISprite>();
        UILabel ps = node.FindChild("Ps").GetComponent<UILabel>();
        GameObject select = node.FindChild("Select").gameObject;
        select.SetActive(isSelect);
        head.spriteName = GetHeadIconSpriteName(info.roleType);
        ps.text = string.Format("PS:{0}", info.rolePsValue);
    }

    void RefreshSelectStatus(Transform node, bool isSelect)
    {
        GameObject select = node.FindChild("Select").gameObject;
        select.SetActive(isSelect);
    }

    string GetNonPlayerIconSpriteName()
    {
        return "comm_none_player";
    }

    /// <summary>
    /// Any role type outside the three cases keeps the warrior frame that spriteName starts with.
    /// </summary>
    string GetHeadIconSpriteName(EW_CONST.ROLETYPE type)
    {
        string spriteName = "comm_frame_role_warrior";
        switch (type) {
        case EW_CONST.ROLETYPE.WARRIOR:
            spriteName = "comm_frame_role_warrior";
            break;
        case EW_CONST.ROLETYPE.ASSASSIN:
            spriteName = "comm_frame_role_assassin";
            break;
        case EW_CONST.ROLETYPE.MAGE:
            spriteName = "comm_frame_role_mage";
            break;
        }
        return spriteName;
    }
    /// <summary>
    /// Same fallback as GetHeadIconSpriteName: an unmatched role type gets the warrior profile
    /// sprite.
    /// </summary>
    string GetHeadSpriteName(EW_CONST.ROLETYPE type)
    {
        string spriteName = "comm_town_profile_warrior";
        switch (type) {
        case EW_CONST.ROLETYPE.WARRIOR:
            spriteName = "comm_town_profile_warrior";
            break;
        case EW_CONST.ROLETYPE.ASSASSIN:
            spriteName = "comm_town_profile_assassin";
            break;
        case EW_CONST.ROLETYPE.MAGE:
            spriteName = "comm_town_profile_mage";
            break;
        }
        return spriteName;
    }

    void Refresh()
    {
        RefreshAchievementCountLabel();

        var playerSelf = Singleton<CommonDataManager>.Instance.mySelfPvPInfo;
        RefreshVsPlayerNode(myPlayer, playerSelf);

        var players = Singleton<CommonDataManager>.Instance.curPvPPlayerList;

        matchPlayers.Clear();

        // Each slot is hidden first and shown again only if a player exists at its index. With 5
        // slots and 3 players, slots 0 to 2 are filled and mapped, and slots 3 and 4 stay hidden.
        // Players beyond the slot count are neither shown nor mapped.
        for (int i = 0; i < otherPlayers.childCount; i++) {
            var child = otherPlayers.GetChild(i);
            child.gameObject.SetActive(false);
            if (i < players.Count) {
                child.gameObject.SetActive(true);
                var playerInfo = players[i];
                RefreshMatchPlayerNode(child, playerInfo);
                matchPlayers[child.gameObject] = playerInfo;
            }
        }

        // The first opponent is marked, shown on the right and written to pvpPlayerInfo, so Fight
        // has a target without any click. This assumes the container has at least one child.
        if (players.Count > 0) {
            noMatchPlayers.SetActive(false);
            fightButton.isEnabled = true;
            var first = otherPlayers.GetChild(0);
            RefreshSelectStatus(first, true);
            RefreshVsPlayerNode(vsPlayer, players[0]);
            SelectVsPlayer(players[0]);
        } else {
            noMatchPlayers.SetActive(true);
            fightButton.isEnabled = false;
            RefreshVsPlayerNode(vsPlayer, null);
        }
        
        // Cleared here because the countdown coroutines rewrite these labels. A newly started
        // coroutine fills them at once, since it runs to its first yield inside StartCoroutine.
        // One that is already running fills them within a second.
        refreshLimitSeconds.text = string.Empty;
        seasonDuration.text = string.Empty;

        pvpCfg = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig;
        nextSeasonTime = Timer.ConvertTimestampToDatetime(pvpCfg.nextSeasonStartTime);
        seasonEndTime = Timer.ConvertTimestampToDatetime(pvpCfg.endTime);
        var remainTimeSpan = Timer.GetRemainingTime(seasonEndTime);
        // A positive remaining time means the season is still running. Zero or a negative value
        // marks it as ended, and Message_Fight then shows the next-season message.
        if (remainTimeSpan.TotalSeconds > 0) {
            seasonTitle.text = Localization.instance.Get("IDS_SEASON_END_COUNTDOWN");
            isSeasonEnd = false;
        } else {
            seasonTitle.text = Localization.instance.Get("IDS_SEASON_ENDED");
            isSeasonEnd = true;
        }

        refreshTime = Timer.ConvertTimestampToDatetime(CommonDataManager.Instance.nextRefreshTimeStamp);

        // While the season runs, the refresh button is enabled and both countdowns are kept
        // running. RefreshTimerLabel disables the button again on its first tick if the cooldown
        // has not passed.
        if (!isSeasonEnd) {
            refreshButton.isEnabled = true;

            if (!isRefreshingTime) {
                StartCoroutine(RefreshTimerLabel());
            }
            if (!isRefreshingSeason) {
                StartCoroutine(RefreshSeasonLabel());
            }
                
        } else {
            // After the season has ended, only the wait for the next season start runs, and
            // refreshing is blocked.
            StartCoroutine(NextSeasonCountDown());
            refreshButton.isEnabled = false;
        }
    }

    /// <summary>
    /// Each second it shows the remaining cooldown and keeps the button disabled with an empty
    /// caption. Once the time reaches zero, it shows the localized refresh caption, clears the
    /// countdown, enables the button and ends, then clears its flag.
    /// </summary>
    IEnumerator RefreshTimerLabel()
    {
        isRefreshingTime = true;

        while (true) {
            string labelString = Timer.GetRemainingTimeString(refreshTime);
            refreshLimitSeconds.text = labelString;
            refreshButton.isEnabled = false;
            refreshLabel.text = string.Empty; 

            if (Timer.GetRemainingTime(refreshTime).TotalSeconds <= 0) {
                refreshLabel.text = Localization.instance.Get("IDS_REFRESH");
                refreshLimitSeconds.text = string.Empty;
                refreshButton.isEnabled = true;
                break;
            }
            yield return new WaitForSeconds(1.0f);
        }

        isRefreshingTime = false;
    }

    /// <summary>
    /// Polls each second until the next season start has passed, then asks CommonDataManager to
    /// reload PvP info and stops. It changes no label itself.
    /// </summary>
    IEnumerator NextSeasonCountDown()
    {
        while (true) {
            var date = Timer.GetRemainingTime(nextSeasonTime);
            if (date.TotalSeconds <= 0) {
                CommonDataManager.Instance.RefreshPVPInfo();
                break;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Ticks the season-end countdown. On expiry it switches the title to the ended text and sets
    /// isSeasonEnd, so Message_Fight shows the next-season message. It does not disable the refresh
    /// button; that happens only when Refresh runs again.
    /// </summary>
    IEnumerator RefreshSeasonLabel()
    {
        isRefreshingSeason = true;
        while (true) {
            string labelString = Timer.GetRemainingTimeString(seasonEndTime);
            seasonDuration.text = labelString;
            if (Timer.GetRemainingTime(seasonEndTime).TotalSeconds <= 0) {
                seasonDuration.text = string.Empty;
                seasonTitle.text = Localization.instance.Get("IDS_SEASON_ENDED");
                isSeasonEnd = true;
                break;
            }
            yield return new WaitForSeconds(1.0f);
        }

        isRefreshingSeason = false;
    }

    /// <summary>
    /// Clicks on objects that are not mapped slots are ignored. Otherwise every mapped slot is
    /// unmarked before the clicked one is marked, so exactly one marker shows, and the right panel
    /// and pvpPlayerInfo follow the click.
    /// </summary>
    public void Message_OnClickMatch(GameObject go)
    {
        if (matchPlayers.ContainsKey(go)) {

            foreach (var child in matchPlayers.Keys) {
                RefreshSelectStatus(child.transform, false);
            }
            RefreshSelectStatus(go.transform, true);

            RefreshVsPlayerNode(vsPlayer, matchPlayers[go]);
            SelectVsPlayer(matchPlayers[go]);
        }
    }
    /// <summary>
    /// The button is disabled before the check so that repeated presses cannot send more requests.
    /// It is enabled again only by RefreshTimerLabel, Refresh or OnOpenNode.
    /// </summary>
    void Message_Refresh()
    {

        refreshButton.isEnabled = false;
        if (Timer.GetRemainingTime(refreshTime).TotalSeconds <= 0) {
            CommonDataManager.Instance.RefreshPVPInfo();
        } else {
            string message = Localization.instance.Get("IDS_PVP_REFRESH_TOO_FAST");
            UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty, MB_TYPE.MB_OK);
        }
        
    }
    void Message_LeaderBoard()
    {
        UIManager.Instance.OpenUINode("UIPVPLeaderBoard");
    }
    void Message_Achievement()
    {
        UIAchievement.OpenNode(UIAchievement.AchievementType.PVP);
    }
    void Message_CombatLog()
    {
        UIPVPCombatLog.OpenNode();
    }
    /// <summary>
    /// An ended season shows when the next one starts. Otherwise the fight needs at least one AP
    /// and uses the opponent stored in pvpPlayerInfo.
    /// </summary>
    void Message_Fight()
    {
        if (isSeasonEnd) {
            string seasonNextMessage = Localization.instance.Get("IDS_SEASON_NEXT");
            var nextTime = Timer.ConvertServerTimestampToLocalDateTime(pvpCfg.nextSeasonStartTime);
            // The newline is put in front of the local date, so the date shows on its own line
            // wherever the localized text places {0}.
            string message = string.Format(seasonNextMessage, "\n" + nextTime.ToString());
            UIMessageBoxManager.Instance.ShowMessageBox(message, string.Empty, MB_TYPE.MB_OK);
        } else {
            var ap = PlayerAccountManager.Instance.accountInfo.curRoleInfo.ap.curCount;
            if (ap <= 0) {
                string s = Localization.instance.Get("IDS_AP_NOT_ENOUGH");
                // With no AP left, OnApNotEnought opens the UIHC2AP node only when the player
                // presses OK.
                UIMessageBoxManager.Instance.ShowMessageBox(s, string.Empty, MB_TYPE.MB_OKCANCEL, OnApNotEnought);
            } else {
                var player = Singleton<CommonDataManager>.Instance.pvpPlayerInfo;
                string currentCharacterId = RoleInfo.ConvertRoleTypeFromEnumToStr(player.roleType);
                UIWorldMap.PvPFight(player.playerId, currentCharacterId, false, null);
            }
        }

    }
    void OnApNotEnought(ID_BUTTON btnType)
    {
        if (btnType == ID_BUTTON.ID_OK) {
            UIManager.Instance.OpenNodeOnTop("UIHC2AP");
        }
    }
    void Message_Rules()
    {
        UIManager.Instance.OpenNodeOnTop("UIPVPCombatRule");
    }
    /// <summary>
    /// Switches the currency bar back to stamina, since OnOpenNode switched it to AP, then closes
    /// this node and opens the world map.
    /// </summary>
    void Message_Close()
    {
        UICurrencyBar.Instance.ShowStamina();
        Close();
        UIManager.Instance.OpenUINode("UIWorldMap");
    }

    /// <summary>
    /// Only the match-update event triggers a full Refresh; any other event id is ignored.
    /// </summary>
    void OnMessage(UIEventType msgId)
    {
        if (msgId == UIEventType._TYPE_ON_UPDATE_PVP_MATCH) {
            Refresh();
        }
    }
    /// <summary>
    /// The flags are cleared before Refresh so that both countdowns start again on every open, even
    /// if a flag was left set. The button is enabled here, and RefreshTimerLabel disables it if the
    /// cooldown is still running.
    /// </summary>
    public override void OnOpenNode()
    {
        UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_PVP_MATCH, OnMessage, this);
        isRefreshingSeason = false;
        isRefreshingTime = false;
        refreshButton.isEnabled = true;
        refreshLabel.text = string.Empty;

        Refresh();
        UICurrencyBar.Instance.ShowAp();
    }
    /// <summary>
    /// Unregistering stops match updates from refreshing a closed node.
    /// </summary>
    public override void OnCloseNode()
    {
        UIEventManager.UnRegObject(this);
    }
}
