/*
 * Drives the town screen's HUD: it shows the account summary, badge counts, bundle download
 * progress and the latest world chat line, sends button and NPC taps to other UI nodes or server
 * requests, and lets the player tap other players in the 3D town to open an info popup. Dispatcher
 * and chat registrations are made in Awake and removed in OnDestroy, while the account-update
 * callback and pad registrations are made in OnOpenNode and removed in OnCloseNode. Update
 * refreshes badges each frame, and LateUpdate does player picking once TOWNMGR_READY has supplied
 * the cameras. The nested NpcBarInfo entries project name bars above NPCs onto the UI, and button
 * collider states are snapshotted on open so LockButtons can disable and later restore them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Zenmetor.UnityBuildSystem;

public class UITownHUD : UINodeDelegate {
    public UIChangeNickName  changeNickname;
    public UILabel           _playerLevelLabel;
    public UIProgressBar     _bundleDownloadProgressBar;
    public GameObject        _bundleDownloadRoot;
    public GameObject        _downloadMessageBox;
    public UILabel           _sydaNoState;
    public UIButton          _gearSetButton;
    public UISprite          _gearSetTipSprite;
    //  mail button
    public UILabel           _newMailCountLabel;
    /// <summary>
    /// Cached from _newMailCountLabel in OnOpenNode, so the per-frame mail update must not run
    /// before the node has been opened once.
    /// </summary>
    private GameObject       _newMailCountLabelObj;
    public GameObject        _newRewardSign;
    public UILabel           _newInventoryCountLabel;
    private GameObject       _newInventoryCountLabelObj;
    public UILabel           _newFriendCountLabel;
    public UILabel           _achievementCountLabel;
    public UILabel           _newNoteLabel_Settings;
    private GameObject       _newNoteLabel_SettingsObj;
    /// <summary>
    /// Text form of the last notification count, shared by the settings and support labels.
    /// </summary>
    private string           _newNoteLabel_SettingsStr;
    public UILabel           _newNoteLabel_Support;
    private GameObject       _newNoteLabel_SupportObj;

    public GameObject[]      _avatars;
    public UILabel           _nickName;
    public UISprite          _expProgress;
    public UILabel           _vip;
    public UILabel           _ps;
    public GameObject        _settingMenu;
    public UILabel           _bgmLabel;
    public UILabel           _sfxLabel;
    public UILabel           _facebookButtonLabel;
    public UIButton          _facebookButton;
    public UIButton          _accountButton;
    // button enabled
    public BoxCollider[]     _allButtons;

    public GameObject        _npcBarRoot;

    public GameObject        _aboutMenu;
    public UIScrollView      _aboutSV;
    public UIWidget          _aboutContent;
    public UILabel           chatName;
    public UILabel           chatContent;
    public GameObject        chatRoot;

    /// <summary>
    /// Player detail tables keyed by player ID, filled only by successful fetches in Message_About;
    /// entries are kept for the component's lifetime, so a player's details are fetched again only
    /// if no earlier fetch succeeded.
    /// </summary>
    private Dictionary<string, Hashtable> cachedPlayersInfo = new Dictionary<string, Hashtable>();
    
    
    public GameObject        _playerInfoPop;
    public UILabel           _playerInfoTitle;
    public UIButton          _inviteGuildButton;
    public UILabel           _inviteGuildLabel;
    
    public PadManager        _townPadManager;
    
    /// <summary>
    /// One entry per NPC bar; OnOpenNpcBar matches an entry by its _npcBar GameObject name, and
    /// Update moves each entry's bar every frame.
    /// </summary>
    public NpcBarInfo[]      _npcBarInfos;

    // bool
    private bool[] _lastButtonCollidersStates;
    /// <summary>
    /// Guards the one-time setup in OnOpenNode (root height check and about text).
    /// </summary>
    private bool _isInit = false;
    //
    private UIRoot  _uiRoot = null;
    /// <summary>
    /// Set once, on the first open, for near-4:3 screens; when true, every open forces the root
    /// height and every close puts _rootHeightOrigin back.
    /// </summary>
    private bool    _isRootHeightNeedFix = false;
    private int     _rootHeightOrigin = 0;
    // player select
    private TownPlayerInfo _curPlayerInfo;
    private Camera _sceneCam;
    private Camera _uiCam;
    private bool _selectPlayerEnabled = false;
    /// <summary>
    /// Frame in which the player popup was last closed; OnPlayerClicked ignores a click in that
    /// same frame so the tap that closed the popup cannot reopen it.
    /// </summary>
    private int _closeFrameCount = 0;
    /// <summary>
    /// Last notification count seen, so the labels are rewritten only when the count changes.
    /// </summary>
    private int _newNoteCount = 0;
    
    private UIPlayerDetail playerDetail = null;
    /// <summary>
    /// Becomes true after the first SetChatIconStatus call, so the chat line is hidden only on the
    /// first open and a message already shown survives later opens.
    /// </summary>
    private bool IsFirstShowChat = false;

    public bool SelectPlayerEnabled {
        set { _selectPlayerEnabled = value; }
        get { return _selectPlayerEnabled; }
    }

    /// <summary>
    /// Starts every NPC bar hidden with no anchor and zero height before any OpenNpcBar event
    /// arrives, then subscribes to the three dispatcher events and to the current world chat room.
    /// </summary>
    void Awake() {
        for (int i = 0; i < _npcBarInfos.Length; i++)
        {
            _npcBarInfos[i].SetActive(false, null, 0f);
        }

        ManagerEventDispatcher.RegCommon("OpenNpcBar", OnOpenNpcBar);
        ManagerEventDispatcher.RegCommon("TOWN_AC_INFO", OnPlayerClicked);
        ManagerEventDispatcher.RegCommon("TOWNMGR_READY", OnTownManagerReady);

        //  设置世界聊天的回调, 保证处于TOWN中就能收到世界聊天信息
        string curWorldChatRoom = PlayerAccountManager.Instance.accountInfo.curWorldChatRoom;
        Singleton<UIChatManager>.Instance.RegChatMessageListener(this, curWorldChatRoom, OnReceiveChatMessage);
    }

    void Start() {
    }

    /// <summary>
    /// Mirrors the registrations made in Awake; the chat manager is null-checked because it may
    /// already be gone when this object is destroyed.
    /// </summary>
    void OnDestroy() {
        //  反注册
        if (Singleton<UIChatManager>.Instance != null)
        {
            Singleton<UIChatManager>.Instance.UnRegListener(this);
        }

        ManagerEventDispatcher.UnRegCommon("OpenNpcBar", OnOpenNpcBar);
        ManagerEventDispatcher.UnRegCommon("TOWN_AC_INFO", OnPlayerClicked);
        ManagerEventDispatcher.UnRegCommon("TOWNMGR_READY", OnTownManagerReady);

        return;
    }

    /// <summary>
    /// Handler for TOWN_AC_INFO, which UpdateSelectPlayer sends; options[0] is the tapped
    /// TownPlayerInfo. The player is stored even when the popup is not shown, and the popup opens
    /// only while the HUD is active, the popup is closed and the close frame has passed. Player
    /// picking is turned off while the popup is up and turned back on by Message_closePlayerInfo.
    /// </summary>
    object[] OnPlayerClicked(object[] options) {
        _curPlayerInfo = options[0] as TownPlayerInfo;
        if (gameObject.activeSelf && !_playerInfoPop.activeSelf && Time.frameCount > _closeFrameCount) {
            _playerInfoTitle.text = _curPlayerInfo._nickname;
            _playerInfoPop.SetActive(true);
            _inviteGuildButton.isEnabled = GuildManager.Instance.CanInvite();
            _inviteGuildLabel.color = GuildManager.Instance.CanInvite() ? UIUtils.normalTextColor : UIUtils.grayTextColor;
            _selectPlayerEnabled = false;
        }

        return null;
    }
    
    /// <summary>
    /// Assigns both cameras before it enables picking; LateUpdate and the NPC bar update both rely
    /// on these cameras being set.
    /// </summary>
    object[] OnTownManagerReady(object[] options) {
        _sceneCam = CameraController.Instance._coreCamera;
        _uiCam = UIManager.Instance._uiNodeRoot.camera;
        _selectPlayerEnabled = true;

        return null;
    }
    
    /// <summary>
    /// Expects options as anchor Transform, height float, bar name string and active bool. Every
    /// entry whose bar name matches, or every entry when the name is "closeAll", is shown or hidden
    /// and given the same anchor and height; for example ("closeAll", false) hides every bar.
    /// </summary>
    object[] OnOpenNpcBar(object[] options)
    {
        Transform anchor = options[0] as Transform;
        float height = (float)options[1];
        string bname = (string)options[2];
        bool beActive = (bool)options[3];

        for (int i = 0; i < _npcBarInfos.Length; i++)
        {
            if (_npcBarInfos[i].IsMe(bname))
            {
                if (!beActive)
                {
                    _npcBarInfos[i].SetActive(false, anchor, height);
                }
                else
                {
                    _npcBarInfos[i].SetActive(true, anchor, height);
                }
            }
        }

        return null;
    }

    void Message_NpcBar()
    {
        Message_gacha_button();
    }

    /// <summary>
    /// Refreshes the inventory badge whenever the HUD becomes visible again, for example after
    /// returning from the inventory node.
    /// </summary>
    public override void OnNodeWillBeAppeared(string fromNode)
    {
        base.OnNodeWillBeAppeared(fromNode);
        UpdateNewInventoryCountLabel();
    }

    /// <summary>
    /// Runs on every open, not only the first, so the label objects, counts, tutorial gating and
    /// registrations are redone each time; only the root height check and about text are guarded by
    /// _isInit.
    /// </summary>
    public override void OnOpenNode()
    {
        base.OnOpenNode();

         if (!_isInit) {
            _isInit = true;
            // check if node should fix root
            float fRatio = (float)Screen.width / (float)Screen.height;
            if ((fRatio - 0.001f < 1.5f) && (fRatio - 0.001f < 1.333f)) {
                _isRootHeightNeedFix = true;
                _uiRoot = (UIManager.Instance).gameObject.GetComponent<UIRoot>();
                // Keeps the root's height from before the change so OnPostCloseNode can put it
                // back.
                _rootHeightOrigin = _uiRoot.manualHeight;
                _uiRoot.manualHeight = 768;
            }

            InitAbout();
        }

        // Marks the player as in town and, at the end, sets the level category to the story, so
        // any node opened from here sees that state.
        GameManager.Instance.CurPlayerModeStatus = GameManager.PlayerModStatus.PMS_TOWN;

        if (PlayerAccountManager.Instance != null) {
            UpdateAccountBasicInfo();
            PlayerAccountManager.Instance.RegisterCallbackOnAccountUpdated(UpdateAccountBasicInfo);
        }

        _newNoteLabel_SettingsObj = _newNoteLabel_Settings.gameObject;
        _newNoteLabel_SettingsObj.SetActive(false);

        _newNoteLabel_SupportObj = _newNoteLabel_Support.gameObject;
        _newNoteLabel_SupportObj.SetActive(false);

        _newInventoryCountLabelObj = _newInventoryCountLabel.gameObject;
        _newMailCountLabelObj = _newMailCountLabel.gameObject;

        changeNickname.Close();

        UpdateNewInventoryCountLabel();
        UpdateAchievementCountLabel();

        Singleton<UILoginRewardManager>.Instance.AutoPopLoginRewards();

        RefreshGearSetStatus();

        OnPostOpenNode();

#region code for GDD Tutorial
        // Gacha is usable once its tutorial is done or can start; the other social and reward
        // buttons stay gated until every normal tutorial is complete.
        SetButtonEnable("gacha_button", Singleton<TutorialManager>.Instance.IsCompleteTutorial("Gacha") || Singleton<TutorialManager>.Instance.CanStart("Gacha"));
        SetButtonEnable("friends_button", Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial());
        SetButtonEnable("mailbox_button", Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial());
        SetButtonEnable("rewards_button", Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial());
        SetButtonEnable("guild_button", Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial());
        SetButtonEnable("leaderboard_button", Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial());
        SetButtonEnable("achievement_button", Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial());
#endregion
        // The character info tip shows if any one of three things is available: an upgradable
        // skill, a training item or an empty constellation socket.
        _charInfoTip.SetActive(Singleton<SkillUpgradeManager>.Instance.CheckUpgradableSkill()
                                || PlayerAccountManager.Instance.accountInfo.curRoleInfo.IsHaveAvailableTrainingItem()
                                || PlayerAccountManager.Instance.accountInfo.curRoleInfo.IsHaveEmptyConstellationSocket());

        SetChatIconStatus();

        _townPadManager.RegCommon();
        // Runs after the tutorial gating calls above, so a later LockButtons(false) restores the
        // buttons to the states they hold after this opening pass.
        InitButtonCollidersStates();

        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenTownUI);

        LevelManager.Instance.CurrentGameCategorys = LevelManager.Categorys.PlayerStory;
    }

    /// <summary>
    /// Matches colliders by GameObject name and applies the change to every match; an unknown name
    /// changes nothing.
    /// </summary>
    private void SetButtonEnable(string buttonName,bool isEnable) {
        foreach (BoxCollider b in _allButtons) {
            if (b.name == buttonName) {
                UIUtils.SetButttonIsHide(b, isEnable);
            }
        }
    }

    private void UpdateNewNotificationCountLabel(int nCount)
    {
        if (Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial())
        {
            _newNoteLabel_SettingsObj.SetActive(nCount > 0);
            // Above 99 the label reads "99+"; otherwise it takes the plugin's own count string.
            _newNoteLabel_Settings.text = nCount > 99 ? "99+" : PluginManager.Instance.GetHelpShiftNotificationCountStr();

            _newNoteLabel_SupportObj.SetActive(nCount > 0);
            _newNoteLabel_Support.text = nCount > 99 ? "99+" : PluginManager.Instance.GetHelpShiftNotificationCountStr();
        }
    }

    /// <summary>
    /// Badge counts are polled every frame only after the normal tutorials are complete; NPC bars
    /// move only once the scene camera exists, which is after TOWNMGR_READY.
    /// </summary>
    void Update() {
        if (Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial()) {
            UpdateNewMailCountLabel();
            UpdateNewRewardCountLabel();
            UpdateNewFriendCountLabel();
            UpdateNewNoteCountLabel();
        }

        UpdateDownloadingTask();

        if (_sceneCam != null) {
            for (var i = 0; i < _npcBarInfos.Length; i++) {
                _npcBarInfos[i].Update();
            }
        }
    }

    /// <summary>
    /// Picking runs in LateUpdate, after this frame's input and UI handling.
    /// </summary>
    void LateUpdate() {
        if (_selectPlayerEnabled) {
            UpdateSelectPlayer();
        }
    }

    /// <summary>
    /// A mouse-up is checked first; otherwise only the first touch counts, and only in the frame it
    /// ends. A hit on the NGUI layer through the UI camera means the tap landed on the interface
    /// and stops here. Otherwise the scene ray is tested against NEUTRAL_1, and a town AI player
    /// that is hit flashes and is sent out as TOWN_AC_INFO, which reaches OnPlayerClicked.
    /// </summary>
    private void UpdateSelectPlayer() {
        var bSelected = false;
        var selectedMousePos = Vector3.zero;
        if (Input.GetMouseButtonUp(0)) {
            bSelected = true;
            selectedMousePos = Input.mousePosition;
        }
        else if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                bSelected = true;
                selectedMousePos = Input.GetTouch(0).position;
            }
        }

        if (bSelected) {
            Ray uiRay = _uiCam.ScreenPointToRay(selectedMousePos);
            Ray sceneRay = _sceneCam.ScreenPointToRay(selectedMousePos);

            RaycastHit hit_info;
            String[] strList1 = { "NGUI" };
            int layerMask1 = LayerMask.GetMask(strList1);
            bool is_hit = Physics.Raycast(uiRay, out hit_info, float.PositiveInfinity, layerMask1);
            if (is_hit) {
                return;
            }

            String[] strList2 = { "NEUTRAL_1" };
            int layerMask2 = LayerMask.GetMask(strList2);

            is_hit = Physics.Raycast(sceneRay, out hit_info, float.PositiveInfinity, layerMask2);
            if (is_hit) {
                var actionControll =hit_info.transform.GetComponent<ActionController>();
                if (actionControll.ACBasicConfig._configType ==
                    AC_BASECONF_TYPE.TOWN_AI_PLAYER) {
                    actionControll.agtAvatar.SelectFlash(0f);
                    // No message is sent when the town manager has no record for that player ID.
                    var player = TownManager.Inst.GetPlayerInfo(actionControll.ACDataConfig.PlayerID);
                    if (player != null) {
                        ManagerEventDispatcher.SendCommonMsg("TOWN_AC_INFO", new object[] { player });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes what OnOpenNode set up: closes the new-gear popup, deregisters the account callback,
    /// hides both menus, restores the root height and unregisters the pad.
    /// </summary>
    public override void OnCloseNode() {
        UIManager.Instance.CloseTopNode("UIGotNewGear");
        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnCloseTownUI);
        PlayerAccountManager.Instance.DeregisterCallbackOnAccountUpdated(UpdateAccountBasicInfo);
        base.OnCloseNode();
        _settingMenu.SetActive(false);
        _aboutMenu.SetActive(false);
        
        OnPostCloseNode();
        _townPadManager.UnRegCommon();
    }

    /// <summary>
    /// The gear-set button unlocks with the Gacha tutorial; only then is the inventory refresh
    /// event pushed and the tip sprite shown if at least one gear set can be bought.
    /// </summary>
    void RefreshGearSetStatus()
    {
        bool enable = Singleton<TutorialManager>.Instance.IsCompleteTutorial("Gacha");
        SetButtonEnable("gear_set_button", enable);
        if (enable)
        {
            UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_GEARSET_INVENTORY, true);
            List<BuyInfoGearSetData> list = GearSetDataManager.Instance.GetBuyableGearShopDataList();
            _gearSetTipSprite.enabled = (list.Count > 0);
        }
    }

    /// <summary>
    /// Registered as the account-update callback while the node is open. Experience fill is exp
    /// divided by the level's required XP as a float, for example 250 of 1000 gives 0.25. Exactly
    /// one of the first four avatars is shown, the one whose index equals the role type, so
    /// _avatars needs at least four entries.
    /// </summary>
    public void UpdateAccountBasicInfo() {
        AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;
        _nickName.text = accountInfo.nickName;
        _playerLevelLabel.text = accountInfo.curRoleInfo.level.ToString();
        _vip.text = accountInfo.vip.ToString();
        _ps.text = accountInfo.curRoleInfo.TotalPowerScore.ToString();
        PlayerLevelAttributesDataList attributesCache = EWDataManager.Instance.GetDataFromCache<PlayerLevelAttributesDataList>("JsonData/PlayerLevelAttributesData");
        float levelUpExp = attributesCache.GetPlayerLevelXp(accountInfo.curRoleInfo.level);
        _expProgress.fillAmount = accountInfo.curRoleInfo.exp / levelUpExp;
        EW_CONST.ROLETYPE roleType = accountInfo.curRoleType;
        for (int i = 0; i < 4; ++i) {
            _avatars[i].SetActive(i == (int)roleType);
        }
    }

    /// <summary>
    /// Shows the progress root only while a download task ID exists, and only while the town is
    /// loaded; each SetActive call is made only when the state actually changes.
    /// </summary>
    private void UpdateDownloadingTask() {
        if (LevelManager.Instance.IsTownLoaded) { //  Town场景中的下载界面
            AssetBundlesManager assetBundlesMgr = AssetBundlesManager.Instance;
            //  没有正在下载的任务
            if (string.IsNullOrEmpty(assetBundlesMgr.CurDownloadingTaskId)) {
                if (_bundleDownloadRoot.activeSelf) {
                    _bundleDownloadRoot.SetActive(false);
                }

                return;
            }
            
            //  更新进度条
            if (!_bundleDownloadRoot.activeSelf)
            {
                _bundleDownloadRoot.SetActive(true);
            }

            _bundleDownloadProgressBar.value = assetBundlesMgr.GetProgressOfDownloading();
            // A value under 0.00001 hides the bar's foreground completely, so an empty bar shows
            // no sliver.
            _bundleDownloadProgressBar.foregroundWidget.alpha = _bundleDownloadProgressBar.value < 0.00001f ? 0f : 1f; // visible:hidden
        }
    }

    /// <summary>
    /// The full-mailbox check takes precedence over the new-mail count; 120 new mails reads "99+",
    /// and 5 reads the manager's own count string.
    /// </summary>
    private void UpdateNewMailCountLabel() {
        if (MailManager.Instance.TotalMailCount >= UIMailBox.maxDisplayMailCount) {
            _newMailCountLabel.text = Localization.instance.Get("IDS_FULL");
            _newMailCountLabelObj.SetActive(true);
        }
        else if (MailManager.Instance.NewMailCount > 0) {
            _newMailCountLabel.text = MailManager.Instance.NewMailCount >= 100 ? "99+" : MailManager.Instance.NewMailCountStr;
            _newMailCountLabelObj.SetActive(true);
        }
        else {
            if (_newMailCountLabelObj.activeSelf) {
                _newMailCountLabelObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Toggles the reward sign only when its visibility differs from "not claimed", which avoids
    /// calling SetActive every frame.
    /// </summary>
    private void UpdateNewRewardCountLabel() {
        if (_newRewardSign.activeSelf != !Singleton<UILoginRewardManager>.Instance.IsClaimed) {
            _newRewardSign.SetActive(!Singleton<UILoginRewardManager>.Instance.IsClaimed);
        }
    }

    /// <summary>
    /// Hides the badge first, then shows "full" when the inventory is full, or the count of new
    /// items when it is above zero.
    /// </summary>
    private void UpdateNewInventoryCountLabel() {
        _newInventoryCountLabelObj.SetActive(false);
        if (PlayerAccountManager.Instance.accountInfo.IsInventoryFull()) {
            _newInventoryCountLabelObj.SetActive(true);
            _newInventoryCountLabel.text = Localization.instance.Get("IDS_FULL");
        }
        else {
            int newItemsCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.NewItemsCount();
            if (newItemsCount > 0) {
                _newInventoryCountLabelObj.SetActive(true);
                _newInventoryCountLabel.text = newItemsCount.ToString();
            }
        }
    }



    private void UpdateNewFriendCountLabel() {
    }

    /// <summary>
    /// 150 notifications show "99+" on both labels, 3 shows "3", and 0 hides both.
    /// </summary>
    private void UpdateNewNoteCountLabel() {
        int nCount = PluginManager.Instance.GetHelpShiftNotificationCount();
        if (nCount != _newNoteCount) {
            _newNoteLabel_SettingsStr = nCount.ToString();
            _newNoteCount = nCount;

            _newNoteLabel_SettingsObj.SetActive(nCount > 0);
            _newNoteLabel_Settings.text = nCount > 99 ? "99+" : _newNoteLabel_SettingsStr;

            _newNoteLabel_SupportObj.SetActive(nCount > 0);
            _newNoteLabel_Support.text = nCount > 99 ? "99+" : _newNoteLabel_SettingsStr;
        }
    }

    /// <summary>
    /// Counts the PVP and boss-event achievements together; Message_achievement_button opens the
    /// boss-event tab first when any are available.
    /// </summary>
    private void UpdateAchievementCountLabel() {
        int nAchievementCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailablePVPAchievement() + PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailableBossEventAchievement();
        if (nAchievementCount > 0)
        {
            _achievementCountLabel.gameObject.SetActive(true);
            _achievementCountLabel.text = nAchievementCount.ToString();
        }
        else
        {
            _achievementCountLabel.gameObject.SetActive(false);
        }
    }



#region Buttons

    /// <summary>
    /// Handlers named Message_&lt;button&gt; are called for HUD buttons by name; most of them close
    /// the HUD before opening the target node.
    /// </summary>
    void Message_inventory_button() {
        Close();
        UIManager.Instance.OpenUINode("UIInventory");
    }

    void Message_gacha_button() {
        Close();
        UIManager.Instance.OpenUINode("UIGachaCoverPage");
    }

    void Message_gear_set_button() {
        Close();
        UIManager.Instance.OpenUINode("UIGearSet");
    }

    /// <summary>
    /// The friends node opens only after the friend list request returns data; on failure the HUD
    /// stays open and an error box shows the error code.
    /// </summary>
    void Message_friends_button() {
        FriendManager.Instance.SendGetFriendListCGS((BnMessage bnMessage) => {
            Hashtable friendListInfo = bnMessage.GetRecvReturnData();
            if (friendListInfo != null) {
                Close();
                UIManager.Instance.OpenUINode("UIFriends");
            } else {
                int nErrorCode = bnMessage.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(nErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
            }
        });
    }

    /// <summary>
    /// On success the mailbox callback closes the HUD, closes the connection UI, opens the mailbox
    /// and plays a sound; on failure it does nothing.
    /// </summary>
    void Message_mailbox_button() {
        MailManager.Instance.RefreshMailBox(RefreshMailboxCallback);
    }

    void Message_leaderboard_button() {
        UILeaderBoardCommon.OpenNode(LeaderBoardComponent.LeaderboardTypes.PS_Player);
    }

    void RefreshMailboxCallback(bool success) {
        if (success) {
            Close();
            UIManager.Instance.CloseConnectionUI();
            UIManager.Instance.OpenUINode("UIMailBox");
            SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");
        }
    }

    void Message_logout_button() {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        // The logout happens only if OK is chosen; cancel just closes the box.
        UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CONFIRM_LOGOUT"), string.Empty, MB_TYPE.MB_OKCANCEL, delegate(ID_BUTTON buttonID) {
            if (buttonID == ID_BUTTON.ID_OK) {
                SydanoClient.Instance().Logout();
            }
        });
    }

    void Message_world_map_button() {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");
        UIManager.Instance.OpenUINode("UIWorldMap");
    }

    void Message_DownloadBtn()
    {
        // Keeps the returned box so the callback can close exactly that box.
        _downloadMessageBox = UIMessageBoxManager.Instance.ShowBundleDownloadMessageBox((ID_BUTTON buttonID) => {
            UIMessageBoxManager.Instance.CloseMessageBox(_downloadMessageBox);
        });
    }

    /// <summary>
    /// Leaves the town by loading the selectChar scene, after closing the currency bar and HUD and
    /// setting the flag that scene reads.
    /// </summary>
    void Message_change_role_button() {
        UIManager.Instance.CloseCurrencyBar();
        Close();
        SelectChar.NeedShowSelectChar = true;
        Application.LoadLevel("selectChar");
        SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");
    }

    /// <summary>
    /// Settings close while the nickname dialog is up; the dialog's callback reopens them through
    /// Message_setting_button, which also refreshes their labels.
    /// </summary>
    void Message_change_nickname_button() {
        Message_closeSetting();
        changeNickname.Open(() => {
            Message_setting_button();
        });
    }

    void Message_rewards_button() {
        Singleton<UILoginRewardManager>.Instance.PopLoginRewards();
    }

    void Message_achievement_button() {
        if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailableBossEventAchievement() > 0)
        {
            UIAchievement.OpenNode(UIAchievement.AchievementType.EventBoss);
        }
        else if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailablePVPAchievement() > 0)
        {
            UIAchievement.OpenNode(UIAchievement.AchievementType.PVP);
        }
        else
        {
            UIAchievement.OpenNode();
        }
    }

    void Message_liveops_button() {
    }

    /// <summary>
    /// Guest users get enabled connect and account buttons; linked users see "connected" with both
    /// buttons disabled. The music and sound labels are read from SoundManager each time.
    /// </summary>
    void Message_setting_button() {
        _settingMenu.SetActive(true);
        var bGuestUser    = SydanoConfigs.IsGuestUser;
        var szButtonLabel = bGuestUser ? "IDS_BUTTON_CONNECT" : "IDS_BUTTON_CONNECTED";
        _facebookButtonLabel.text  = Localization.instance.Get(szButtonLabel);
        _facebookButton.isEnabled  = bGuestUser;
        _accountButton.isEnabled   = bGuestUser;

        szButtonLabel = SoundManager.Instance.EnableBGM ? "IDS_GAMEPAUSE_MUSIC_ON" : "IDS_GAMEPAUSE_MUSIC_OFF";
        _bgmLabel.text = Localization.instance.Get(szButtonLabel);

        szButtonLabel = SoundManager.Instance.EnableSFX ? "IDS_GAMEPAUSE_SOUNDFX_ON" : "IDS_GAMEPAUSE_SOUNDFX_OFF";
        _sfxLabel.text = Localization.instance.Get(szButtonLabel);
    }

    void Message_guild_button() {
        // A player counts as in a guild only when return_data.guild.guild_info has non-empty
        // guild_id and guild_name; then the guild data is stored and UIGuildInfo opens, otherwise
        // UIGuild opens. A failed message or missing return_data opens nothing.
        SydanoClient.Instance().SendBnMessage(CGSGenerator.GetGuildInfo(),
            (BnMessage bnMessage) => {
                Hashtable payloadHashtable = null;
                if (bnMessage.IsMessageSuccess() == true) {
                    payloadHashtable = bnMessage.GetRecvPayloadHash();
                    Hashtable returnData = payloadHashtable["return_data"] as Hashtable;
                    if (returnData != null) {  //  Normal situation
                        Hashtable guildInBackHT = null;
                        Hashtable guildInfoHT = null;
                        if (returnData.ContainsKey("guild")) {
                            guildInBackHT = returnData["guild"] as Hashtable;
                        }

                        if (guildInBackHT != null && guildInBackHT.ContainsKey("guild_info")) {
                            guildInfoHT = guildInBackHT["guild_info"] as Hashtable;
                        }

                        if (guildInfoHT != null
                            && guildInfoHT.ContainsKey("guild_id")
                            && !String.IsNullOrEmpty(guildInfoHT["guild_id"].ToString())
                            && guildInfoHT.ContainsKey("guild_name")
                            && !String.IsNullOrEmpty(guildInfoHT["guild_name"].ToString())) {
                            //  If the player have gulid, then open Guild Info, otherwise, open Guild Main.
                            GuildManager.Instance.UpdateGuildHT(guildInfoHT);
                            UIManager.Instance.OpenUINode("UIGuildInfo");
                        } else {
                            UIManager.Instance.OpenUINode("UIGuild");
                        }
                    }
                }
            });
    }

    /// <summary>
    /// Opens the link-account node on top of the HUD, then closes the settings menu.
    /// </summary>
    void Message_account_button() {
        UIManager.Instance.OpenNodeOnTop("UILinkAccount");
        Message_closeSetting();
    }

    void Message_fb_button() {
        if (SydanoConfigs.IsGuestUser) {
            SydanoClient.Instance().BindFacebook(OnBindFacebookFinished);
        }
    }

    /// <summary>
    /// On success the connect button shows "connected" and is disabled; on failure only a message
    /// box appears.
    /// </summary>
    void OnBindFacebookFinished(bool success, string info) {
        if (success) {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_SNS_SUCCESS"));
            _facebookButtonLabel.text = Localization.instance.Get("IDS_BUTTON_CONNECTED");
            _facebookButton.isEnabled = false;
        } else {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_SNS_FAILED"));
        }
    }

    void Message_credit_button() {
    }

    void Message_closeSetting() {
        _settingMenu.SetActive(false);
    }

    void Message_charinfo_button() {
        Close();
        UIManager.Instance.OpenUINode("UICharUpdate");
    }

    void Message_contact_button() {
        PluginManager.Instance.ShowHelpShift();
        _settingMenu.SetActive(false);
    }

    void Message_bgm_button() {
        SoundManager.Instance.EnableBGM = !SoundManager.Instance.EnableBGM;
        string szButtonLabel = SoundManager.Instance.EnableBGM ? "IDS_GAMEPAUSE_MUSIC_ON" : "IDS_GAMEPAUSE_MUSIC_OFF";
        _bgmLabel.text = Localization.instance.Get(szButtonLabel);
    }

    void Message_sfx_button() {
        SoundManager.Instance.EnableSFX = !SoundManager.Instance.EnableSFX;
        string szButtonLabel = SoundManager.Instance.EnableSFX ? "IDS_GAMEPAUSE_SOUNDFX_ON" : "IDS_GAMEPAUSE_SOUNDFX_OFF";
        _sfxLabel.text = Localization.instance.Get(szButtonLabel);
    }

    /// <summary>
    /// Springs the about scroll panel to y = 140 - half the content height, for example a height of
    /// 600 gives -160, with strength 80.
    /// </summary>
    void Message_about_button() {
        _settingMenu.SetActive(false);
        _aboutMenu.SetActive(true);

        var v         = Vector3.zero;
        v.y           = 140 - _aboutContent.height * 0.5f;

        var sp        = SpringPanel.Begin(_aboutSV.panel.cachedGameObject, v, 80.0f);
    }

    /// <summary>
    /// Returns to the settings menu the about page was opened from.
    /// </summary>
    void Message_closeAbout() {
        _aboutMenu.SetActive(false);
        _settingMenu.SetActive(true);
    }

    void Message_legal_button() {
        Application.OpenURL("http://www.legal.example/legal");
    }

    /// <summary>
    /// Records the close frame and turns picking back on, pairing with OnPlayerClicked.
    /// </summary>
    void Message_closePlayerInfo() {
        _playerInfoPop.SetActive(false);
        _closeFrameCount = Time.frameCount;
        _selectPlayerEnabled = true;
    }

    /// <summary>
    /// The detail view is created once under the HUD's parent and reused. The player ID is copied
    /// to a local so the callback caches and opens the player who was tapped. A cache hit opens at
    /// once; otherwise the fetch result is cached on success, while failure shows the error and
    /// closes the detail node.
    /// </summary>
    void Message_About() {
        Message_closePlayerInfo();
        Close();
        if (playerDetail == null)
        {
            playerDetail = UIPlayerDetail.CreateInstance(transform.parent.transform);
        }
        var playerId = _curPlayerInfo._playerID;
        if (cachedPlayersInfo.ContainsKey(playerId))
        {
            playerDetail.OpenNode(playerId, cachedPlayersInfo[playerId], PlayerDetailClosed);

        }
        else
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPlayerDetail(playerId),
                (BnMessage bnMessage) => {
                    Hashtable playerDetailHT = bnMessage.GetRecvReturnData();
                    if (playerDetailHT != null) {
                        cachedPlayersInfo[playerId] = playerDetailHT;
                        playerDetail.OpenNode(playerId, playerDetailHT, PlayerDetailClosed);
                    }
                    else {
                        int nErrorCode                  = bnMessage.ErrorCode;
                        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(nErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
                        playerDetail.CloseNode();
                    }
                });
        }
        
    }

    /// <summary>
    /// Reopens the town HUD when the detail view closes, since Message_About closed it.
    /// </summary>
    void PlayerDetailClosed()
    {
        UIManager.Instance.OpenTownhudUINode(String.Empty);
    }

    /// <summary>
    /// A full friend list stops the request before it is sent; a failed invite shows the error and
    /// refreshes the friend list from the failed message.
    /// </summary>
    void Message_AddFriend() {
        Message_closePlayerInfo();

        if (FriendManager.Instance.IsFriendCountFull())
        {
            UIMessageBoxManager.Instance.ShowFriendCountFullMessageBox();
            return;
        }

        FriendManager.Instance.SendInviteFriendCGS(_curPlayerInfo._playerID, 
            (BnMessage bnMessage) => {
                Hashtable invitedFriendsData = bnMessage.GetRecvReturnData();
                if (invitedFriendsData != null) {
                    UIMessageBoxManager.Instance.ShowMessageBox(string.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), _curPlayerInfo._nickname));
                } else {
                    int nErrorCode = bnMessage.ErrorCode;
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(nErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
                    FriendManager.Instance.RefreshMyFriendListFromCGS(bnMessage);
                }
            });
    }

    /// <summary>
    /// Returns silently without invite access or when the guild is full; only a non-null reply
    /// shows the success message.
    /// </summary>
    void Message_Invite() {
        Message_closePlayerInfo();
        if (!GuildManager.Instance.HasInviteAccess() || GuildManager.Instance.IsFull()) {
            return;
        }

        GuildManager.Instance.InviteGuild(_curPlayerInfo._playerID, returnData => {
            if (returnData != null) {
                UIMessageBoxManager.Instance.ShowMessageBox(string.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), _curPlayerInfo._nickname));
            }
        });
    }

#endregion

    /// <summary>
    /// Re-applies the root height on every open, since OnPostCloseNode restores it on close. The
    /// HUD and currency bar are toggled off and on so they lay out again at the new height.
    /// </summary>
    private void OnPostOpenNode() {
        if (_isRootHeightNeedFix) {
            _uiRoot.manualHeight = 768;

            // better recontained currency bar to fix scale
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            UICurrencyBar.Instance.gameObject.SetActive(false);
            UICurrencyBar.Instance.gameObject.SetActive(true);
        }
    }

    private void OnPostCloseNode() {
        if (_isRootHeightNeedFix) {
            _uiRoot.manualHeight = _rootHeightOrigin;
        }
    }

    /// <summary>
    /// Routes NPC taps by the sender's GameObject name, which must match exactly; several reuse the
    /// button handlers, and an unknown name does nothing.
    /// </summary>
    public override void TellMe(GameObject sender) {
        string sender_name = sender.name;

        if (sender_name == "gladiator") {
            Message_world_map_button();
        }
        else if (sender_name == "guildmaster") {
            Message_guild_button();
        }
        else if (sender_name == "blacksmith") {
            Close();
            UIManager.Instance.OpenUINode("UIGearSet");
        }
        else if (sender_name == "bartender") {
            Message_friends_button();
        }
        else if (sender_name == "goddess") {
            Message_gacha_button();
        }
        else if (sender_name == "skilltrianer") {
            Close();
            UIManager.Instance.OpenUINode("UISkillManage");
        }
        else if (sender_name == "enchantress") {
            Close();
            UIManager.Instance.OpenUINode("UITraining");
        }
        else if (sender_name == "cabalists") {
            Close();
            UIManager.Instance.OpenUINode("UIConstellation");
        }
        else if (sender_name == "businessman") {
            IAPManager.Instance.OpenIapUI();
        }
    }

    /// <summary>
    /// Locking saves each collider's state, then leaves only the button named exceptButtonName
    /// enabled and hides the NPC bars; with the default empty name every button is disabled.
    /// Unlocking restores the saved states, so each lock must be followed by an unlock before the
    /// next lock, or the saved states are overwritten with locked ones. Returns the excepted
    /// button's transform, or null.
    /// </summary>
    public Transform LockButtons(bool bLockAll, string exceptButtonName = "") {
        Transform noLockTransform = null;
        if (bLockAll) {
            for (int i = 0; i < _allButtons.Length; ++i) {
                _lastButtonCollidersStates[i] = _allButtons[i].enabled;
                var isExceptButton = _allButtons[i].transform.name == exceptButtonName;
                _allButtons[i].enabled = isExceptButton;
                UIButton tempButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (tempButton) {
                    // 当exclusiveButtonName == "" 时tempButton都为disable状态
                    tempButton.SetState(isExceptButton ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }

                if (isExceptButton) {
                    noLockTransform = _allButtons[i].transform;
                }
            }
            
            _npcBarRoot.SetActive(false);

        } else {
            for (int i = 0; i < _allButtons.Length; ++i) {
                var beEnable = _lastButtonCollidersStates[i];
                _allButtons[i].enabled = beEnable;
                UIButton tempButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (tempButton) {
                    tempButton.SetState(beEnable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
            }

            _npcBarRoot.SetActive(true);
        }

        return noLockTransform;
    }

    /// <summary>
    /// Saves collider states up to and including the named button, then stops; it changes no button
    /// and returns the button's transform, or null if no name matches.
    /// </summary>
    public Transform IndicateButton(string exceptButtonName) {
        Transform noLockTransform = null;
        for (int i = 0; i < _allButtons.Length; ++i) {
            _lastButtonCollidersStates[i] = _allButtons[i].enabled;
            if (_allButtons[i].transform.name == exceptButtonName) {
                noLockTransform = _allButtons[i].transform;
                break;
            }
        }
        return noLockTransform;
    }

    void InitButtonCollidersStates() {
        _lastButtonCollidersStates = new bool[_allButtons.Length];
        for (int i = 0; i < _allButtons.Length; ++i) {
            _lastButtonCollidersStates[i] = _allButtons[i].enabled;
        }
    }
    /// <summary>
    /// 显示下方的所有按钮
    /// </summary>
    public void ShowAllRightBottomButtons() {
        GameObject fold_obj = null;
        for (int i = 0; i < _allButtons.Length; ++i) {
            if (_allButtons[i].transform.name == "foldout_button") {
                fold_obj = _allButtons[i].gameObject;
                break;
            }
        }
        if (fold_obj != null) {
            if (fold_obj.transform.localRotation.eulerAngles.z > 0.001f) {
                EventDelegate.Execute(fold_obj.GetComponent<UIButton>().onClick);
            }
        }
    }

    void InitAbout() {
        UILabel lbl = _aboutContent.GetComponent<UILabel>();
        // Fills the localized about text with the bundle's short version string.
        lbl.text = string.Format(Localization.instance.Get("IDS_SETTING_ABOUT"), BuildInfo.bundleShortVersionString);
    }

    void SetChatIconStatus()
    {
        if (chatContent != null && chatName != null && !IsFirstShowChat)
        {
            IsFirstShowChat = true;
            chatContent.gameObject.SetActive(false);
            chatName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the sender name and message and places the message 10 units right of the name's width,
    /// for example a name at x 20 that is 80 wide puts the message at x 110.
    /// </summary>
    void OnReceiveChatMessage(UIChatMessage msg)
    {
        if (msg != null)
        {
            chatContent.gameObject.SetActive(true);
            chatName.gameObject.SetActive(true);

            chatName.text = msg.senderName + ":";
            chatContent.text = msg.content;
            chatContent.transform.localPosition = chatName.transform.localPosition + new Vector3(chatName.width + 10, 0);
        }
    }

    public void OnChatBgTap()
    {
        UIManager.Instance.OpenUINode("UIChat");
    }

#region NpcBarInfo
    /// <summary>
    /// Serializable so each NPC bar's objects can be set in the inspector as one array element of
    /// _npcBarInfos.
    /// </summary>
    [System.Serializable]
    public class NpcBarInfo {
        public GameObject _npcHUD;
        public GameObject _npcBar;
        public UIWidget   _name;
        public UIWidget   _occupation;

        private Transform _npcBarPos;
        private Transform _npcBarAnchor;
        private Renderer  _npcRenderer;
        private float     _npcHeight;
        private Vector3   _npcOffset;

        /// <summary>
        /// Static, so every bar shares the two cameras, found lazily on the first Update.
        /// </summary>
        private static Camera _uiCamera;
        private static Camera _mainCamera;

        /// <summary>
        /// The anchor, height and renderer are kept only when an anchor is given; the offset is
        /// rebuilt from the stored height either way, so a null anchor keeps the earlier height.
        /// </summary>
        public void Init(Transform anchor, float height) {
            _npcHUD.SetActive(true);
            if (null != anchor) {
                _npcBarAnchor = anchor;
                _npcHeight    = height;
                _npcRenderer  = _npcBarAnchor.GetComponentInChildren<SkinnedMeshRenderer>();
            }

            _npcBarPos = _npcHUD.transform;
            _npcOffset = new Vector3(0, _npcHeight, 0);
        }

        public void SetActive(bool beActive, Transform anchor, float height) {
            _npcBar.SetActive(beActive);
            Init(anchor, height);
        }
 
        public bool IsMe(string bname) {
            // "closeAll" matches every bar, so OnOpenNpcBar can switch them all at once.
            return _npcBar.name == bname || bname == "closeAll";
        }

        /// <summary>
        /// Hides the HUD while the NPC's mesh is not visible on screen; otherwise projects a point
        /// the stored height above the anchor through the main camera.
        /// </summary>
        public void Update() {
            if (_uiCamera == null) {
                _uiCamera = UnityEngine.Object.FindObjectOfType<UICamera>().camera;
            }

            if (_mainCamera == null) {
                _mainCamera = CameraController.Instance.MainCamera;
            }

            if (_npcRenderer != null && !_npcRenderer.isVisible) {
                if (_npcHUD.activeSelf) {
                    _npcHUD.SetActive(false);
                }
            } else { 
                if (!_npcHUD.activeSelf) {
                    _npcHUD.SetActive(true);
                }

                var viewportPoint  = _mainCamera.WorldToViewportPoint(_npcBarAnchor.position + _npcOffset);
                // Viewport z is the distance from the camera, so nearer NPCs get higher depth and
                // draw on top, for example z 12.7 gives depth -12.
                _name.depth        = -(int)viewportPoint.z;
                _occupation.depth  = _name.depth;
                // z is zeroed so the point maps onto the UI camera by its x and y viewport
                // position alone.
                viewportPoint.z    = 0f;
                _npcBarPos.position = _uiCamera.ViewportToWorldPoint(viewportPoint);
            }
        }
    }

#endregion

    /// <summary>
    /// Tip shown on the character info button; OnOpenNode sets it from skill, training and
    /// constellation availability.
    /// </summary>
    public GameObject _charInfoTip;
}
