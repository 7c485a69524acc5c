/*
 * Drives loot in a Unity scene: it keeps running per-item loot totals checked against an initial
 * loot table, builds LootMove objects that fly chests and coins from a point to scattered landing
 * offsets, and plays drop sounds after the flight. The expected order is Awake (parent nodes),
 * then OnBundleDownloaded (prefabs and the move template), then for each drop
 * PrepareLootItemPrefabSingle to build hidden items and DropLoot to launch them. For mission
 * coins, CollectAllLootsRareLevel first records the reward amount and the distinct rarity levels,
 * GetLootChestType ranks items against those levels, and LootCoins drops one chest whose landing
 * starts a coroutine that splits the amount into large and small coin pieces spread in a circle.
 * All landing offsets come from CreateDropOffset and its Fill helpers.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootManager : MonoBehaviour
{
    /// <summary>
    /// Nested logger; its constructor gives the LoggerSingleton base the name LootManager, which
    /// the Logger.Info and Logger.Error calls in this class use.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("LootManager");
        }
    }

    /// <summary>
    /// Chooses which sound WaitForPlayLootSFX plays once a drop lands: item_c, item_uc, item_r and
    /// money_chest all give the treasure box sound, and money gives the coin sound.
    /// </summary>
    public enum LootDropSFXTypes
    {
        item_c = 0,
        item_uc,
        item_r,
        money,
        money_chest
    }

    /// <summary>
    /// Template for the flight of every loot piece. CreatePrefabs builds it with a NavMeshAgent,
    /// and it is handed to LootMove.SetData as the move prefab.
    /// </summary>
    private GameObject _lootMovePrefabTest;
    /// <summary>
    /// Chest and coin prefabs, filled by CreatePrefabs from the paths below. They stay null until
    /// OnBundleDownloaded runs, so items prepared before then get null prefabs.
    /// </summary>
    private GameObject _lootChest_c_Prefab;
    private GameObject _lootChest_r_Prefab;
    private GameObject _lootChest_uc_Prefab;
    private GameObject _lootSC_c_Prefab;
    private GameObject _lootSC_r_Prefab;
    private GameObject _lootSC_uc_Prefab;

    public Transform LootObjParentNode {get; set;}
    public Transform PrefabParentNode {get; set;}

    /// <summary>
    /// Reward amount taken from the mission table's RewardSC entry. OnCoinsPopOutStart uses it up
    /// while splitting it into pieces, so afterwards it is zero or slightly negative.
    /// </summary>
    private int _scCount = 0;

    /// <summary>
    /// Asset paths passed to EWDataManager.LoadData. The box files are the chest models in three
    /// tiers, and the sc files are spawned as the pieces of the coin pop-out.
    /// </summary>
    private string _lootChest_c_PrefabPath = "Assets/Prefab/LootChest/lootitem_box_c.prefab";
    private string _lootChest_r_PrefabPath = "Assets/Prefab/LootChest/lootitem_box_r.prefab";
    private string _lootChest_uc_PrefabPath = "Assets/Prefab/LootChest/lootitem_box_uc.prefab";
    private string _lootSC_c_PrefabPath = "Assets/Prefab/LootChest/lootitem_sc_c.prefab";
    private string _lootSC_r_PrefabPath = "Assets/Prefab/LootChest/lootitem_sc_r.prefab";
    private string _lootSC_uc_PrefabPath = "Assets/Prefab/LootChest/lootitem_sc_uc.prefab";

    /// <summary>
    /// Set in Awake, so Instance stays null until this component has woken.
    /// </summary>
    private static LootManager _instance;
    public static LootManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Running total per item ID, built up by AddLootItem and emptied by ResetLoot.
    /// </summary>
    private Dictionary<string, int> lootDict = new Dictionary<string, int>();

	// Use this for initialization
    private void Awake()
    {
        // The two parent nodes are placed far from the origin. The move template sits at local
        // zero under PrefabParentNode, so it ends up at (-2000,-2000,-2000). Loot pieces are given
        // world positions directly, so where their parent sits does not matter for them.
        _instance = this;
        LootObjParentNode = Utils.NewGameObjectWithParent("node_lootobj", transform);
        LootObjParentNode.transform.position = new Vector3(-1000, -1000, -1000);
        PrefabParentNode = Utils.NewGameObjectWithParent("node_prefab", transform);
        PrefabParentNode.transform.position = new Vector3(-2000, -2000, -2000);
    }

    private void OnDestroy()
    {
        _instance = this;
        // Both nodes are children of this object, so they are destroyed explicitly in case
        // something moved them elsewhere.
        if(LootObjParentNode != null)
        {
            GameObject.Destroy(LootObjParentNode.gameObject);
        }

        if(PrefabParentNode != null)
        {
            GameObject.Destroy(PrefabParentNode.gameObject);
        }
    }

    private void Start()
    {
        
    }

    public void OnBundleDownloaded()
    {
        CreatePrefabs();
    }

    /// <summary>
    /// Expects the asset bundle to be ready; each LoadData result that is not a GameObject becomes
    /// null through the as cast.
    /// </summary>
    private void CreatePrefabs()
    {
        Logger.Info("creating prefabs");

        _lootChest_c_Prefab = EWDataManager.Instance.LoadData(_lootChest_c_PrefabPath) as GameObject;
        _lootChest_r_Prefab = EWDataManager.Instance.LoadData(_lootChest_r_PrefabPath) as GameObject;
        _lootChest_uc_Prefab = EWDataManager.Instance.LoadData(_lootChest_uc_PrefabPath) as GameObject;
        _lootSC_c_Prefab = EWDataManager.Instance.LoadData(_lootSC_c_PrefabPath) as GameObject;
        _lootSC_r_Prefab = EWDataManager.Instance.LoadData(_lootSC_r_PrefabPath) as GameObject;
        _lootSC_uc_Prefab = EWDataManager.Instance.LoadData(_lootSC_uc_PrefabPath) as GameObject;

        // Builds the move template as a live scene object rather than a loaded asset: a
        // NavMeshAgent with height 0.5 and avoidance priority 99, parked at local zero under
        // PrefabParentNode.
        _lootMovePrefabTest = new GameObject("LootMovePrefab");
        NavMeshAgent nav = _lootMovePrefabTest.AddComponent<NavMeshAgent>();
        nav.height = 0.5f;
        nav.avoidancePriority = 99;
        _lootMovePrefabTest.transform.parent = PrefabParentNode;
        _lootMovePrefabTest.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Adds count to the item's running total; a new ID starts at count. For example, ("a",2) then
    /// ("a",3) leaves a at 5. The checks that follow only log and never reject or clamp a total.
    /// </summary>
    public void AddLootItem(string id, int count)
    {
        Logger.Info("get loot item [" + id + "], count: " + count);

        if (lootDict.ContainsKey(id))
        {
            int validCount = lootDict[id];
            lootDict[id] = validCount + count;
        }
        else
        {
            lootDict[id] = count;
        }

        Logger.Info("current loot table: " + SydanoJson.jsonEncode(GetLootHashtable()));
        Logger.Info("initial loot table: " + SydanoJson.jsonEncode(ACDataConfig.initLootTable));

        // Compares every accumulated total, not just the one that changed, with the maximum in
        // ACDataConfig.initLootTable. A total above the maximum, or an ID missing from that table,
        // is logged as an error. Parsing goes through ToString so the stored number can be of any
        // boxed type.
        foreach (KeyValuePair<string, int> kvp in lootDict)
        {
            string tmpID = kvp.Key;
            int tmpCount = kvp.Value;
            if (ACDataConfig.initLootTable.ContainsKey(tmpID))
            {
                int maxCount = int.Parse(ACDataConfig.initLootTable[tmpID].ToString());
                if (tmpCount > maxCount)
                {
                    Logger.Error("ERRORRRRRRR " + tmpID + " " + tmpCount + ">" + maxCount);
                }
                else
                {
                    Logger.Info(tmpID + " " + tmpCount + "<>" + maxCount);
                }
            }
            else
            {
                Logger.Error(tmpID + " not found in init loot table");
            }
        }
    }

    public void ResetLoot()
    {
        lootDict.Clear();
    }

    /// <summary>
    /// Copies the totals into a non-generic Hashtable, the form passed to SydanoJson.jsonEncode
    /// above. Later changes to lootDict do not affect a table already returned.
    /// </summary>
    public System.Collections.Hashtable GetLootHashtable()
    {
        System.Collections.Hashtable lootHashtable = new System.Collections.Hashtable();
        foreach (KeyValuePair<string, int> kvp in lootDict)
        {
            lootHashtable[kvp.Key] = kvp.Value;
        }

        return lootHashtable;
    }

    public void ClearLootObject()
    {
        if (LootObjParentNode != null)
        {
            // Walks the children backwards so indices stay valid. Each child is detached before
            // Destroy, because Destroy only takes effect at the end of the frame and the child
            // would otherwise still be counted under the parent until then.
            for( int i = LootObjParentNode.childCount - 1; i >= 0; i--)
            {
                Transform node = LootObjParentNode.GetChild(i);
                if (node != null)
                {
                    node.parent = null;
                    GameObject.Destroy(node.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Launches items that PrepareLootItemPrefabSingle has already built, because BeginLootDropMove
    /// needs their ItemObj. The lootOffest list may come from the caller; when it has fewer entries
    /// than items, the missing ones are appended to that same list.
    /// </summary>
    public void DropLoot(List<LootData> dataList, Vector3 pos, Vector3 dir, DROP_OFFSET_TYPE shape, List<Vector3> lootOffest)
    {
        if (dataList.Count == 0)
        {
            return;
        }

        if (lootOffest == null)
        {
            lootOffest = new List<Vector3>();
        }
        if (lootOffest.Count < dataList.Count)
        {
            CreateDropOffset(lootOffest, dataList.Count, dir, shape);
        }

        // Picks one drop sound for the whole batch. Any Large chest gives item_r; otherwise any
        // Normal chest gives item_uc; otherwise the sound stays item_c.
        bool n360IsChest = false;
        bool uc360IsChest = false;
        for (int i = 0; i < dataList.Count; i++)
        {
            Logger.Info("loot item [" + dataList[i].ItemID + "], count: " + dataList[i].ItemCount + " dropped from enemy");
            BeginLootDropMove(dataList[i], pos, lootOffest[i]);
            if (dataList[i].chestType == LootData.LootChestTypes.Large)
            {
                n360IsChest = true;
            }
            else if (dataList[i].chestType == LootData.LootChestTypes.Normal)
            {
                uc360IsChest = true;
            }
        }
        if (dataList.Count > 0)
        {
            LootDropSFXTypes soundType = LootDropSFXTypes.item_c;
            if (uc360IsChest)
            {
                soundType = LootDropSFXTypes.item_uc;
            }
            if (n360IsChest)
            {
                soundType = LootDropSFXTypes.item_r;
            }

            SoundManager.Instance.PlaySoundEffect("sfx_loot_item_falling");
            // The falling sound plays at once, and the landing sound plays after
            // defaultDropDuration (0.6 s), the same time the items take to fly.
            StartCoroutine(WaitForPlayLootSFX(soundType, defaultDropDuration));
        }
    }

    private System.Collections.IEnumerator WaitForPlayLootSFX(LootDropSFXTypes type, float time)
    {
        yield return new WaitForSeconds(time);

        switch (type)
        {
            case LootDropSFXTypes.item_c:
            case LootDropSFXTypes.item_uc:
            case LootDropSFXTypes.item_r:
            case LootDropSFXTypes.money_chest:
                SoundManager.Instance.PlaySoundEffect("sfx_loot_treature_box");
                yield break;
            case LootDropSFXTypes.money:
                SoundManager.Instance.PlaySoundEffect("sfx_loot_coins");
                yield break;
        }
    }

    public void PrepareLootItemPrefabAll(List<LootData> dataList)
    {
        for(int i=0;i<dataList.Count;i++)
        {
            PrepareLootItemPrefabSingle(dataList[i]);
        }
    }

    /// <summary>
    /// Builds one loot object named after the item, parents it under LootObjParentNode and stores
    /// it in lootObjData.ItemObj, then hides it until BeginLootDropMove shows it. A chest prefab
    /// and the move template are set only for valid data, and the icon prefab is always null.
    /// </summary>
    public void PrepareLootItemPrefabSingle(LootData lootObjData)
    {
        GameObject scIconPrefab = null;
        GameObject lootChestPrefab = null;
        GameObject lootFromChestPrefab = null;

        GameObject moveObj = new GameObject("Loot["+lootObjData.ItemID+"]");
        lootObjData.ItemObj = moveObj;
        LootMove move = moveObj.AddComponent<LootMove>();
        move.transform.parent = LootObjParentNode;

        Logger.Info("prepare loot item prefab [" + lootObjData.ItemID + "]");

        if(lootObjData.Valid)
        {
            // Chest tiers: Large uses the r chest, Normal the uc chest, Small the c chest. Any
            // other value leaves the chest prefab null.
            switch(lootObjData.chestType)
            {
            case LootData.LootChestTypes.Large:
                lootChestPrefab = _lootChest_r_Prefab;
                break;
            case LootData.LootChestTypes.Normal:
                lootChestPrefab = _lootChest_uc_Prefab;
                break;
            case LootData.LootChestTypes.Small:
                lootChestPrefab = _lootChest_c_Prefab;
                break;            
            }
            lootFromChestPrefab = _lootMovePrefabTest;
        }
        move.SetData(lootFromChestPrefab, lootChestPrefab, scIconPrefab, lootObjData.ItemID, lootObjData.ItemCount, defaultLifeTime);
        move.PrepareMovePrefabs();

        moveObj.SetActive(false);
    }

    /// <summary>
    /// Shows the prepared object, places it at the drop origin, and lets LootMove fly it toward the
    /// offset for defaultDropDuration.
    /// </summary>
    public void BeginLootDropMove(LootData lootObjData, Vector3 pos, Vector3 offset )
    {
        lootObjData.ItemObj.SetActive(true);
        LootMove move = lootObjData.ItemObj.GetComponent<LootMove>();
        move.transform.position = pos;
        move.StartMove(offset, defaultDropDuration);
    }

    /// <summary>
    /// Shared timings and heights: flight takes 0.6 s, every landing offset is lifted 3 units in y,
    /// and each piece is given a lifetime of 60 passed to LootMove.
    /// </summary>
    private float defaultDropDuration = 0.6f;
    private float defaultDropOffsetHeight = 3f;
    private float defaultLifeTime = 60f;

    /// <summary>
    /// Resets and rebuilds the state that GetLootChestType and LootCoins read. RewardSC is unboxed
    /// as a double before the int cast, so it must be stored as a double, as JSON numbers are;
    /// otherwise the cast throws.
    /// </summary>
    public void CollectAllLootsRareLevel(System.Collections.Hashtable missionTable)
    {
        _qualityList.Clear();
        _scCount = 0;

        if (missionTable.Contains("RewardSC"))
        {
            _scCount = (int)(double)missionTable["RewardSC"];
        }

        if (missionTable.Contains("MissionConfigID"))
        {
            // Rarity comes from one cached lookup over the gear, material and crystal data, keyed
            // by item ID.
            ItemDisplayDataList itemdata = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");

            // Walks MissionConfigID entries, then TriggerGroupID, then EnemyTrigger, then each
            // trigger list, then each Loot array. Every key of a non-empty loot table is treated
            // as an item ID, and its rarity level is added once.
            System.Collections.ArrayList configIDArray = missionTable["MissionConfigID"] as System.Collections.ArrayList;
            foreach (System.Collections.Hashtable triggerElem in configIDArray)
            {
                System.Collections.Hashtable triggerGroup = triggerElem["TriggerGroupID"] as System.Collections.Hashtable;
                System.Collections.Hashtable enemTrigger = triggerGroup["EnemyTrigger"] as System.Collections.Hashtable;
                foreach (System.Collections.DictionaryEntry trigNode in enemTrigger)
                {
                    System.Collections.ArrayList tirggers = trigNode.Value as System.Collections.ArrayList;
                    foreach(System.Collections.Hashtable th in tirggers)
                    {
                        System.Collections.ArrayList lootArr = th["Loot"] as System.Collections.ArrayList;
                        foreach (System.Collections.Hashtable loot in lootArr)
                        {
                            if (loot.Count > 0)
                            {
                                foreach (System.Collections.DictionaryEntry pair in loot)
                                {
                                    ItemDisplayData itemData = itemdata.GetItemDisplayData(System.Convert.ToString(pair.Key));
                                    if (!_qualityList.Contains(itemData.itemRareLevel))
                                    {
                                        _qualityList.Add(itemData.itemRareLevel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        if(_qualityList.Count > 0)
        {
            // After sorting in ascending order, the last entry is the highest rarity and the one
            // before it is the second highest.
            _qualityList.Sort();//小于0，this小；等于0，相等；大于零，that小
        }
    }

    private List<int> _qualityList = new List<int>();

    /// <summary>
    /// Ranks an item against the distinct rarity levels of the mission. With none, it logs and
    /// returns Small. With one, only level 5 gives Large. With two, the top level gives Large if it
    /// is 5 and Normal otherwise, and the lower level gives Small. With three or more, the
    /// second-highest level is the pivot: for [1,3,5], an item of 5 gives Large, 3 gives Normal and
    /// 1 gives Small.
    /// </summary>
    public LootData.LootChestTypes GetLootChestType(string itemID)
    {
        switch (_qualityList.Count)
        {
            case 0: LoggerSingleton<AppLogger>.Info("Error: Check Loot Chest Type!"); return LootData.LootChestTypes.Small;
            case 1: return _qualityList[0] == 5 ? LootData.LootChestTypes.Large : LootData.LootChestTypes.Small;
            case 2:
                ItemDisplayDataList itemdata = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");

                ItemDisplayData tmp = itemdata.GetItemDisplayData(itemID);

                LootData.LootChestTypes type = (_qualityList[1] == 5) ? LootData.LootChestTypes.Large : LootData.LootChestTypes.Normal;
                return tmp.itemRareLevel == _qualityList[1] ? type : LootData.LootChestTypes.Small;

            default:
                ItemDisplayDataList itemdata1 = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
                int middleQuality = _qualityList[_qualityList.Count - 2];
                ItemDisplayData tmp1 = itemdata1.GetItemDisplayData(itemID);

                if (tmp1.itemRareLevel > middleQuality)
                {
                    return LootData.LootChestTypes.Large;
                }
                else if (tmp1.itemRareLevel == middleQuality)
                {
                    return LootData.LootChestTypes.Normal;
                }
                // An item below the pivot level falls through to Small at the end.
                break;
        }

        return LootData.LootChestTypes.Small;
    }

    /// <summary>
    /// Needs CollectAllLootsRareLevel to have set _scCount; with nothing to pay it returns. The
    /// chest tier grows with the amount: above 100 the r chest, above 20 the uc chest, otherwise
    /// the c chest. The chest flies from the player's position toward one offset of random shape
    /// around the player's forward.
    /// </summary>
    public void LootCoins()
    {
        if (_scCount <= 0)
        {
            return;
        }

        GameObject scIconPrefab = null;
        GameObject lootChestPrefab = null;
        GameObject lootFromChestPrefab = null;

        GameObject moveObj = new GameObject("Loot[sc_chest]");
        LootMove move = moveObj.AddComponent<LootMove>();
        move.transform.parent = LootObjParentNode;

        Logger.Info("prepare loot item prefab [sc_chest]");

        if(_scCount > 100)
        {
            lootChestPrefab = _lootChest_r_Prefab;
        }
        else if(_scCount > 20)
        {
            lootChestPrefab = _lootChest_uc_Prefab;
        }
        else
        {
            lootChestPrefab = _lootChest_c_Prefab;
        }
        lootFromChestPrefab = _lootMovePrefabTest;

        // An empty item ID and a count of 1 mark this as a container; the coins come later from
        // OnLootChestDropFinish.
        move.SetData(lootFromChestPrefab, lootChestPrefab, scIconPrefab, string.Empty, 1, defaultLifeTime);
        move.PrepareMovePrefabs();
        move.UnregChestAnimNotification(); //关闭关箱子标记

        List<Vector3> lootOffset = new List<Vector3>();
        ActionController playerA = ActionControllerManager.Instance.GetSelfPlayer();
        CreateDropOffset(lootOffset, 1, playerA.ThisTransform.forward, DROP_OFFSET_TYPE.RANDOM);

        moveObj.SetActive(true);
        move.transform.position = playerA.ThisTransform.position;
        move.StartMove(lootOffset[0], defaultDropDuration);
        // When the chest lands, its transform becomes the launch point for the coin pop-out.
        move.onDropFinish = OnLootChestDropFinish;

        SoundManager.Instance.PlaySoundEffect("sfx_loot_item_falling");
        StartCoroutine(WaitForPlayLootSFX(LootDropSFXTypes.money_chest, defaultDropDuration));
    }

    protected void OnLootChestDropFinish(Transform launcher)
    {
        StartCoroutine(OnCoinsPopOutStart(launcher));
    }


    /// <summary>
    /// Splits _scCount into large pieces (mEach) while more than two large pieces remain, then
    /// covers the rest with small pieces (fEach), rounding up. For 260: large worth 50 until 60 is
    /// left (3 pieces), then 6 small worth 10, 9 in all. For 15: no large pieces and 8 small worth
    /// 2. Large pieces are capped at 30, and any rest beyond the cap is dropped.
    /// </summary>
    protected System.Collections.IEnumerator OnCoinsPopOutStart(Transform launcher)
    {
        bool lotsMoney = _scCount > 100;
        GameObject mPrefab = lotsMoney ? _lootSC_r_Prefab : _lootSC_uc_Prefab;
        GameObject fPrefab = lotsMoney ? _lootSC_uc_Prefab : _lootSC_c_Prefab;
        int mEach = lotsMoney ? 50 : 10;
        int fEach = lotsMoney ? 10 : 2;
        int point = 2 * mEach;

        int mCount = 0;
        int fCount = 0;

        while (_scCount > point)
        {
            mCount++;
            _scCount -= mEach;
            if (mCount >= 30) // MAX number
            {
                _scCount = 0;
                break;
            }
        }
        while (_scCount > 0)
        {
            fCount++;
            _scCount -= fEach;
        }

        int totalCount = mCount + fCount;
        // Spreads the spawns over about one second. totalCount is at least 1 here because
        // LootCoins only runs with a positive amount.
        float elapse = 1.0f / totalCount;

        //计算弹出的小金币位置
        float circleRadius = 3.0f;
        // Wider circles for more pieces: above 25 pieces radius 8, above 16 radius 6, above 9
        // radius 4, otherwise 3. The 30-piece cap above therefore means radius 8 at most.
        if(totalCount > 25) 
        {
            circleRadius = 8.0f;
        }
        else if (totalCount > 16)
        {
            circleRadius = 6.0f;
        }
        else if (totalCount > 9)
        {
            circleRadius = 4.0f;
        }
        List<Vector3> lootOffset = new List<Vector3>();
        FillOffsetInCircle(lootOffset, totalCount, circleRadius);

        // The launch point is read before the one-second pause, so moving the chest during the
        // pause does not move the coins.
        Vector3 pos = launcher.transform.position;

        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < totalCount; ++ i)
        {
            GameObject moveObjSC = new GameObject("Loot[sc_" + i + "]");
            LootMove moveSC = moveObjSC.AddComponent<LootMove>();
            moveSC.transform.parent = LootObjParentNode;

            Logger.Info("prepare loot item prefab [sc_" + i + "]");

            //猛料还是普通的金币。
            GameObject lootSCPrefab = (mCount > 0) ? mPrefab : fPrefab; mCount--;
            // The first mCount pieces use the large prefab; mCount is decremented each pass, so
            // later pieces get the small one.
            GameObject lootSCMovePrefab = _lootMovePrefabTest;
            moveSC.SetData(lootSCMovePrefab, lootSCPrefab, null, "money", 1, defaultLifeTime);
            moveSC.PrepareMovePrefabs();

            moveObjSC.SetActive(true);
            moveSC.transform.position = pos;
            moveSC.StartMove(lootOffset[i], defaultDropDuration);
            // Coins become collectable only after they land, when their collider is enabled.
            moveSC.onDropFinish = OnLootCoinDropFinish;
            SoundManager.Instance.PlaySoundEffect("sfx_loot_item_falling");
            StartCoroutine(WaitForPlayLootSFX(LootDropSFXTypes.money, defaultDropDuration));
            yield return new WaitForSeconds(elapse);
        }
    }

    /// <summary>
    /// Only items that carry a LootObject get their collider turned on; any other item is left
    /// alone.
    /// </summary>
    protected void OnLootCoinDropFinish(Transform item)
    {
        LootObject lootObject = item.GetComponent<LootObject>();
        if (null != lootObject)
        {
            lootObject.EnableCollider();
        }
    }

    /// <summary>
    /// Same flow as LootCoins, but it always uses the largest chest, ignores _scCount and needs no
    /// mission data.
    /// </summary>
    public void CheatLootCoins()
    {
        GameObject moveObj = new GameObject("Loot[sc_chest]");
        LootMove move = moveObj.AddComponent<LootMove>();
        move.transform.parent = LootObjParentNode;

        Logger.Info("prepare loot item prefab [sc_chest]");

        move.SetData(_lootMovePrefabTest, _lootChest_r_Prefab, null, string.Empty, 1, defaultLifeTime);
        move.PrepareMovePrefabs();
        move.UnregChestAnimNotification(); //关闭关箱子标记

        List<Vector3> lootOffset = new List<Vector3>();
        ActionController playerA = ActionControllerManager.Instance.GetSelfPlayer();
        CreateDropOffset(lootOffset, 1, playerA.ThisTransform.forward, DROP_OFFSET_TYPE.RANDOM);

        moveObj.SetActive(true);
        move.transform.position = playerA.ThisTransform.position;
        move.StartMove(lootOffset[0], defaultDropDuration);
        move.onDropFinish = OnCheatLootChestDropFinish;

        SoundManager.Instance.PlaySoundEffect("sfx_loot_item_falling");
        StartCoroutine(WaitForPlayLootSFX(LootDropSFXTypes.money_chest, defaultDropDuration));
    }

    protected void OnCheatLootChestDropFinish(Transform launcher)
    {
        StartCoroutine(OnCheatCoinsPopOutStart(launcher));
    }


    /// <summary>
    /// Works on a fixed local amount of 200, so the shared _scCount is left untouched. 200 splits
    /// into 2 large pieces worth 50 (leaving 100, which is not above the threshold), then 10 small
    /// pieces worth 10: 12 pieces with radius 4.
    /// </summary>
    protected System.Collections.IEnumerator OnCheatCoinsPopOutStart(Transform launcher)
    {
        int scCount = 200;
        bool lotsMoney = scCount > 100;
        GameObject mPrefab = lotsMoney ? _lootSC_r_Prefab : _lootSC_uc_Prefab;
        GameObject fPrefab = lotsMoney ? _lootSC_uc_Prefab : _lootSC_c_Prefab;
        int mEach = lotsMoney ? 50 : 10;
        int fEach = lotsMoney ? 10 : 2;
        int point = 2 * mEach;

        int mCount = 0;
        int fCount = 0;

        while( scCount > point) {
            mCount++;
            scCount -= mEach;
            if (mCount >= 30) // MAX number
            {
                scCount = 0;
                break;
            }
        }
        while(scCount > 0) {
            fCount ++;
            scCount -= fEach;
        }

        int totalCount = mCount + fCount;
        float elapse = 1.0f / totalCount;

        //计算弹出的小金币位置
        float circleRadius = 3.0f;
        if(totalCount > 25) 
        {
            circleRadius = 8.0f;
        }
        else if (totalCount > 16)
        {
            circleRadius = 6.0f;
        }
        else if (totalCount > 9)
        {
            circleRadius = 4.0f;
        }
        List<Vector3> lootOffset = new List<Vector3>();
        FillOffsetInCircle(lootOffset, totalCount, circleRadius);

        Vector3 pos = launcher.transform.position;

        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < totalCount; ++ i)
        {
            GameObject moveObjSC = new GameObject("Loot[sc_" + i + "]");
            LootMove moveSC = moveObjSC.AddComponent<LootMove>();
            moveSC.transform.parent = LootObjParentNode;

            Logger.Info("prepare loot item prefab [sc_" + i + "]");

            //猛料还是普通的金币。
            GameObject lootSCPrefab = (mCount > 0) ? mPrefab : fPrefab; mCount--;
            GameObject lootSCMovePrefab = _lootMovePrefabTest;
            moveSC.SetData(lootSCMovePrefab, lootSCPrefab, null, "money", 1, defaultLifeTime);
            moveSC.PrepareMovePrefabs();

            moveObjSC.SetActive(true);
            moveSC.transform.position = pos;
            moveSC.StartMove(lootOffset[i], defaultDropDuration);
            moveSC.onDropFinish = OnLootCoinDropFinish;
            SoundManager.Instance.PlaySoundEffect("sfx_loot_item_falling");
            StartCoroutine(WaitForPlayLootSFX(LootDropSFXTypes.money, defaultDropDuration));
            yield return new WaitForSeconds(elapse);
        }
    }
    
    /// <summary>
    /// Fills only the missing offsets: count becomes the number still needed after the entries
    /// already in the list. RANDOM draws an integer from GRID through INCIRCLE inclusive, because
    /// the int overload of Random.Range excludes its maximum; any value not matched below falls
    /// back to straight up.
    /// </summary>
    private void CreateDropOffset(List<Vector3> lootOffset, int count, Vector3 dir, DROP_OFFSET_TYPE shape)
    {
        count -= lootOffset.Count;
        if (shape == DROP_OFFSET_TYPE.RANDOM)
        {
            shape = (DROP_OFFSET_TYPE)(Random.Range((int)DROP_OFFSET_TYPE.GRID, (int)DROP_OFFSET_TYPE.INCIRCLE + 1));
        }
        if (shape == DROP_OFFSET_TYPE.GRID)
        {
            FillOffsetGrid(lootOffset, count, 3, 2.0f);
        }
        else if (shape == DROP_OFFSET_TYPE.ARC)
        {
            FillOffsetArc(lootOffset, count, dir, 3.0f, 45.0f);
        }
        else if (shape == DROP_OFFSET_TYPE.LINE)
        {
            FillOffsetLine(lootOffset, count, dir, 2.5f, 1.0f);
        }
        else if (shape == DROP_OFFSET_TYPE.CIRCLE)
        {
            FillOffsetCircle(lootOffset, count, 3.0f);
        }
        else if (shape == DROP_OFFSET_TYPE.INCIRCLE)
        {
            FillOffsetInCircle(lootOffset, count, 3.0f);
        }
        else
        {
            FillOffsetVerticle(lootOffset, count);
        }
    }

    /// <summary>
    /// Every piece lands straight above its origin at the drop height, so several pieces stack on
    /// the same spot.
    /// </summary>
    private void FillOffsetVerticle(List<Vector3> lootOffset, int count)
    {
        for (int i = 0; i < count; ++ i)
        {
            Vector3 dropOffset = new Vector3(0.0f, defaultDropOffsetHeight, 0.0f);
            lootOffset.Add(dropOffset);
        }
    }

    /// <summary>
    /// Random points inside a disc of the given radius on the XZ plane; the disc's y axis maps to
    /// world z.
    /// </summary>
    private void FillOffsetInCircle(List<Vector3> lootOffset, int count, float radius)
    {
        for (int i = 0; i < count; ++ i)
        {
            Vector3 dropOffset = new Vector3(0.0f, defaultDropOffsetHeight, 0.0f);

            Vector2 pos = Random.insideUnitCircle;
            pos *= radius;

            dropOffset.x += pos.x;
            dropOffset.z += pos.y;

            lootOffset.Add(dropOffset);
        }
    }

    /// <summary>
    /// Random points on the rim of the circle at whole-degree angles 0 to 359. Pieces can share an
    /// angle and overlap.
    /// </summary>
    private void FillOffsetCircle(List<Vector3> lootOffset, int count, float radius)
    {
        for (int i = 0; i < count; ++ i)
        {
            Vector3 dropOffset = new Vector3(0.0f, defaultDropOffsetHeight, 0.0f);

            int angle = Random.Range(0, 360);
            float angleR = angle * Mathf.Deg2Rad;
            dropOffset.x = radius * Mathf.Cos(angleR);
            dropOffset.z = radius * Mathf.Sin(angleR);

            lootOffset.Add(dropOffset);
        }
    }

    /// <summary>
    /// A gridSize by gridSize lattice centred on the origin with the given spacing; for 3 and 2, x
    /// and z take -2, 0 or 2. The start cell is random in 0..gridCount-2 because the maximum is
    /// excluded. Cells then cycle with modulo, so more than 9 pieces reuse cells.
    /// </summary>
    private void FillOffsetGrid(List<Vector3> lootOffset, int count, int gridSize, float distance)
    {
        int gridCount = gridSize * gridSize;
        int offset = Random.Range(0, gridCount - 1);
        for (int i = 0; i < count; ++ i)
        {
            Vector3 dropOffset = new Vector3(0.0f, defaultDropOffsetHeight, 0.0f);

            int idx = (offset + i)%(gridCount);
            dropOffset.x = (idx / gridSize - 1) * distance;
            dropOffset.z = (idx % gridSize - 1) * distance;

            lootOffset.Add(dropOffset);
        }
    }

    private void FillOffsetArc(List<Vector3> lootOffset, int count, Vector3 dir, float radius, float detalAngle)
    {
        // Vector3.Angle gives 0..180 degrees from +X, and mirroring when z is negative turns it
        // into a full 0..360 heading on the XZ plane.
        float startAngle = Vector3.Angle(dir, Vector3.right);
        if (dir.z < 0.0f)
        {
            startAngle = 360.0f - startAngle;
        }

        // Centres the arc on the heading: with 3 pieces, 45-degree steps and dir along +Z (90
        // degrees), the pieces land at 45, 90 and 135 degrees on radius 3.
        startAngle -= (count - 1)*detalAngle/2.0f;

        for (int i = 0; i < count; ++ i)
        {
            Vector3 dropOffset = new Vector3(0.0f, defaultDropOffsetHeight, 0.0f);

            float curAngleR = startAngle * Mathf.Deg2Rad;
            dropOffset.x = radius * Mathf.Cos(curAngleR);
            dropOffset.z = radius * Mathf.Sin(curAngleR);

            startAngle += detalAngle;

            lootOffset.Add(dropOffset);
        }
    }

    private void FillOffsetLine(List<Vector3> lootOffset, int count, Vector3 dir, float radius, float detalDistance)
    {
        dir.Normalize();
        // The line is centred radius units ahead of the origin along dir and runs across dir.
        Vector3 center = dir * radius;

        for (int i = 0; i < count; ++ i)
        {
            Vector3 dropOffset = new Vector3(0.0f, defaultDropOffsetHeight, 0.0f);

            float dirAngle = Vector3.Angle(dir, Vector3.right);
            if (dir.z < 0.0f)
            {
                dirAngle = 360.0f - dirAngle;
            }
            // Adding 90 degrees turns the heading across dir, so pieces spread sideways.
            dirAngle += 90.0f;

            float dirAngleR = dirAngle * Mathf.Deg2Rad;

            // Integer division plus a sign flip on even i puts pieces on alternating sides: i =
            // 0,1,2,3,4 gives distances 0, +1, -1, +2, -2 times detalDistance.
            float distance = (i+1)/2 * detalDistance;
            if (i%2 == 0)
            {
                distance *= -1.0f;
            }

            dropOffset.x += distance * Mathf.Cos(dirAngleR);
            dropOffset.z += distance * Mathf.Sin(dirAngleR);

            dropOffset += center;

            lootOffset.Add(dropOffset);
        }
    }
}
