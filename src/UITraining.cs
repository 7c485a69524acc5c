/*
 * Runs the screen where the player raises the training level of one equipment part at a time. Init
 * builds a fresh inventory cache and hands the sorted parts to the flow viewer. The viewer's
 * centering callback leads into NewPartFocused, which fills the level bar, the attribute rows, the
 * material slots and the buy-all button from the part's training level, the player level and the
 * cached data tables. The training button checks the level caps and SC. It then either buys the
 * missing materials or sends a train request. The response, and material-purchase events, reload
 * changed items into _myCache, refresh the viewer and re-run NewPartFocused for _focusedPart.
 * LockButtons restores states saved by InitButtonCollidersStates, so that snapshot must be taken
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITraining : UINodeDelegate
{
    /// <summary>
    /// Sibling component that lays out the part items and reports which one is centered.
    /// </summary>
    private UITrainingFlowViewer _itemFlowViewer;

    /// <summary>
    /// The two attribute rows; NewPartFocused shows up to two of attack, defence and HP in them.
    /// </summary>
    private AttributeInfo firstAttr;

    private AttributeInfo secondAttr;

    private UILabel _partNameLabel;
    private UILabel _levelPrograssLabel;
    private UIProgressBar _levelProgressBar;
    private GameObject _progressMaxObj;
    private UILabel _trainDescLabel;
    private UILabel _psLabel;
    private UILabel _trainingPriceLabel;
    private GameObject _buyAllButton; // 全部购买
    /// <summary>
    /// Index of the material slot last chosen for purchase; Init sets it to -1, meaning none.
    /// </summary>
    private int _matWantToBuy;
    private UIGrid _missionsGrid;
    /// <summary>
    /// One slot per child of Content/Materials, in child order, so Message_Mat1..3 map to indices
    /// 0..2.
    /// </summary>
    private MaterialInfo[] _materials;
    private Vector3 _orgBuyMenuPos;   //购买材料菜单原始站出式坐标信息
    private Vector3 _orgObtainMenuPos; //获取材料菜单原始站出式坐标信息
    /// <summary>
    /// Inventory snapshot used for owned counts; created in Init and null from OnCloseNode until
    /// the next Init.
    /// </summary>
    private InventoryStorage _myCache;
    /// <summary>
    /// Part currently shown; Init resets it to None and the viewer callback sets the real part.
    /// </summary>
    private RoleInfo.EquipmentPartTypes _focusedPart;
    /// <summary>
    /// Buttons that LockButtons can disable; this class never fills this array.
    /// </summary>
    public BoxCollider[] _allButtons;
    /// <summary>
    /// Enabled flags saved per entry of _allButtons, same indices, restored when LockButtons
    /// unlocks.
    /// </summary>
    private bool[] _lastButtonCollidersStates;
    /// <summary>
    /// Items required by the cost row last shown, reported as item sinks after a successful
    /// training response.
    /// </summary>
    private List<TrainingCostData.TrainingItemInfo> lastCostedItem;

    /// <summary>
    /// Wraps one attribute row: a root object with current value, next value and type label
    /// children.
    /// </summary>
    public class AttributeInfo
    {
        public enum Type
        {
            Attack,
            Defence,
            HP
        }

        /// <summary>
        /// All three children must exist, since GetComponent is called straight on the FindChild
        /// result.
        /// </summary>
        public AttributeInfo(GameObject go)
        {
            this.rootObject = go;
            this.curLabel = go.transform.FindChild("CurAttr").GetComponent<UILabel>();
            this.nextLabel = go.transform.FindChild("NextAttr").GetComponent<UILabel>();
            this.typeLabel = go.transform.FindChild("TypeLabel").GetComponent<UILabel>();
        }

        /// <summary>
        /// Activates the row, sets the localized type name and writes the two value strings as
        /// given.
        /// </summary>
        public void Show(AttributeInfo.Type type, string cur, string next)
        {
            rootObject.SetActive(true);
            if(type == AttributeInfo.Type.Attack)
            {
                this.typeLabel.text = Localization.instance.Get("IDS_ATTRIBUTE_PHYSICAL_DAMAGE");
            }
            else if(type == AttributeInfo.Type.Defence)
            {
                this.typeLabel.text = Localization.instance.Get("IDS_ATTRIBUTE_PHYSICAL_RESIST");
            }
            else if(type == AttributeInfo.Type.HP)
            {
                this.typeLabel.text = Localization.instance.Get("IDS_ATTRIBUTE_HP");
            }
            this.curLabel.text = cur;
            this.nextLabel.text = next;
        }

        public void Hide()
        {
            rootObject.SetActive(false);
        }

        public GameObject rootObject { get; private set; }

        public UILabel curLabel { get; private set; }

        public UILabel nextLabel { get; private set; }

        public UILabel typeLabel { get; private set; }
    }

    /// <summary>
    /// Holds one mission entry's chapter label, battle label and icon texture, found under its
    /// root.
    /// </summary>
    class MissionInfo
    {
        public static Color UnlockLabelColor = new Color32(255, 233, 197, 255);
        public static Color LockLabelColor = Color.red;

        public GameObject rootObject;
        public string storyId { get; set; }
        public UILabel chapterNameLabel;
        public UILabel battleNameLabel;
        public UITexture iconTexture;
        public bool canPlay { get; set; }
        public MissionInfo(GameObject rootObject)
        {
            this.rootObject = rootObject;
            Transform transform = rootObject.transform;
            this.chapterNameLabel = transform.FindChild("LabelChapter").GetComponent<UILabel>();
            this.battleNameLabel = transform.FindChild("LabelBattle").GetComponent<UILabel>();
            this.iconTexture = transform.FindChild("Background/Texture").GetComponent<UITexture>();
        }
    }

    /// <summary>
    /// One material slot: the root's own texture is the icon, with Count, BGSprite and AddSprite
    /// children.
    /// </summary>
    class MaterialInfo
    {
        public UITexture _matTexture;
        public string matId { get; set; }
        public string matName { get; set; }
        /// <summary>
        /// Hard-currency price of the missing quantity; 0 when nothing is missing or the slot is
        /// unused.
        /// </summary>
        public int HcCount { get; set; }
        public int requiredMatCount { get; set; }
        public int owndMatCount { get; set; }
        public UILabel _countLabel;
        public UISprite _bgSprite;
        public UITweener _colorTweener;
        public MaterialInfo(Transform rootTrans)
        {
            _matTexture = rootTrans.gameObject.GetComponent<UITexture>();
            _countLabel = rootTrans.FindChild("Count").GetComponent<UILabel>();
            _bgSprite = rootTrans.FindChild("BGSprite").GetComponent<UISprite>();
            // Alpha tween on AddSprite; its object is shown only while the slot is short.
            _colorTweener = rootTrans.FindChild("AddSprite").GetComponent<TweenAlpha>();
        }
    }

    /// <summary>
    /// Caches widgets by fixed paths and builds one MaterialInfo per material child.
    /// </summary>
    void Awake()
    {
        _itemFlowViewer = GetComponent<UITrainingFlowViewer>();

        Transform tt = transform;
        _trainingPriceLabel = tt.Find("Content/ButtonBottom/TrainingButton/PriceLabel").gameObject.GetComponent<UILabel>();
        _partNameLabel = tt.Find("Content/Decorations/BgMid/PartName").gameObject.GetComponent<UILabel>();
        _levelPrograssLabel = tt.FindChild("Content/Progress/ProgressLabel").GetComponent<UILabel>();
        _levelProgressBar = tt.FindChild("Content/Progress/ProgressBar").GetComponent<UIProgressBar>();
        _progressMaxObj = tt.FindChild("Content/Progress/ProgressMaxLabel").gameObject;
        _trainDescLabel = tt.FindChild("Content/DescLabel").GetComponent<UILabel>();
        _psLabel = tt.FindChild("Content/PS/Label").GetComponent<UILabel>();
        _buyAllButton = tt.Find("Content/ButtonBottom/BuyAllMaterialsButton").gameObject;

        firstAttr = new AttributeInfo(tt.Find("Content/TrainingAttributes/Attribute1").gameObject);
        secondAttr = new AttributeInfo(tt.Find("Content/TrainingAttributes/Attribute2").gameObject);
        _enableLua = true;

        Transform tf = tt.FindChild("Content/Materials");
        // Enumerating a Transform visits its direct children in order, so slot index matches child
        // order.
        _materials = new MaterialInfo[tf.childCount];
        int index = 0;
        foreach (Transform trans in tf)
        {
            _materials[index++] = new MaterialInfo(trans);
        }
    }

	/// <summary>
	/// Refreshes the viewer and the focused part from the existing _myCache without rebuilding the
	/// item list.
	/// </summary>
	public override void OnNodeWillBeAppeared(string fromNode)
	{
        _itemFlowViewer.UpdateItems(_myCache);
        NewPartFocused(_focusedPart);
	}

    /// <summary>
    /// The tutorial check reads trainingLevel for _focusedPart. Init resets that to None, so it
    /// holds a real part only if the viewer's callback has already run.
    /// </summary>
    public override void OnOpenNode()
    {
        Init();

        InitButtonCollidersStates();
        int level = PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[_focusedPart];
        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenTraining, level);
    }

    private bool isOpenPrevious = false;
    /// <summary>
    /// Any argument at all makes closing return to the previous node; the argument values are
    /// ignored.
    /// </summary>
    public override void OnOpenNode(object[] args)
    {
        isOpenPrevious = false;
        if (args.Length > 0)
        {
            isOpenPrevious = true;
        }
        OnOpenNode();
    }

    private void Init()
    {
        _focusedPart = RoleInfo.EquipmentPartTypes.None;
        _matWantToBuy = -1;
        // A new cache is built on each open, so counts come from current account data.
        _myCache = new InventoryStorage(RoleInfo.ItemTypes.All);

        RoleInfo.EquipmentPartTypes[] parts = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetSortedEquipmentPartsForTraining();
        // OnNewPartFocused is given as the centering callback, which is how focus reaches
        // NewPartFocused.
        _itemFlowViewer.InitViewer(_myCache, parts, OnNewPartFocused);

        RefreshPowerScoreLabel();

        // Listens for material purchases; OnCloseNode removes every registration for this object.
        UIEventManager.RegEventObject(UIEventType._TYPE_ON_NEW_BUY_MATERIAL, OnEventMessage, this);
    }

    void RefreshPowerScoreLabel()
    {
        _psLabel.text = PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString();
    }

    /// <summary>
    /// Clears slot textures so closed slots keep no icon references, and nulls the cache.
    /// </summary>
    public override void OnCloseNode()
    {
        isOpenPrevious = false;
        base.OnCloseNode();
        _itemFlowViewer.OnClose();
        _myCache = null;
        foreach (MaterialInfo materialInfo in _materials)
        {
            materialInfo._matTexture.mainTexture = null;
        }
        UIEventManager.UnRegObject(this);
    }

    /// <summary>
    /// A non-empty List&lt;int&gt; payload reloads only those item ids. Any other non-empty list
    /// reloads everything. An empty list is ignored.
    /// </summary>
    private void OnEventMessage(UIEventType eventType, IList paramObjs)
    {
        if (eventType == UIEventType._TYPE_ON_NEW_BUY_MATERIAL 
            && paramObjs.Count> 0)
        {
            List<int> changedItemIDs = paramObjs as List<int>;
            if(changedItemIDs != null)
            {
                _myCache.ReloadChangedItems(changedItemIDs, true);
            }
            else
            {
                _myCache.Load(RoleInfo.ItemTypes.All, true);
            }
            _itemFlowViewer.UpdateItems(_myCache);
            NewPartFocused(_focusedPart);
        }
    }

    /// <summary>
    /// Returns to the previous node if opened with arguments; otherwise closes and opens the town
    /// HUD. The tutorial check then uses the part still focused.
    /// </summary>
    void Message_Close()
    {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        if(isOpenPrevious)
        {
            UIManager.Instance.OpenPreviousUINode();
        }
        else
        {
            Close();
            UIManager.Instance.OpenTownhudUINode("Training");
        }

        int level = PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[_focusedPart];
        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnCloseTraining, level);
    }

    void Message_Mat1()
    {
        this.SetBuyMaterial(0);
    }

    void Message_Mat2()
    {
        this.SetBuyMaterial(1);
    }

    void Message_Mat3()
    {
        this.SetBuyMaterial(2);
    }

    /// <summary>
    /// Requests the slot's missing quantity, e.g. 5 required and 2 owned buys 3.
    /// </summary>
    void SetBuyMaterial(int index)
    {
        _matWantToBuy = index;
        string matToBuy = _materials[_matWantToBuy].matId;
        int numberToBuy = _materials[_matWantToBuy].requiredMatCount - _materials[_matWantToBuy].owndMatCount;
        SingletonPtr<BuyMaterialManager>.Instance.BuyOneTypeMaterial(matToBuy,numberToBuy);
    }

	/// <summary>
	/// Checks run in order: part level cap, then player level, then SC, then materials. The first
	/// failure shows a message and returns.
	/// </summary>
	void Message_TrainingButton()
	{
		SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");

		//检查是否达到训练到此部位的等级上限
		int playerSC = PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc;
		int partLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[_focusedPart];
		int playerLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level;

		PlayerBasicDataList playerBasicDataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
		PlayerBasicData levelLimitData = playerBasicDataList.GetPlayerBasicData("level_limit");

		// Used when the PlayerBasicData table has no level_limit row.
		int levelLimit = 30;
		if (levelLimitData != null)
		{
			levelLimit = (int)levelLimitData.configVal;
		}

		if (partLevel >= levelLimit)
		{
			string msg = Localization.instance.Get("IDS_TRAINING_REACHED_MAX_LEVEL");
			UIMessageBoxManager.Instance.ShowMessageBox(msg, null, MB_TYPE.MB_OK, null, true);
			return;
		}

		// A part cannot be trained past the player's own level, e.g. part 12 with player 12 is
		// refused.
		if (partLevel >= playerLevel)
		{
			string msg = Localization.instance.Get("IDS_CGS_ERROR_5000");
			UIMessageBoxManager.Instance.ShowMessageBox(msg, null, MB_TYPE.MB_OK, null, true);
			return;
		}

		//检查SC数量
		TrainingCostDataList costDataList = EWDataManager.Instance.GetDataFromCache<TrainingCostDataList>("JsonData/TrainingCostData");
		// The cost row is looked up by the current part level, i.e. the price of the next level.
		int cost = costDataList.GetTrainingCostData(partLevel)._costSc;

		if (playerSC < cost)
		{
			UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(false, OnBuyMoreSCCallback);
			return;
		}

		// NewPartFocused activates this button only when some slot is short, so a shortage routes
		// to purchasing instead of training.
		if (_buyAllButton.activeSelf)
		{
			Message_BuyAllMaterialsButton();
		}
		else
		{
			//发送训练指令
			string partName = RoleInfo.GetEquipmentPartNameByType(_focusedPart);
			SydanoClient.Instance().SendBnMessage(CGSGenerator.TrainPart(partName), OnTrainPartCGSResponse);
			PluginManager.Instance.TraceOnEvent(partLevel.ToString(), "CUSTOM", "TRAINING_ATTEMPED", partName, true, PluginManagerConst.MissionID, null, null);
		}

		// Reached after either branch, but not after the early returns above.
		Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnClickTrainingButton, partLevel);
	}

    /// <summary>
    /// Collects each slot's shortage. Unused slots have required and owned both 0, so they add
    /// nothing.
    /// </summary>
    void Message_BuyAllMaterialsButton()
    {
        System.Collections.ArrayList matObtainInfoList = new System.Collections.ArrayList();
        foreach (MaterialInfo materialInfo in _materials)
        {
            int shortageCount = materialInfo.requiredMatCount - materialInfo.owndMatCount;
            if (shortageCount > 0)
            {
                BuyMaterialManager.MaterialBuyInfo materialBuyInfo = new BuyMaterialManager.MaterialBuyInfo();
                materialBuyInfo.matId = materialInfo.matId;
                materialBuyInfo.needBuyMatCount = shortageCount;
                matObtainInfoList.Add(materialBuyInfo);
            }
        }
        SingletonPtr<BuyMaterialManager>.Instance.BuyAll(matObtainInfoList);
    }

    /// <summary>
    /// Applies the server result to the account, then the role, then items, collecting the ids of
    /// changed items.
    /// </summary>
    List<int> ParseCGSResult(Hashtable returnData)
    {
        PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(returnData);
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(returnData);
        List<int> changedItemIDs = new List<int>();
        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(returnData, ref changedItemIDs);
        return changedItemIDs;
    }

    /// <summary>
    /// Null return data means the request failed and only the error box is shown. Otherwise the
    /// result is applied and every view is refreshed.
    /// </summary>
    void OnTrainPartCGSResponse(BnMessage message)
    {
        Hashtable returnData = message.GetRecvReturnData();
        if(returnData != null)
        {
            PluginManager.Instance.TraceCurrencyEvents(returnData, "TRAINING", "TRAINING");

			if (lastCostedItem != null)
			{
				foreach (TrainingCostData.TrainingItemInfo info in lastCostedItem)
				{
                    PluginManager.Instance.TraceItemSinkEvents(info._itemId, "TRAINING", info._itemCount);
				}
			}

            List<int> changedItemIDs = ParseCGSResult(returnData);
            _myCache.ReloadChangedItems(changedItemIDs, true);
            _itemFlowViewer.UpdateItems(_myCache);
            NewPartFocused(_focusedPart);
            RefreshPowerScoreLabel();

            // Read after parsing, so this is the level just reached.
            int level = PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[_focusedPart];
            string partName = RoleInfo.GetEquipmentPartNameByType(_focusedPart);
            PluginManager.Instance.TraceOnEvent(level.ToString(), "CUSTOM", "TRAINING_SUCCESSFUL", partName, true, PluginManagerConst.MissionID, null, null);
        }
        else
        {
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
        }
    }

    void OnBuyMoreSCCallback(ID_BUTTON buttonId)
    {
        if (buttonId == ID_BUTTON.ID_OK)
        {
            UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
        }
    }

    /// <summary>
    /// Opens the in-app purchase node when the player confirms.
    /// </summary>
    void OnBuyMoreHCCallback(ID_BUTTON buttonId)
    {
        if (buttonId == ID_BUTTON.ID_OK)
        {
            UIManager.Instance.OpenNodeOnTop("UIIAP");
        }
    }

    /// <summary>
    /// Item names are set to part names by UITrainingItem.UpdateContent, so the centered object's
    /// name maps back to its part.
    /// </summary>
    public void OnNewPartFocused(GameObject go)
    {
        RoleInfo.EquipmentPartTypes partType = RoleInfo.GetEquipmentPartTypeByName(go.name);
        NewPartFocused(partType);
    }

    /// <summary>
    /// Rebuilds everything shown for one part and records it in _focusedPart and lastCostedItem.
    /// </summary>
    void NewPartFocused(RoleInfo.EquipmentPartTypes part)
    {
        _focusedPart = part;
        _partNameLabel.text = Localization.instance.Get("IDS_PART_" + part.ToString().ToUpper());
        int currLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[part];
        int playerLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level;
        PlayerBasicDataList playerBasicDataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
        PlayerBasicData levelLimitData = playerBasicDataList.GetPlayerBasicData("level_limit");
        int trainingLevelLimit = 30;
        if(levelLimitData != null)
        {
            trainingLevelLimit = (int)levelLimitData.configVal;
        }
        _levelPrograssLabel.text = string.Format("{0} {1}/{2}", Localization.instance.Get("IDS_PROFICIENCY_LEVEL"), currLevel, playerLevel);
        // Example: part level 6 with player level 12 gives 0.5. At 0 the foreground widget is
        // hidden.
        _levelProgressBar.value = (float)currLevel / playerLevel;
        _levelProgressBar.foregroundWidget.enabled = _levelProgressBar.value > 0;
        _progressMaxObj.SetActive(currLevel >= playerLevel);


        TrainingAttrDataList attrList = EWDataManager.Instance.GetDataFromCache<TrainingAttrDataList>("JsonData/TrainingAttributesData");
        var curAttr = attrList.GetItemAttribute(currLevel, part);
        // Below the limit the next level's attributes are looked up; at the limit the row's next
        // value shows IDS_MAX.
        var nextAttr = currLevel < trainingLevelLimit ? attrList.GetItemAttribute(currLevel + 1, part) : null;

        int attrIndex = 0;
        AttributeInfo[] infos = new AttributeInfo[] {firstAttr, secondAttr};

        // Visibility comes from the next level's value when it exists, else the current one. So a
        // zero next attack hides the row even if the current attack is not zero.
        bool showAttack = nextAttr != null ? (nextAttr._attack != 0) : (curAttr._attack != 0);
        if (showAttack)
        {
            string cur = curAttr._attack.ToString();
            string next = (nextAttr != null) ? nextAttr._attack.ToString() : Localization.instance.Get("IDS_MAX");
            infos[attrIndex].Show(AttributeInfo.Type.Attack, cur, next);        
            attrIndex++;
        }

        bool showDefence = nextAttr != null ? (nextAttr._defence != 0) : (curAttr._defence != 0);
        if (showDefence)
        {
            AttributeInfo tmp = infos[attrIndex];
            string cur = curAttr._defence.ToString();
            string next = (nextAttr != null) ? nextAttr._defence.ToString() : Localization.instance.Get("IDS_MAX");
            tmp.Show(AttributeInfo.Type.Defence, cur, next);
            attrIndex++;
        }

        // Rows fill in order attack, defence, HP, and HP only gets a row if one of the two is
        // still free.
        bool showHp = attrIndex < infos.Length && (nextAttr != null ? (nextAttr._hp != 0) : (curAttr._hp != 0));
        if (showHp)
        {
            string cur = curAttr._hp.ToString();
            string next = (nextAttr != null) ? nextAttr._hp.ToString() : Localization.instance.Get("IDS_MAX");
            infos[attrIndex].Show(AttributeInfo.Type.HP, cur, next);
            attrIndex++;
        }

        // Hides whichever rows were not filled this time.
        for (; attrIndex < infos.Length; attrIndex++)
        {
            infos[attrIndex].Hide();
        }

        ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        TrainingCostDataList costDataList = EWDataManager.Instance.GetDataFromCache<TrainingCostDataList>("JsonData/TrainingCostData");
        // Cost of moving from the current level to the next one.
        TrainingCostData trainingCostData = costDataList.GetTrainingCostData(currLevel);
        _trainingPriceLabel.text = trainingCostData._costSc.ToString();
        bool hasShortage = false;
        List<TrainingCostData.TrainingItemInfo> trainingItemInfoList = trainingCostData._trainingItemInfo;
        lastCostedItem = trainingItemInfoList;
        // Slot i shows cost item i. Slots beyond the cost list are hidden and zeroed, and cost
        // items beyond the slot count are not shown.
        for (int i = 0; i < _materials.Length; i++)
        {
            if (i < trainingCostData._trainingItemInfo.Count)
            {
                var itemInfo = itemDataList.GetItemDisplayData(trainingItemInfoList[i]._itemId);

                _materials[i].matId = trainingItemInfoList[i]._itemId;
                UIUtils.AddItemIconTouchCallbak(_materials[i]._matTexture.gameObject, itemInfo.itemId, null);

                _materials[i]._matTexture.cachedGameObject.SetActive(true);
                _materials[i]._matTexture.mainTexture = EWDataManager.Instance.LoadData(itemInfo.GetIconPath()) as Texture2D;
                _materials[i]._bgSprite.spriteName = UIUtils.GetItemBgSpriteName(itemInfo.itemRareLevel);
                _materials[i].requiredMatCount = trainingItemInfoList[i]._itemCount;
                InventoryItemMaterial itemInCache = _myCache.GetMat(trainingItemInfoList[i]._itemId);
                _materials[i].owndMatCount = itemInCache == null ? 0 : itemInCache.count;
				if (_materials[i].owndMatCount < _materials[i].requiredMatCount)
				{
                    hasShortage = true;
                    // Example: 5 required, 2 owned, unit price 10 gives HcCount 30.
                    _materials[i].HcCount = (_materials[i].requiredMatCount - _materials[i].owndMatCount) * itemDataList.GetItemDisplayData(trainingItemInfoList[i]._itemId).itemHcBuyPrice;
                    _materials[i]._colorTweener.gameObject.SetActive(true);
                    // Restarts the alpha tween so the shortage hint plays from its start on each
                    // refresh.
                    _materials[i]._colorTweener.ResetToBeginning();
				}
				else
				{
					_materials[i]._colorTweener.gameObject.SetActive(false);
                    _materials[i].HcCount = 0;
				}
                _materials[i]._countLabel.text = string.Format("{0}/{1}", _materials[i].owndMatCount, _materials[i].requiredMatCount);
                // Green when owned meets required, e.g. 3/3, red for 2/3.
                _materials[i]._countLabel.color = (_materials[i].owndMatCount >= _materials[i].requiredMatCount) ? Color.green : Color.red;
            }
            else
            {
                _materials[i]._matTexture.cachedGameObject.SetActive(false);
                _materials[i]._matTexture.mainTexture = null;
                _materials[i].requiredMatCount = 0;
                _materials[i].owndMatCount = 0;
                _materials[i].HcCount = 0;
            }
        }

        // The description replaces the materials only when the level needs no items.
        _trainDescLabel.enabled = trainingItemInfoList.Count == 0;
        if (_trainDescLabel.enabled)
        {
            _trainDescLabel.text = Localization.instance.Get("IDS_TRAINING_DESCRIPTION");
        }

        // Message_TrainingButton reads this state to decide between buying and training.
        _buyAllButton.SetActive(hasShortage);
    }

    /// <summary>
    /// Locking saves each button's state, enables only the button named exceptButtonName, and turns
    /// off the part item colliders; it returns that button's transform or null. Unlocking restores
    /// the saved states and re-enables all part colliders.
    /// </summary>
    public Transform LockButtons(bool bLockAll, string exceptButtonName="")
    {
        Transform exceptButtonTrans = null;
        if (bLockAll)
        {
            for (int i = 0; i < _allButtons.Length; i++)
            {
                _lastButtonCollidersStates[i] = _allButtons[i].enabled;
                // Matched by transform name. If several buttons share the name, all stay enabled
                // and the last one is returned.
                bool interactive = (_allButtons[i].transform.name == exceptButtonName);
                _allButtons[i].enabled = interactive;

                UIButton _uiButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (_uiButton)
                {
                    _uiButton.SetState(interactive ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }

                if (interactive)
                {
                    exceptButtonTrans = _allButtons[i].transform;
                }
            }
            // The grid's children are the part items created by UITrainingFlowViewer.
            Transform trans = transform.FindChild("EquipmentParts/ItemCenter/Grid");
            for (int i = 0; i < trans.childCount; i++)
            {
                BoxCollider part_Type_Butotn_Collider = trans.GetChild(i).GetComponent<BoxCollider>();
                part_Type_Butotn_Collider.enabled = false;
            }
        }
        else
        {
            for (int i = 0; i < _allButtons.Length; i++)
            {
                bool interactive = _lastButtonCollidersStates[i];
                _allButtons[i].enabled = interactive;

                UIButton _uiButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (_uiButton)
                {
                    _uiButton.SetState(interactive ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
            }
            Transform trans = transform.FindChild("EquipmentParts/ItemCenter/Grid");
            for (int i = 0; i < trans.childCount; i++)
            {
                BoxCollider part_Type_Butotn_Collider = trans.GetChild(i).GetComponent<BoxCollider>();
                part_Type_Butotn_Collider.enabled = true;
            }
        }
        return exceptButtonTrans;
    }

    /// <summary>
    /// Must run before LockButtons(false), which reads these saved flags.
    /// </summary>
    void InitButtonCollidersStates()
    {
        _lastButtonCollidersStates = new bool[_allButtons.Length];
        for (int i = 0; i < _allButtons.Length; i++)
        {
            _lastButtonCollidersStates[i] = _allButtons[i].enabled;
        }
    }
}
