/*
 * Runs the star-map screen. On open it builds one constellation page per config entry in a
 * centering scroll table, with a row of page dots, and swaps between a detail panel and a crystal
 * inventory panel as the player centers a page or clicks a socket. Centering sets
 * curConstellationId and fills the detail panel. Clicking a socket sets curSocketId and slides in
 * the crystal panel. The Message_ handlers act on that pair: they send embed or upgrade requests
 * and redraw the panels, the power score and the affected constellation from the reply. Leaving
 * for the crystal shop saves the pair in the lastOpen fields so the next Init can re-center on it;
 * the close button clears them.
 */
#define LOGGING_LEVEL_ERROR
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIConstellation : UINodeDelegate
{
    UIConstellationDetail detailPanel;
    UIConstellationCrystals crystalsPanel;
    UILabel psLabel;
    UIScrollView scrollView;
    UITable table;
    UICenterOnChild centerChild;

    /// <summary>
    /// One entry per prefab that loaded, in table-child order. Built in Init, and destroyed and set
    /// to null in OnCloseNode.
    /// </summary>
    List<UIConstellationSockets> constellations;
    UIGrid dotsGrid;
    /// <summary>
    /// Page markers. The first is the template found under the grid in Awake, and Init clones it.
    /// Extra dots are deactivated rather than destroyed, so the list only grows while this
    /// component lives.
    /// </summary>
    List<UISprite> dots;
    /// <summary>
    /// Maps a dot index to the constellation transform it centers on. Indices count only prefabs
    /// that loaded, so a failed load leaves the highest dot index with no entry.
    /// </summary>
    Dictionary<int, Transform> dotObjMap = new Dictionary<int, Transform>();

    /// <summary>
    /// Crystal-only inventory view, recreated on every open and passed to both panels, so all three
    /// read and reload the same instance.
    /// </summary>
    InventoryStorage myStorage;
    /// <summary>
    /// Empty string means no selection. Both selection fields are reset on every open, while the
    /// lastOpen pair below is kept.
    /// </summary>
    string curConstellationId;
    string curSocketId;
    // 記錄退出上一層到的紀錄
    string lastOpenConstellationId = null;
    string lastOpenSocketId = null;
    /// <summary>
    /// Decides whether the close button returns to the previous node or goes to the town HUD.
    /// </summary>
    bool isOpenPrevious = false;
    /// <summary>
    /// Slide duration in seconds for swaps caused by user input. Init passes 0 instead, so panels
    /// jump into place.
    /// </summary>
    private float animLength = 0.2f;

    void Awake()
    {
        Transform t = this.transform;
        
        // The panel scripts are attached at runtime. Each one records its shown and hidden
        // positions in its own Awake, and Init hides both later.
        detailPanel = t.FindChild("UIConstellationDetailPanel").gameObject.AddComponent<UIConstellationDetail>();
        crystalsPanel = t.FindChild("UIConstellationCrystals").gameObject.AddComponent<UIConstellationCrystals>();
        
        psLabel = t.FindChild("TopMask/PS/Label").GetComponent<UILabel>();

        scrollView = t.FindChild("ScrollView").GetComponent<UIScrollView>();
        centerChild = t.FindChild("ScrollView/Table").GetComponent<UICenterOnChild>();
        table = centerChild.GetComponent<UITable>();

        dotsGrid = t.FindChild("TopMask/Dots").GetComponent<UIGrid>();
        dots = new List<UISprite>();
        // The grid starts with a single dot, which serves as the clone template in Init.
        dots.Add(dotsGrid.GetComponentInChildren<UISprite>());
    }

    /// <summary>
    /// Resets the inventory and the selection, then starts the two-frame build. The lastOpen values
    /// are left untouched so Init can restore them.
    /// </summary>
    public override void OnOpenNode()
    {
        myStorage = new InventoryStorage(RoleInfo.ItemTypes.Crystal);
        curSocketId = "";
        curConstellationId = "";
        StartCoroutine(Init());
    }

	/// <summary>
	/// Any non-empty argument list, whatever it holds, marks the screen as opened from another
	/// node.
	/// </summary>
	public override void OnOpenNode(object[] args)
	{
        isOpenPrevious = false;

        if(args.Length > 0)
        {
            isOpenPrevious = true;
        }

        OnOpenNode();
	}

	/// <summary>
	/// Runs over two frames. First it hides both panels instantly and waits for the anchors to
	/// settle, so the scroll panel has its real size. Then it instantiates and sizes the pages.
	/// After another frame it shows the detail panel, recenters, and may restore the last
	/// constellation and socket.
	/// </summary>
	IEnumerator Init()
    {
        centerChild.onCenter = OnCenterCallback;
        RefreshPowerScore();
        
        constellations = new List<UIConstellationSockets>();
        // update scroll view and table
        UIPanel scrollPanel = scrollView.panel;
        scrollPanel.UpdateAnchors();

        // hide details for construction
        crystalsPanel.Hide(0f);
        detailPanel.Hide(0f);

        // wait until panels update
        yield return new WaitForEndOfFrame();

        string focusConstellationId = null;
        // load config defined map
        var configMap = ConstellationManager.Instance.configMap;
        int idx = 0;
        // The iteration order of configMap.Keys sets the page order and the dot indices.
        foreach(var id in configMap.Keys)
        {
            ConstellationConfig config = configMap[id];

            GameObject prefab = EWDataManager.Instance.LoadData(config.prefabPath) as GameObject;
            // A missing prefab is logged and skipped. No page exists for it, yet a dot is still
            // created below, because dots follow the key count.
            if(prefab == null)
            {
                AppLogger.Error(String.Format("Couldn't find prefab for constellation id: {0} at path {1}", id, config.prefabPath));
                continue;
            }
            GameObject go = NGUITools.AddChild(table.gameObject, prefab);
            UIConstellationSockets constel = go.GetComponent<UIConstellationSockets>();
            constellations.Add(constel);

            // Each page is sized to the scroll panel, so exactly one constellation fills the
            // viewport when centered.
            constel.UpdateSize(scrollPanel.width, scrollPanel.height);
            constel.UpdateContent(id, SocketClicked);

            dotObjMap[idx++] = go.transform;
        }

        if (!String.IsNullOrEmpty(lastOpenConstellationId))
        {
            focusConstellationId = lastOpenConstellationId;
        }

        // region rendering dots
        while(dots.Count < configMap.Keys.Count)
        {
            // Clones the first dot until there is one per config key; for example, 5 keys and 1
            // dot adds 4 clones.
            GameObject go = NGUITools.AddChild(dotsGrid.gameObject, dots[0].gameObject);
            dots.Add(go.GetComponent<UISprite>());
        }
        // Dots beyond the key count are hidden rather than destroyed.
        for(int i = configMap.Keys.Count; i < dots.Count; i++)
        {
            dots[i].gameObject.SetActive(false);
        }
        dotsGrid.Reposition();

        // Layout runs only after every page and dot exists, so the centering below works on final
        // positions.
        table.Reposition();
        scrollView.ResetPosition();


        // wait until panels update
        yield return new WaitForEndOfFrame();
        // The detail panel appears only after the second frame, with no slide.
        detailPanel.Show(0f);
        // Recenter picks the page nearest the middle and reports it through OnCenterCallback,
        // which was hooked up at the top of Init.
        centerChild.Recenter();
        // Restoring the saved constellation and socket is skipped while the StarMap tutorial is
        // active, which leaves the first selection to the tutorial.
        if(!TutorialManager.Instance.IsTutorialActive("StarMap")){
            if(!string.IsNullOrEmpty(focusConstellationId)){
                for(int i=0;i<constellations.Count;i++){
                    // Pages are matched by GameObject name against the saved config id.
                    if(constellations[i].name==focusConstellationId){
                        centerChild.CenterOn(constellations[i].transform);
                        if (!String.IsNullOrEmpty(lastOpenSocketId)){
                            constellations[i].ClickSocket(lastOpenSocketId);
                        }
                        break;
                    }
                }
            }
        }
        // tuto
        TutorialManager.Instance.CheckCondition(TriggerConditions.OnOpenStarMap);
    }
    
    /// <summary>
    /// Destroys the pages and clears the dot map so the next open rebuilds them. The dots, the
    /// sub-panel components and the lastOpen pair survive for the next Init.
    /// </summary>
    public override void OnCloseNode()
    {
        isOpenPrevious = false;

        for(int i = 0; i < constellations.Count; i++)
        {
            Destroy(constellations[i].gameObject);
        }
        constellations = null;

        dotObjMap.Clear();
        detailPanel.OnCloseNode();
        crystalsPanel.OnCloseNode();

        base.OnCloseNode();
    }

    /// <summary>
    /// The dot's position in the dots list is used as the page index. The bound check ignores dots
    /// with no loaded page behind them.
    /// </summary>
    public void OnDotToggled(GameObject go)
    {
        UISprite s = go.GetComponent<UISprite>();
        if(s != null)
        {
            int index = dots.IndexOf(s);
            if(index >= 0 && index < dotObjMap.Count)
            {
                centerChild.CenterOn(dotObjMap[index]);
            }
        }
    }

    void RefreshPowerScore()
    {
        psLabel.text = PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString();
    }

    /// <summary>
    /// Centering the page that is already current is ignored, so the socket selection and the
    /// crystal panel stay as they are.
    /// </summary>
    void OnCenterCallback(GameObject centeredObject)
    {
        if(curConstellationId == centeredObject.name)
        {
            return;
        }
        
        // Only the centered page is told to appear, and every other page is told to disappear.
        for(int i = 0; i < constellations.Count; i++)
        {
            if(constellations[i].gameObject == centeredObject)
            {
                constellations[i].AppearOnScreen();
            }
            else
            {
                constellations[i].DisappearFromScreen();
            }
        }

        curConstellationId = centeredObject.name;
        // A new constellation drops any socket chosen on the previous one.
        curSocketId = "";
        detailPanel.UpdateContent(myStorage, curConstellationId);
        
        // Walks the table children in order, so dot k stands for the k-th child. The centered
        // child's dot gets the mark sprite and every other dot an empty sprite name.
        int k = 0;
        foreach (Transform child in table.transform)
        {
            dots[k++].spriteName = child.gameObject == centeredObject ? "mark" : "";
        }

        // auto hide when inventory is shown
        if(crystalsPanel.isShown)
        {
            crystalsPanel.Hide(animLength);
            detailPanel.Show(animLength);
        }
    }

    /// <summary>
    /// Clicking the already selected socket does nothing when it is empty. When it holds a crystal,
    /// the crystal panel is refreshed again.
    /// </summary>
    void SocketClicked(GameObject go)
    {
        // ignore double click
        if(curSocketId == go.name)
        {
            string curSocketedId = ConstellationManager.Instance.configMap[curConstellationId].GetSocket(curSocketId).socketedId;
            if (String.IsNullOrEmpty(curSocketedId))
            {
                return;
            }
        }

        curSocketId = go.name;

        // auto hide when inventory is shown
        if(detailPanel.isShown)
        {
            // isShown turns true only when the show slide finishes. A click during that slide
            // therefore leaves the panels in place, while the crystal list below still updates.
            detailPanel.Hide(animLength);
            crystalsPanel.Show(animLength);
        }
        
        // update inventory
        crystalsPanel.UpdateContent(myStorage, curConstellationId, curSocketId);
        // tuto
        TutorialManager.Instance.CheckCondition(TriggerConditions.OnClickStartMapSocketOnMap);
    }

    /// <summary>
    /// Needs both a constellation and a socket. It saves them as the place to return to, closes
    /// this node, and then opens the crystal shop for the socket's type.
    /// </summary>
    void Message_CrystalShopButton()
    {
        if(string.IsNullOrEmpty(curConstellationId) || string.IsNullOrEmpty(curSocketId))
        {
            return;
        }

        lastOpenConstellationId = curConstellationId;
        lastOpenSocketId = curSocketId;

        this.Close();
        var socket = ConstellationManager.Instance.configMap[curConstellationId].GetSocket(curSocketId);
        UICrystalShop.OpenNodeForType(socket.type);
    }

    /// <summary>
    /// Clearing curSocketId makes the next click on the same socket count as a new selection.
    /// </summary>
    void Message_CloseCrystalsPanelButton()
    {
        detailPanel.Show(animLength);
        crystalsPanel.Hide(animLength);

        curSocketId = "";
    }

    /// <summary>
    /// upgrade crystal currently selected in the crystally list
    /// </summary>
    void Message_UpgradeCrystalButton()
    {
        // check if empty space in player's inventory is enough
        if(PlayerAccountManager.Instance.accountInfo.IsInventoryExceedHardLimit())
        {
            UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox();
            return;
        }

        // Works on the selected socket. If the crystal panel has no selection, the crystal already
        // in the socket is the one upgraded.
        var config = ConstellationManager.Instance.configMap[curConstellationId];
        var socket = config.GetSocket(curSocketId);
        var socketedCrystalId = socket.socketedId;

        // choose the crystal clicked by user on UI
        var upgradingCrystalId = String.IsNullOrEmpty(crystalsPanel.selectedId) ? socketedCrystalId : crystalsPanel.selectedId;
        // One cached table covers gear, material and crystal items, keyed by item id. compoundNum
        // is the copy count the player must reach, and compoundResult is the id this crystal
        // upgrades into.
        ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData upgradingIdd = itemDataList.GetItemDisplayData(upgradingCrystalId);
        int compoundNum = upgradingIdd.compoundNum;
        string compoundResult = upgradingIdd.compoundResult;

        InventoryItemCrystal upgradingCrystal = myStorage.GetCrystal(upgradingCrystalId);
        // The socketed crystal counts as one copy on top of the inventory count. For example, 2
        // loose plus 1 socketed against a compoundNum of 3 passes the check below.
        int upgradingCrystalCount = upgradingCrystal != null ? upgradingCrystal.count : 0;
        bool isSocketedCrystal = socketedCrystalId == upgradingCrystalId;
        if (isSocketedCrystal)
        {
            upgradingCrystalCount++;
        }
        // With too few copies, the player is offered the crystal shop for this crystal's socket
        // type, with the selection saved to return to, and no request is sent.
        if (upgradingCrystalCount < compoundNum)
        {
            string message = Localization.instance.Get("IDS_CRYSTAL_INSUFFICIENT");

            UIMessageBoxManager.Instance.ShowMessageBox(message, null, MB_TYPE.MB_OKCANCEL, (res) => {
                if(res == ID_BUTTON.ID_OK)
                {
                    lastOpenConstellationId = curConstellationId;
                    lastOpenSocketId = curSocketId;

                    this.Close();
                    UICrystalShop.OpenNodeForType(upgradingIdd.socketType);
                }
            }, true);
            return;
        }

        // The constellation and socket ids are sent only when upgrading the socketed crystal. For
        // a loose inventory crystal both are null.
        var socketedConstellationId = isSocketedCrystal ? curConstellationId : null;
        var socketedId = isSocketedCrystal ? curSocketId : null;
        Hashtable jsonTable = CGSGenerator.UpgradeCrystal(upgradingCrystalId, socketedConstellationId, socketedId);
        // On a reply it parses role, constellation and item data in turn and reloads only the
        // changed inventory entries. Then it redraws the score and both panels before any
        // animation.
        SydanoClient.Instance().SendBnMessage(jsonTable, delegate(BnMessage bnMessage)
        {
            Hashtable RecvJson = bnMessage.GetRecvReturnData();
            if (RecvJson != null)
            {
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(RecvJson);
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForConstellation(RecvJson);

                List<int> uniqueIds = new List<int>();
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(RecvJson, ref uniqueIds);
                myStorage.ReloadChangedItems(uniqueIds);

                RefreshPowerScore();
                detailPanel.UpdateContent(myStorage, curConstellationId);
                crystalsPanel.UpdateContent(myStorage, curConstellationId, curSocketId);

                // play animation on constellation node
                if (isSocketedCrystal)
                {
                    // A socketed upgrade rebuilds only the current page's sockets and animates the
                    // upgraded socket. A loose upgrade instead reselects a cell in the crystal
                    // panel.
                    for (int i = 0; i < constellations.Count; i++)
                    {
                        if (constellations[i].gameObject.name == curConstellationId)
                        {
                            constellations[i].UpdateContent(curConstellationId, SocketClicked);
                            constellations[i].PlayAnimationForSocket(curSocketId);
                            break;
                        }
                    }
                }
                else
                {
                    //根据合成物品是否还有剩余来判断是否高亮结果物品
                    InventoryItemCrystal crystalInventory = myStorage.GetCrystal(upgradingCrystalId);
                    if (crystalInventory != null && crystalInventory.count>0)
                    {
                        crystalsPanel.SelectCrystal(upgradingCrystalId);
                    }
                    else
                    {
                        crystalsPanel.SelectCrystal(compoundResult);
                    }
                    crystalsPanel.PlayAnimationForCrystal(compoundResult);
                }

                // trace
                ItemDisplayData data = itemDataList.GetItemDisplayData(compoundResult);
                // The trace reports compoundNum, the source crystal id and the result crystal's
                // level.
                PluginManager.Instance.TraceOnEvent(compoundNum.ToString(), "CUSTOM", "STARCRYSTAL_COMBINED", upgradingCrystalId, true, PluginManagerConst.MissionID, data.level);
            }
            else
            {
                // A null return payload counts as failure and shows the reply's error code in an
                // OK-only box.
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null);
            }
        }, true);
    }

    /// <summary>
    /// Embeds the crystal selected in the crystal panel into the current socket. On success it
    /// parses and reloads data the same way as an upgrade, rebuilds only the current page, traces
    /// the insert and advances the tutorial.
    /// </summary>
    void Message_EmbedButton()
    {
        SydanoClient.Instance().SendBnMessage(CGSGenerator.EmbedCrystal(curConstellationId, curSocketId, crystalsPanel.selectedId), delegate(BnMessage bnMessage)
        {
            Hashtable RecvJson = bnMessage.GetRecvReturnData();
            if (RecvJson != null)
            {
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(RecvJson);
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForConstellation(RecvJson);

                List<int> uniqueIds = new List<int>();
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(RecvJson, ref uniqueIds);
                myStorage.ReloadChangedItems(uniqueIds);

                RefreshPowerScore();
                detailPanel.UpdateContent(myStorage, curConstellationId);
                crystalsPanel.UpdateContent(myStorage, curConstellationId, curSocketId);

                // update and display new star
                for (int i = 0; i < constellations.Count; i++)
                {
                    if(constellations[i].gameObject.name == curConstellationId)
                    {
                        constellations[i].UpdateContent(curConstellationId, SocketClicked);
                        break;
                    }
                }
                // trace
                ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
                ItemDisplayData data = itemDataList.GetItemDisplayData(crystalsPanel.selectedId);
                PluginManager.Instance.TraceOnEvent(curSocketId, "CUSTOM", "STARCRYSTAL_INSERTED", curConstellationId, true, PluginManagerConst.MissionID, data.level);

                TutorialManager.Instance.CheckCondition(TriggerConditions.OnClickStartMapSocketButton);
            }
            else
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null);
            }
        }, true);
    }

    void Message_CloseButton()
    {
        // reset the record of last open node
        lastOpenConstellationId = null;
        lastOpenSocketId = null;

        // Returns to the node that opened this one when it was opened with arguments. Otherwise it
        // closes and opens the town HUD.
        if (isOpenPrevious)
		{
			UIManager.Instance.OpenPreviousUINode();			
		}
		else
		{
			Close();
			
			UIManager.Instance.OpenTownhudUINode("Constellation");
		}

    }

    private BoxCollider[] _needLockColliders;
    /// <summary>
    /// When locking, it disables every BoxCollider under this screen except those named buttonName,
    /// and returns the transform of the last such match, or null if none matched. When unlocking,
    /// it re-enables every collider saved by the last lock, so calls go in lock-then-unlock pairs.
    /// </summary>
    public Transform LockCollider(bool isLock, string buttonName = "")
    {
        Transform collider = null;
        if (isLock)
        {
            _needLockColliders = this.transform.GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider item in _needLockColliders)
            {
                if (item.name != buttonName)
                {
                    SetColliderEnable(item, false);
                }
                else
                {
                    collider = item.transform;
                }
            }
        }
        else
        {
            foreach (BoxCollider item in _needLockColliders)
            {
                SetColliderEnable(item, true);
            }
        }
        return collider;
    }

    /// <summary>
    /// Also sets any UIButton on the same object to Normal or Disabled, so its look matches whether
    /// it can be clicked.
    /// </summary>
    private void SetColliderEnable(BoxCollider c, bool isEnable)
    {
        c.enabled = isEnable;
        UIButton btn = c.GetComponent<UIButton>();
        if (btn != null)
        {
            btn.SetState(isEnable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
        }
    }
}
