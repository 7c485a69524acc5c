/*
 * Lists rank-band rewards in a scrolling table for one of three sources: player or guild event
 * leaderboards filtered by the current event id, or the PVP leaderboard. UpdateContent clears the
 * table, loads the currency and item display lists, and builds Reward entries sorted by starting
 * rank. For each entry it then adds a title label, one grid per three items, and a separator line
 * between bands. Titles, grids and lines are cloned from templates that Awake moves out of view.
 * CurEventID must be set before UpdateContent for the event types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICommonRewards : MonoBehaviour
{
    public UILabel timeLabel;
    public UIScrollView scrollView;
    public UITable table;
    public UILabel titleLabelTemplate;
    public UIGrid itemsGridTemplate;
    public UIWidget lineTemplate;

    /// <summary>
    /// Loaded in UpdateContent and read by UpdateItems, so UpdateItems depends on that load having
    /// run.
    /// </summary>
    protected CurrencyDisplayDataList cddl;
    protected ItemDisplayDataList iddl;

    public enum RewardTypes
    {
        Event_Player,
        Event_Guild,
        PVP,
    }

    public RewardTypes _type;
    protected string curEventID;
    public string CurEventID
    {
        set { curEventID = value; }
    }

    void Awake()
    {
        // Moves the three templates under a new inactive container beneath this object, so the
        // templates stay hidden and are not laid out as table children, while their clones go
        // directly under the table.
        GameObject container = new GameObject();

        Transform trans = container.transform;
        trans.parent = transform;
        trans.localPosition = Vector3.zero;
        trans.localScale = Vector3.one;

        titleLabelTemplate.transform.parent = trans;
        itemsGridTemplate.transform.parent = trans;
        lineTemplate.transform.parent = trans;

        container.SetActive(false);
    }

    /// <summary>
    /// Destroys every table child when the node closes.
    /// </summary>
    public void OnCloseNode()
    {
        foreach (Transform t in table.transform)
        {
            Destroy(t.gameObject);
        }
    }

    protected void Clear()
    {
        // Children are copied to a list first because reparenting inside the transform loop would
        // change what the loop walks. Each child is detached before NGUITools.Destroy so the
        // Reposition below lays out without it, even if destruction is deferred to the end of the
        // frame.
        List<Transform> transList = new List<Transform>();

        foreach (Transform t in table.transform)
        {
            transList.Add(t);
        }

        foreach (Transform t in transList)
        {
            t.parent = null;
            NGUITools.Destroy(t.gameObject);
        }
        transList.Clear();
        table.Reposition();
    }

    /// <summary>
    /// ContextMenu lets this method be run from the component's menu in the Unity editor.
    /// </summary>
    [ContextMenu("Execute")]
    public void UpdateContent()
    {
        Clear();

        cddl = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
        iddl = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");

        List<Reward> rewardList = GetRewards();

        for (int i = 0; i < rewardList.Count; i++)
        {
            // The last reward gets no separator, so with 3 rewards, lines follow only the first
            // two.
            CreateRewardUI(rewardList[i], (i < rewardList.Count - 1));
        }

        table.Reposition();
    }

    void CreateRewardUI(Reward reward, bool addLine)
    {
        UILabel titleLabel = NGUITools.AddChild(table.gameObject, titleLabelTemplate.gameObject).GetComponent<UILabel>();
        titleLabel.text = reward.title;

        int nItems = 3;
        int itemsCount = reward.items.Count;
        // Each row holds three items. 7 items give ceil(7/3) = 3 rows covering indices 0-2, 3-5
        // and 6-6, with the last end clamped to itemsCount - 1. With no items there are no rows,
        // only the title.
        int rows = Mathf.CeilToInt((float)itemsCount / (float)nItems);
        for (int i = 0; i < rows; i++)
        {
            UIGrid itemsGrid = NGUITools.AddChild(table.gameObject, itemsGridTemplate.gameObject).GetComponent<UIGrid>();

            int start = nItems * i;
            int end = Mathf.Min(start + (nItems - 1), itemsCount - 1);

            UpdateItems(itemsGrid, reward.items, start, end);
        }

        if (addLine)
        {
            NGUITools.AddChild(table.gameObject, lineTemplate.gameObject);
        }
    }

    /// <summary>
    /// Fills the grid's existing children in order with items startIndex..endIndex inclusive and
    /// hides any leftover child; no children are added to the grid.
    /// </summary>
    void UpdateItems(UIGrid itemsGrid, List<ItemData> items, int startIndex, int endIndex)
    {
        List<ItemData> list = new List<ItemData>();
        for (int i = startIndex; i <= endIndex; i++)
        {
            list.Add(items[i]);
        }

        int index = 0;

        foreach (Transform child in itemsGrid.transform)
        {
            if (index < list.Count)
            {
                ItemData data = list[index];

                CurrencyData cdata = cddl.GetCurrencyData(data.itemId);
                ItemDisplayData idata = iddl.GetItemDisplayData(data.itemId);

                string iconPath;
                string extraSpriteName;
                int rareLevel;
                string soundId;
                bool isCurrency = false;

                // A currency match takes precedence over an item match for the same id. An id
                // found in neither list gets an empty icon path, rare level 1 and no touch
                // callback.
                if (cdata != null)
                {
                    isCurrency = true;
                    iconPath = cdata._icon;
                    rareLevel = cdata._rareLevel;
                    extraSpriteName = string.Empty;
                    soundId = cdata._id;
                }
                else if (idata != null)
                {
                    iconPath = idata.GetIconPath();
                    extraSpriteName = idata.grooveIcon;
                    rareLevel = idata.itemRareLevel;
                    soundId = data.itemId;
                }
                else
                {
                    iconPath = string.Empty;
                    extraSpriteName = string.Empty;
                    rareLevel = 1;
                    soundId = string.Empty;
                }

                if (isCurrency)
                {
                    // Currency backgrounds are chosen by currency id, and item backgrounds by rare
                    // level.
                    child.GetComponent<UISprite>().spriteName = UIUtils.GetCurrencyBgSpriteName(soundId);
                }
                else
                {
                    child.GetComponent<UISprite>().spriteName = UIUtils.GetItemBgSpriteName(rareLevel);
                }

                UITexture t = child.FindChild("Texture").GetComponent<UITexture>();
                t.mainTexture = EWDataManager.Instance.LoadData(iconPath) as Texture2D;

                UISprite extraSprite = t.transform.FindChild("ExtraSprite").GetComponent<UISprite>();
                if (string.IsNullOrEmpty(extraSpriteName))
                {
                    extraSprite.gameObject.SetActive(false);
                }
                else
                {
                    extraSprite.spriteName = extraSpriteName;
                }

                child.FindChild("Count").GetComponent<UILabel>().text = data.count.ToString();

                if (soundId != string.Empty)
                {
                    UIUtils.AddItemIconTouchCallbak(child.gameObject, soundId, null);
                }
            }
            else
            {
                child.gameObject.SetActive(false);
            }

            index++;
        }

        itemsGrid.Reposition();
    }

    List<Reward> GetRewards()
    {
        List<Reward> rewardList = new List<Reward>();

        // Event types keep only rows whose _eventId equals curEventID, while PVP keeps every row.
        // Each list is sorted by startRank in ascending order, so band 1-10 comes before 11-50.
        switch (_type)
        {
            case RewardTypes.Event_Player:
                EventLbRewardPlayerDataObject playerList = EWDataManager.Instance.GetDataFromCache<EventLbRewardPlayerDataObject>("JsonData/EventLbRewardPlayerData");
                foreach (DictionaryEntry node in playerList._dataList)
                {
                    EventLbRewardPlayerData data = node.Value as EventLbRewardPlayerData;
                    if (data._eventId.Equals(curEventID))
                    {
                        rewardList.Add(Reward.CreateInstance(data._beginRank, data._endRank, data.GetRewardList()));
                    }
                }

                rewardList.Sort((Reward x, Reward y) =>
                {
                    return x.startRank - y.startRank;
                });
                break;
            case RewardTypes.Event_Guild:
                EventLbRewardGuildDataObject guildList = EWDataManager.Instance.GetDataFromCache<EventLbRewardGuildDataObject>("JsonData/EventLbRewardGuildData");
                foreach (DictionaryEntry node in guildList._dataList)
                {
                    EventLbRewardGuildData data = node.Value as EventLbRewardGuildData;
                    if (data._eventId.Equals(curEventID))
                    {
                        rewardList.Add(Reward.CreateInstance(data._beginRank, data._endRank, data.GetRewardList()));
                    }
                }

                rewardList.Sort((Reward x, Reward y) =>
                {
                    return x.startRank - y.startRank;
                });
                break;
            case RewardTypes.PVP:
                PVPLeadboardRewardDataObject pvpList = EWDataManager.Instance.GetDataFromCache<PVPLeadboardRewardDataObject>("JsonData/PVPLeadboardRewardData");
                foreach (DictionaryEntry node in pvpList._dataList)
                {
                    PVPLeadboardRewardData data = node.Value as PVPLeadboardRewardData;
                    rewardList.Add(Reward.CreateInstance(data._beginRank, data._endRank, data.GetRewardList()));
                }

                rewardList.Sort((Reward x, Reward y) =>
                {
                    return x.startRank - y.startRank;
                });
                break;
        }

        return rewardList;
    }

    class Reward
    {
        public string title;
        public int startRank;
        public int endRank;
        public List<ItemData> items;

        /// <summary>
        /// The title is the localized IDS_RANK text followed by the band, such as " 1-10". Each
        /// item Hashtable must hold a string under item_id and a boxed int under count; any other
        /// types make the casts throw InvalidCastException.
        /// </summary>
        public static Reward CreateInstance(int startRank, int endRank, ArrayList itemList)
        {
            Reward reward = new Reward();
            reward.startRank = startRank;
            reward.endRank = endRank;
            reward.title = Localization.instance.Get("IDS_RANK") + " " + startRank.ToString() + "-" + endRank.ToString();
            reward.items = new List<ItemData>();

            foreach (Hashtable item in itemList)
            {
                ItemData data = new ItemData();
                data.itemId = (string)item["item_id"];
                data.count = (int)item["count"];
                reward.items.Add(data);
            }

            return reward;
        }
    }

    /// <summary>
    /// As a value type, each copy stored in a list is independent.
    /// </summary>
    public struct ItemData
    {
        public string itemId;
        public int count;
    }
}
