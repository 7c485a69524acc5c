/*
 * Fetches the player's PVP combat records from the server, turns them into CombatLogData entries
 * sorted newest first, and shows them in a recycled scroll list. OpenNode sends the request and
 * opens the node only on success, so OnOpenNode can rely on the static list having been filled by
 * ParseCombatLogs. While the node is enabled, the wrap content asks OnInitializeItem to bind list
 * entries to row items. Closing the node clears the list and each row's stored state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One parsed combat record; the rank and score pairs feed the row's score change, and the flags
/// plus revengeEndTime decide whether revenge is offered.
/// </summary>
public class CombatLogData
{
    public string combatEventId;

    public string oppoPid;
    public string oppoNickname;
    public EW_CONST.ROLETYPE oppoRoleType;
    public int oppoPs;

    // Whether this combat is won or lost from the perspective of self
    public bool succ;

    public int beforeCombatRank;
    public int afterCombatRank;
    public int beforeCombatScore;
    public int afterCombatScore;
    
    public bool attacked;
    public bool revenged;

    public long combatTime;
    public long revengeEndTime;

    /// <summary>
    /// Returns false once the record is flagged attacked or revenged, or was won; otherwise it
    /// returns true only while revengeEndTime is still in the future.
    /// </summary>
    public bool CanRevenge()
    {
        if (this.attacked || this.revenged || this.succ)
        {
            return false;
        }

        System.DateTime endTime = Timer.ConvertTimestampToDatetime(this.revengeEndTime);
        return Timer.GetRemainingTime(endTime) > System.TimeSpan.Zero;
    }
}

/// <summary>
/// Display all the combat logs.
/// </summary>
public class UIPVPCombatLog : UINodeDelegate
{
    public UIScrollView scrollView;
    public UIWrapContent wrapContent;

    /// <summary>
    /// Maps each row GameObject under the wrap content to its item component, so OnInitializeItem
    /// can look rows up without calling GetComponent.
    /// </summary>
    private System.Collections.Generic.Dictionary<GameObject, UIPVPCombatLogItem> itemsMap;

    /// <summary>
    /// Static so OpenNode's response handler can fill it before the node instance opens; it is null
    /// again after OnCloseNode.
    /// </summary>
    private static List<CombatLogData> logs;

    void Awake()
    {
        this.itemsMap = new System.Collections.Generic.Dictionary<GameObject, UIPVPCombatLogItem>();
        foreach (Transform t in this.wrapContent.transform)
        {
            UIPVPCombatLogItem item = t.GetComponent<UIPVPCombatLogItem>();
            if (item != null)
            {
                this.itemsMap[item.gameObject] = item;
            }
        }
    }


    void OnEnable()
    {
        // Hooked only while enabled, so a disabled list gets no row callbacks.
        this.wrapContent.onInitializeItem = OnInitializeItem;
    }

    void OnDisable()
    {
        this.wrapContent.onInitializeItem = null;
    }

    #region Request and parsing logic
    /// <summary>
    /// The node is opened only after a successful response. A failed request shows an error box and
    /// leaves the node closed.
    /// </summary>
    public static void OpenNode()
    {
        SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPVPCombatLog(),
                delegate(BnMessage msg)
                {
                    if (msg.IsMessageSuccess())
                    {
                        Hashtable data = msg.GetRecvReturnData();
                        ParseCombatLogs(data);

                        UIManager.Instance.OpenUINode("UIPVPCombatLog");
                    }
                    else
                    {
                        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode,
                                                UIMessageBoxManager.CGSErrorType.OK_ONLY);
                    }
                }, true);
    }

    private static void ParseCombatLogs(Hashtable data)
    {
        logs = new List<CombatLogData>();

        // Numbers are read through double.Parse on their string form and then truncated, so
        // numeric and string values are both accepted.
        int combatEventTimeoutMinute = (int)(double.Parse(data["revenge_minute"].ToString()));
        Hashtable recordsData = data["records"] as Hashtable;
        if (recordsData == null)
        {
            // With no records the list stays empty and OnOpenNode hides the wrap content.
            return;
        }

        foreach (DictionaryEntry entry in recordsData)
        {
            CombatLogData log = new CombatLogData();
            log.combatEventId = entry.Key as string;

            Hashtable recordData = entry.Value as Hashtable;
            
            log.oppoPid = recordData["oppo_pid"] as string;
            log.oppoNickname = recordData["oppo_nickname"] as string;
            log.oppoRoleType = RoleInfo.ConvertRoleTypeFromStrToEnum(recordData["oppo_role_id"].ToString());
            log.oppoPs = (int)(double.Parse(recordData["oppo_ps"].ToString()));
            log.succ = (bool)(recordData["result"]);
            
            log.beforeCombatScore = (int)(double.Parse(recordData["origin_score"].ToString()));
            log.afterCombatScore = (int)(double.Parse(recordData["score"].ToString()));
            log.beforeCombatRank = (int)(double.Parse(recordData["origin_rank"].ToString()));
            log.afterCombatRank = (int)(double.Parse(recordData["rank"].ToString()));
            
            log.attacked = (int)(double.Parse(recordData["attacked"].ToString())) > 0;
            log.revenged = (int)(double.Parse(recordData["revenged"].ToString())) > 0;

            log.combatTime = (long)(double.Parse(recordData["combat_time"].ToString()));
            // Timestamps are treated as seconds: combat_time 1000 with revenge_minute 30 gives an
            // end time of 1000 + 1800 = 2800.
            log.revengeEndTime = log.combatTime + combatEventTimeoutMinute * 60;

            logs.Add(log);
        }

        logs.Sort((CombatLogData x, CombatLogData y) =>
        {
            // Comparing y against x sorts descending, so the latest combat comes first.
            return y.combatTime.CompareTo(x.combatTime);
        });
    }
    #endregion

    public override void OnOpenNode()
    {
        base.OnOpenNode();

        int dataCount = logs.Count;
        if (dataCount == 0)
        {
            this.wrapContent.gameObject.SetActive(false);
            return;
        }

        this.wrapContent.gameObject.SetActive(true);
        //make sure the first item will be at the top
        this.wrapContent.maxIndex = 0;
        // Rows count downward from 0: with 3 logs, realIndex runs from 0 to -3, and
        // OnInitializeItem negates it to get indices 0 to 3. Index 3 is out of range and is
        // hidden.
        this.wrapContent.minIndex = -dataCount;
        this.scrollView.ResetPosition();
        this.wrapContent.SortBasedOnScrollMovement();
    }

    public override void OnCloseNode()
    {
        // Dropped so the next OpenNode response provides fresh data.
        logs = null;

        foreach (UIPVPCombatLogItem item in this.itemsMap.Values)
        {
            item.CloseNode();
        }

        base.OnCloseNode();
    }


    #region UI Callback

    void Message_CloseButton()
    {
        UIManager.Instance.OpenPreviousUINode();
    }

    private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        UIPVPCombatLogItem item = this.itemsMap[go];
        int index = -realIndex;
        if (index >= 0 && index < logs.Count)
        {
            item.gameObject.SetActive(true);
            item.UpdateContent(logs[index], RevengeButtonClicked);
        }
        else
        {
            item.gameObject.SetActive(false);
        }
    }

    private void RevengeButtonClicked(string combatId, string oppoId, string oppoRoleId)
    {
        // The revenge mission starts only from InitPvPMission's completion callback, after every
        // UI and the currency bar are closed.
        PlayerTaskManager.Instance.InitPvPMission(oppoId, oppoRoleId, true, combatId,
            () =>
            {
                UIManager.Instance.CloseAllUIs();
		        UIManager.Instance.CloseCurrencyBar();
		        PlayerTaskManager.Instance.StartMission();
            });
    }
    #endregion
}
