/*
 * Runs the world map screen. On open it chooses a mode, either from its arguments or from the last
 * played category in LevelManager. RefreshList then rebuilds one of three views: story chapters as
 * swipeable pages with page dots, the daily dungeon list fetched from the server, or the boss
 * event list. Picking a mission calls OpenQuestDetailMenu, which fills the detail panel and stores
 * the chosen chapter, story and mission ids on the AiBro menu; the fight, next and auto-fight
 * handlers later read those ids back. The static Fight and PvPFight set up a mission through
 * PlayerTaskManager, close the UI and start it, and Fight records the ids in LevelManager so the
 * next open can scroll back to that chapter. _curCategory and _curPageIndex are the shared state
 * most handlers branch on, and the callbacks OnOpenNode registers are removed in OnCloseNode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWorldMap : UINodeDelegate
{
    //UI Element
	public UITexture _bgTexture = null;
    /// <summary>
    /// Loaded into _bgTexture only when that texture is empty at open; ReleaseTextures clears it on
    /// close, so every open loads it again.
    /// </summary>
    [ObjectToPath(typeof(Texture2D))]
    public string _bgTexturePath = null;

    /// <summary>
    /// Shown in every category except PlayerStory, where _bgTexture is shown instead; RefreshList
    /// keeps the two opposite.
    /// </summary>
    public UISprite _bg2Sprite;

    /// <summary>
    /// Holds one page-dot toggle per shown chapter, named by index; UpdateRefreshButtonAndPage
    /// picks the dot by child index, so child order must match page order.
    /// </summary>
    public UIGrid _pageControlGrid = null;
    public UIGrid _uiQuestGrid = null;
    public UIScrollView _uiQuestScrollView = null;
    /// <summary>
    /// Its onCenter and onFinished handlers keep _curPageIndex in step with whichever chapter page
    /// the quest scroll view snaps to.
    /// </summary>
    public UICenterOnChild _uiQuestCenterOnChild = null;
    public GameObject _refreshButtonObj = null;
    public UILabel _refreshHcLabel = null;
    public GameObject _dailyDungeonButtonObj = null;
    public GameObject _challengeButtonObj = null;
    public GameObject _eventButtonObj = null;
    public GameObject _closeButtonObj = null;
    
    /// <summary>
    /// Detail panel for one mission; its TweenPosition slides it forward when the AiBro menu shows
    /// and back when that menu returns.
    /// </summary>
    public GameObject _uiQuestDetial = null;
    public UITable _uiQuestPossibleTable = null;
    public UITexture _kingdomBgTexture = null;
    public UITexture _rankTexture = null;

    public UILabel _questNameLabel = null;
    public UILabel _questDescriptionLabel = null;
    public UILabel _questLootsTitleLabel = null;
    public UILabel _questRewardExp = null;
    public UISprite _questRewardExpIcon = null;
    public UILabel _questRewardHc = null;
    public UISprite _questRewardHcIcon = null;
    public UILabel _questRewardSc = null;
    public UISprite _questRewardScIcon = null;
    public UILabel _questRewardEnergy = null;
    public UISprite _questRewardEnergyIcon = null;
    public UILabel _requestedGsLabel = null;
    public UILabel _suggestGsLabel = null;
    public UIButton _questNextButton = null;
    public UILabel _questNextEnergyLabel = null;
    public GameObject _autoFightButtonObj = null;
    public UILabel _autoFightEnergyLabel = null;
    public GameObject _questFightButtonObj = null;
    public UILabel _questFightEnergyLabel = null;
    /// <summary>
    /// Stamina cost group, shown for story, random, daily and tutorial missions; the bp group below
    /// is shown only for boss event fights.
    /// </summary>
    public GameObject _questFightStaminaCost = null;
    public UILabel _questFightBpLabel = null;
    public GameObject _questFightBpCost = null;

    /// <summary>
    /// Besides being a sub-menu, it stores the selected chapter, story and mission ids that the
    /// fight, auto-fight and next handlers read.
    /// </summary>
    public UISelectAiBro _uiAiBroMenu = null;
    /// <summary>
    /// Blocking backdrop shown under the quest detail panel and the daily dungeon message boxes,
    /// and hidden again when they close.
    /// </summary>
    public GameObject _subMenuBlockBg = null;

    public GameObject _autoFightMenu = null;
    public UILabel _autoFightRewardExp = null;
    public UILabel _autoFightRewardHc = null;
    public UILabel _autoFightRewardSc = null;
    public UILabel _autoFightRewardEnergy = null;
    public UIScrollView _autoFightLootsScrollView = null;
    public UIGrid _autoFightLootsGrid = null;
    public UILabel _lootsEmptyLabel = null;

    public GameObject _dailyDungeonTitle = null;
    public UIScrollView _dailyDungeonScrollView = null;
    public UIGrid _dailyDungeonGrid = null;
    public GameObject _dailyDungeonMessageboxLimit = null;
    public GameObject _dailyDungeonMessageboxNotReady = null;
    public UILabel _dailyDungeonNotReadyTipsLabel = null;
    public UILabel _dailyDungeonNotReadyHcLabel = null;

    /// <summary>
    /// Warning shown when power score is below the suggested value; the Upgrade, Getgear, CLOSE and
    /// ToBattle handlers each hide it.
    /// </summary>
    public GameObject _psNotReachSuggestMessageBox = null;

	public UIDownloadingHUD _downloadHudPrefab = null;

    //Boss Event UI
    public GameObject _bossEvent_Root = null;
    public UIScrollView _bossEvent_ScrollView = null;
    public UIGrid _bossEvent_Grid = null;
    public UILabel _bossEvent_VPCount = null;
    public UILabel _bossEvent_EventName = null;
    public UILabel _bossEvent_Date = null;
    public UILabel _bossEvent_AchievementCountLabel = null;
    
    //Prefab 
    [ObjectToPath(typeof(GameObject))]
    public string _pageDotPrefabPath = null;
	[ObjectToPath(typeof(GameObject))]
	public string _questRewardItemPrefabPath = null;
    [ObjectToPath(typeof(GameObject))]
    public string _autoFightLootItemPrefabPath = null;

    /// <summary>
    /// Ordered from best rank to worst; OpenQuestDetailMenu indexes from the end, so RatingC maps
    /// to the last entry.
    /// </summary>
    [ObjectToPath(typeof(UITexture))]
    public string[] _ratingTextures = new string[] { "Assets/UI/Simple/rank_a.png", "Assets/UI/Simple/rank_b.png", "Assets/UI/Simple/rank_c.png", "Assets/UI/Simple/rank_d.png" };

    //Data
	private List<UIWorldMapItem> _worldMapItemList = new List<UIWorldMapItem>();
    /// <summary>
    /// Parallel to _worldMapItemList: dot i selects page i.
    /// </summary>
    private List<UIToggle> _worldMapPageDotList = new List<UIToggle>();

    /// <summary>
    /// Which of the three views is shown; handlers such as Message_close_button branch on it.
    /// </summary>
    private LevelManager.Categorys _curCategory = LevelManager.Categorys.PlayerStory;
    /// <summary>
    /// Index of the centered chapter page, kept in range by clamps in OnPageDotChange and
    /// GoToTargetChapterTab.
    /// </summary>
    private int _curPageIndex = 0;
    /// <summary>
    /// Count of unlocked chapters added in the last story refresh; RefreshPageDotList creates this
    /// many dots and ClearAllList resets it to zero.
    /// </summary>
    private int _pageCount = 0;

    public int _pvpUnlockLevel = 0;
    public int _dailyDungeonUnlockLevel = 0;

    /// <summary>
    /// Set only when a RefreshDailyDungeon reply succeeds, with keys as dungeon ids and values as
    /// per-dungeon hashtables; the daily branch of RefreshList walks it, so it must be loaded
    /// first.
    /// </summary>
    private Hashtable _dailyDungeonHt = null;

    /// <summary>
    /// Dungeon whose cooldown box is open; set by ShowDailyDungeonNotReadyMessageBox and used by
    /// Message_daily_buy_cd_button for the price and id.
    /// </summary>
    private PlayerDailyDungeon _curTipsDailyId = null;
    /// <summary>
    /// Cooldown end shown by the countdown coroutine, which ends when the remaining time reaches
    /// zero.
    /// </summary>
    private System.DateTime _curTipsDailyEndTime;

	/// <summary>
	/// Created on first need by ShowBundleDownloadUi and destroyed and nulled when a download
	/// finishes or the daily view closes.
	/// </summary>
	private UIDownloadingHUD downloadHud = null;
    /// <summary>
    /// Clip offset taken when the loot list opens or a drag starts; scrolling far from it dismisses
    /// tips.
    /// </summary>
    private Vector2 _autoFightLootsPanelClipOffset;

    /// <summary>
    /// Shared by LockQuestDetialMenu and LockAiBroMenu: each unlock re-enables the array saved by
    /// the latest lock, so lock and unlock calls of the two must not interleave.
    /// </summary>
    private BoxCollider[] _needLockColliders;

    /// <summary>
    /// Date label color when the boss event has ended; the next one is used while it is running.
    /// </summary>
    protected Color _dateColor_Overdue = new Color(0.545f, 0.647f, 0.788f);
    protected Color _dateColor_OnGoing = new Color(0.000f, 1f, 0.000f);

    /// <summary>
    /// True when the role has no boss event, including after InitBossEventData sets it to null on a
    /// failed fetch; the event, leaderboard and achievement handlers return early then.
    /// </summary>
    protected bool _bossEvent_None
    {
        get { return PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent == null; }
    }

    protected bool _bossEvent_OnGoing
    {
        // False with no event; otherwise compares the time left until endTime with zero, so an
        // event whose end has passed reads as not ongoing and its items show as overdue.
        get
        {
            if (_bossEvent_None)
            {
                return false;
            }

            RoleInfo.BossEvent bossEvent = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent;
            System.DateTime stopTime = Timer.ConvertTimestampToDatetime(bossEvent.endTime);

            return Timer.GetRemainingTime(stopTime) > System.TimeSpan.Zero;
        }
    }

    /// <summary>
    /// Passed as args[0] to OnOpenNode; OpenStory also expects the story id as a string in args[1].
    /// </summary>
    public enum OpenModes
    { 
        Default = 0,
        OpenChapter = 1,
        OpenStory = 2,
		OpenDialyDungeon = 3,
        OpenEventBoss = 4,
        OpenAsyncPvp = 5,
    }
    /// <summary>
    /// Mode of the current open after any remapping from the last played category.
    /// </summary>
    private OpenModes _currentOpenMode;

    /// <summary>
    /// Null until the first successful RefreshDailyDungeon reply.
    /// </summary>
    public System.Collections.Hashtable DailyDungeonHt
    {
        get { return _dailyDungeonHt; }
    }

    //NGUI function
    public override void OnOpenNode()
    {
        // Opens in Default mode, which OnOpenNode may remap to the view of the last played
        // category.
        OnOpenNode(new object[] { OpenModes.Default });
    }

    public override void OnOpenNode(params object[] args)
    {
        // Only loads when empty, so a texture still assigned is kept.
        if (_bgTexture.mainTexture == null)
        {
            if (!string.IsNullOrEmpty(_bgTexturePath))
            {
                _bgTexture.mainTexture = (EWDataManager.Instance.LoadData(_bgTexturePath) as Texture2D);
            }
        }

        // Added with += and removed with -= in OnCloseNode; the pair must stay matched so each
        // open adds exactly one handler.
        _uiQuestScrollView.onDragStarted += OnDragStart;
        _uiQuestCenterOnChild.onFinished = OnCenterFinished;
        // Starts at the first page; the navigation below moves it.
        _curPageIndex = 0;

        // Cached unlock levels, used by RefreshList to grey out and lock the daily dungeon and
        // challenge buttons.
        _dailyDungeonUnlockLevel = GlobalConfigManager.Instance.GetInt("unlock_daily_dungeon_level");

        PlayerBasicDataList playerBasicDataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
        _pvpUnlockLevel = (int)playerBasicDataList.GetPlayerBasicData("pvp_unlock_level").configVal;

        // Clears any sub-panel state left from a previous open before a view is built.
        _uiQuestDetial.SetActive(false);
        _autoFightMenu.SetActive(false);
        _uiAiBroMenu.Hide();
        _questNextButton.isEnabled = true;
        _subMenuBlockBg.SetActive(false);

        IAPManager.RefreshForVip += UpdateRefreshButtonForVip;
        _uiQuestCenterOnChild.onCenter = OnCenterCallback;

        // The reply handler parses the boss event into the role info and then updates the date, VP
        // and title labels.
        InitBossEventData();

        _curCategory = LevelManager.Categorys.PlayerStory;
        _currentOpenMode = UIWorldMap.OpenModes.Default;
        string storyACIdOrLikeThisId = string.Empty;

        if (args.Length > 0)
        {
            _currentOpenMode = (OpenModes)args[0];
        }

        //Check the current play mode and switch the open mode
        if (_currentOpenMode == OpenModes.Default)
        {
            // A Default open returns to the view the player last fought in: daily dungeon, boss
            // event or async PvP.
            if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.DailyDungeon)
            {
                _currentOpenMode = OpenModes.OpenDialyDungeon;
            }
            else if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.BossEvent)
            {
                _currentOpenMode = OpenModes.OpenEventBoss;
            }
            else if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PVPAsync)
            {
                _currentOpenMode = OpenModes.OpenAsyncPvp;
            }
            // Resets the remembered category so a later Default open is not remapped again.
            LevelManager.Instance.CurrentGameCategorys = LevelManager.Categorys.PlayerStory;
        }

        switch (_currentOpenMode)
        {
            case UIWorldMap.OpenModes.Default:
                {
                    RefreshList();
                }
                break;

            case UIWorldMap.OpenModes.OpenChapter:
                {
                    RefreshList();
                }
                break;

            case UIWorldMap.OpenModes.OpenStory:
                {
                    // Builds the chapter list, moves to the story's chapter and opens its mission
                    // detail in one step.
                    storyACIdOrLikeThisId = args[1] as string;

                    RefreshList();
                    GoToTargetQuestTab(storyACIdOrLikeThisId);
                    PlayerStory playerStory = PlayerTaskManager.Instance.GetPlayerStory(storyACIdOrLikeThisId);
                    OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, playerStory._chapterID, playerStory._id, playerStory._missionID);
                }
                break;
            case UIWorldMap.OpenModes.OpenDialyDungeon:
                {
                    _curCategory = LevelManager.Categorys.DailyDungeon;

                    // The list is shown only after the server reply arrives, through
                    // RefreshAndShowDailyDungeon.
                    RefreshAndShowDailyDungeon();
                }
                break;

            case UIWorldMap.OpenModes.OpenEventBoss:
                {
                    _curCategory = LevelManager.Categorys.BossEvent;
                    RefreshAndShowBossEvent();
                }
                break;

            case UIWorldMap.OpenModes.OpenAsyncPvp:
                {
                    _curCategory = LevelManager.Categorys.PVPAsync;
                    // Opens the PvP intro node; the world map itself builds no list in this mode.
                    Singleton<CommonDataManager>.Instance.OpenUIPvPIntro();
                }
                break;
        }

        // Because the remapping above sets CurrentGameCategorys to PlayerStory whenever the mode
        // stays Default, this branch turns on whether CurrentChapterId was left set by Fight.
        if (_currentOpenMode == OpenModes.Default&& _curCategory == LevelManager.Categorys.PlayerStory)
        {
            if (!string.IsNullOrEmpty(LevelManager.Instance.CurrentChapterId) &&
                (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PlayerStory ||
                 LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.RandomMission))
            {
                GoToTargetChapterTab(LevelManager.Instance.CurrentChapterId);
                // Consumes the stored chapter id so later opens fall back to the last chapter.
                LevelManager.Instance.CurrentChapterId = string.Empty;
            }
            else
            {
                UpdateRefreshButtonAndPage();

                // Goes to the last unlocked chapter: with five chapters the target index is 4; the
                // clamp inside keeps it in range with zero chapters.
                GoToTargetChapterTab(_worldMapItemList.Count-1);
            }
        }
        
        // Lets other code turn the current chapter's fire effect on or off through UpdateFire;
        // removed in OnCloseNode.
        ManagerEventDispatcher.RegCommon("UIWORLDMAP_UPDATE_FIRE", UpdateFire);
    }

    public override void OnCloseNode()
    {
        // Closes a UIGotNewGear node that may sit on top before tearing down this node.
        UIManager.Instance.CloseTopNode("UIGotNewGear");
        ManagerEventDispatcher.UnRegCommon("UIWORLDMAP_UPDATE_FIRE", UpdateFire);

        _uiQuestScrollView.onDragStarted -= OnDragStart;
        _uiQuestCenterOnChild.onFinished = null;

        // Removes icon touch callbacks added for loot icons in the detail panel and the auto-fight
        // result list.
        UIUtils.RemoveIconTouchCallbacks(this);

        IAPManager.RefreshForVip -= UpdateRefreshButtonForVip;

        // Destroys every generated page, dot, dungeon and boss item so the next open rebuilds from
        // fresh data.
        ClearAllList();

        _uiAiBroMenu.OnFightCallBack = null;
        _uiAiBroMenu.OnBackCallBack = null;
        _uiAiBroMenu.OnCloseCallBack = null;

        // The loot drag handler is set only while the auto-fight result is shown.
        _autoFightLootsScrollView.onDragStarted = null;

        // Stopping by name works because ShowDailyDungeonNotReadyMessageBox starts the coroutine
        // by the same string name.
        StopCoroutine("UpdateDailyDungeonNotReadyMessageBox");

        // Drops the texture references; _bgTexture is reloaded on open, the other two when a
        // detail panel is filled.
        ReleaseTextures();
    }

    private void ReleaseTextures()
    {
        // Clears the three textures set on open and by OpenQuestDetailMenu.
        _bgTexture.mainTexture = null;
        _rankTexture.mainTexture = null;
        _kingdomBgTexture.mainTexture = null;
    }

    //NGUI events
    void Message_close_button()
    {
        // In the daily dungeon or boss event view, close goes back to the story chapters instead
        // of closing the node.
        if (_curCategory == LevelManager.Categorys.DailyDungeon || _curCategory == LevelManager.Categorys.BossEvent)
        {
            if (_curCategory == LevelManager.Categorys.DailyDungeon)
            {
                // The download HUD is only used by the daily view, so it is removed on leaving it.
                HideBundleDownloadUI();
            }

            _curCategory = LevelManager.Categorys.PlayerStory;
            SetFireEnable(true);
            RefreshList();
        }
        else
        {
            //Close current node and open down node
            Close();
   
            // Leaving the map reopens the town HUD and currency bar that this node replaces.
            UIManager.Instance.OpenTownhudUINode("WorldMap");
            UIManager.Instance.OpenCurrencyBar();
        }
    }

    void Message_quest_close_button()
    {
        // Undoes what OpenQuestDetailMenu set up: loot icons, panel, backdrop, next button and the
        // paused fire effect.
        ClearPossibleLootTable();

        _uiQuestDetial.SetActive(false);
        _subMenuBlockBg.SetActive(false);
        _questNextButton.isEnabled = true;

        SetFireEnable(true);

		// CurrentGameCategorys was set by OpenQuestDetailMenu, so this tutorial trigger fires only
		// after closing a story mission's detail.
		if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PlayerStory)
		{
			Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnCloseSelectStory);
		}
    }

    void Message_auto_fight_button()
    {
        // Checks run in order: full inventory, VIP level for auto combat, then stamina against the
        // mission's energy cost.
        if (PlayerAccountManager.Instance.accountInfo.IsInventoryFull())
        {
            UIMessageBoxManager.Instance.ShowInventoryFullMessageBox();
            return;
        }

        // The message box formats the required VIP level; pressing OK opens the VIP page at that
        // level.
        int requiredLevel = Singleton<VIPManager>.Instance.GetAutoCombatUnlockLevel();
        if (PlayerAccountManager.Instance.accountInfo.vip < requiredLevel)
        {
            string messageStr = string.Format(Localization.instance.Get("IDS_LEVEL_UP_VIP_AUTO_COMBAT"), requiredLevel);
            UIMessageBoxManager.Instance.ShowMessageBox(messageStr, null, MB_TYPE.MB_OKCANCEL,
                                                        (ID_BUTTON buttonID) =>
                                                        {
                                                            if (buttonID == ID_BUTTON.ID_OK)
                                                            {
                                                                UIVIP.OpenNodeToLevel(requiredLevel);
                                                            }                                                            
                                                        });

            return;
        }

		MissionDisplayData missionData = PlayerTaskManager.Instance.GetMissionDisplayData(_uiAiBroMenu.CurSelectMissionId);
		// Only the stamina check happens here; the server does the auto fight and returns the
		// rewards.
		if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.curCount >= missionData._energyCost)
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.AutoFightMission(_uiAiBroMenu.CurSelectStoryOrLikeThisId),
				                                 (BnMessage bnMessage) =>
				{
					Hashtable retData = null;
					if (bnMessage.IsMessageSuccess())
					{
                        retData = bnMessage.GetRecvPayloadHash();
                        // Items are parsed before Retrieve, and the changed-slot list is filled by
                        // ParseCgsResultForItem but not used further here.
                        Hashtable payload = retData["return_data"] as Hashtable;
                        List<int> listChangedSlots = null;
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(payload, ref listChangedSlots);
                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.Retrieve(payload);

                        // When the payload has no loot_items the cast yields null, which
                        // OpenAutoFightResult treats as an empty list.
                        ArrayList loot_items = payload["loot_items"] as ArrayList;
                        OpenAutoFightResult(loot_items);
					}
					else
					{
						int errorCode = bnMessage.ErrorCode;
						UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode);
					}
				},true);
		}
		else
		{
			// Stamina too low: opens the node that trades HC for energy.
			UIManager.Instance.OpenNodeOnTop("UIHC2Energy");
        }
	}

    void Message_fight_button()
    {
        // The mission's display data is read up front, and only the stamina-based categories use
        // it.
        MissionDisplayData missionData = PlayerTaskManager.Instance.GetMissionDisplayData(_uiAiBroMenu.CurSelectMissionId);
        switch (LevelManager.Instance.CurrentGameCategorys)
        {
            case LevelManager.Categorys.PlayerStory:
            case LevelManager.Categorys.RandomMission:
            case LevelManager.Categorys.DailyDungeon:
            case LevelManager.Categorys.TutorialMission:
                {
                    if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.curCount >= missionData._energyCost)
                    {
                        // Stops repeated taps from starting a second fight while the mission is
                        // being set up.
                        _questFightButtonObj.collider.enabled = false;
                        // AiBroMenuDoFightCallBack runs once the mission is set up and closes the
                        // detail panel and this node.
                        Fight(LevelManager.Instance.CurrentGameCategorys,
                              _uiAiBroMenu.CurSelectChapterId,
                              _uiAiBroMenu.CurSelectStoryOrLikeThisId,
                              _uiAiBroMenu.CurSelectMissionId,
                              string.Empty,
                              string.Empty, () => AiBroMenuDoFightCallBack());
                    }
                    else
                    {
                        UIManager.Instance.OpenNodeOnTop("UIHC2Energy");
                    }
                }
                break;

            case LevelManager.Categorys.BossEvent:
                {
                    PlayerEvent bossEvent = PlayerTaskManager.Instance.GetPlayerEvent(_uiAiBroMenu.CurSelectStoryOrLikeThisId);
                    // Boss fights spend bp against the event's _powerCost instead of stamina; when
                    // it is short the HC-to-BP node opens.
                    if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.bp.curCount >= bossEvent._powerCost)
                    {
                        Fight(LevelManager.Instance.CurrentGameCategorys,
                              _uiAiBroMenu.CurSelectChapterId,
                              _uiAiBroMenu.CurSelectStoryOrLikeThisId,
                              _uiAiBroMenu.CurSelectMissionId,
                              string.Empty,
                              string.Empty, () => AiBroMenuDoFightCallBack());
                    }
                    else
                    {
                        UIManager.Instance.OpenNodeOnTop("UIHC2BP");
                    }
                }
                break;
        }
    }

    void Message_story_button()
    {
    }

    void Message_challenge_button()
    {
        //check if it is on target level
        PlayerBasicDataList playerBasicDataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
        int pvp_unlock_level = (int)playerBasicDataList.GetPlayerBasicData("pvp_unlock_level").configVal;

        // The unlock level is read again from cached player data rather than from _pvpUnlockLevel.
        bool isOnTargetLevel = (PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= pvp_unlock_level);
        if (!isOnTargetLevel)
        {
            UIMessageBoxManager.Instance.ShowMessageBox(string.Format(Localization.instance.Get("IDS_UNLOCK_LEVEL"), pvp_unlock_level));
        }
        else
        {
            Singleton<CommonDataManager>.Instance.OpenUIPvPIntro();
        }
    }
	void Message_daily_button()
	{
        // Same level gate as the daily button's lock icon in RefreshList, read again from global
        // config.
        int dungeon_unlock_level = GlobalConfigManager.Instance.GetInt("unlock_daily_dungeon_level");

        if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.level < dungeon_unlock_level)
        {
            UIMessageBoxManager.Instance.ShowMessageBox(string.Format(Localization.instance.Get("IDS_UNLOCK_LEVEL"), dungeon_unlock_level));
            return;
        }

        // Fetches the dungeon list and switches the view to it when the reply comes back.
        RefreshAndShowDailyDungeon();
	}

    void Message_event_button()
    {
        if (_bossEvent_None)
        {
            return;
        }

        // Sends a navigation analytics event before showing the boss event list.
        PluginManager.Instance.TraceOnEvent("ENTERED_EVENT", "NAV", "ENTERED_EVENT", string.Empty, true, PluginManagerConst.MissionID, null, new string[] { "origin", "UIWorldMap", "destination", "BossEvent" });
        RefreshAndShowBossEvent();
    }

    void Message_leaderboard_button()
    {
        if (_bossEvent_None)
        {
            return;
        }

        // Safe to read eventId only because the guard above returned when there is no event.
        UIEventLeaderBoard.OpenNode(PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent.eventId);
    }

    void Message_achievement_button()
    {
        if (_bossEvent_None)
        {
            return;
        }

        // Open the achievement component in UIAchievment UI node
        UIAchievement.OpenNode(UIAchievement.AchievementType.EventBoss);
    }

    void Message_liveops_button()
    {
    }

	private void OnRefreshCGSReponse(BnMessage message)
	{
		if (message.IsMessageSuccess())
		{
			// Currency changes are traced before the account and role data are updated from the
			// same return data.
			Hashtable retData = message.GetRecvReturnData();
            PluginManager.Instance.TraceCurrencyEvents(retData, string.Empty, string.Empty, "refreshMission", "GAME", string.Empty, 0);

            PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(retData);
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.Retrieve(retData);
			
			// Each chapter page redraws its random story from the updated role data.
			foreach (UIWorldMapItem worldMapItem in _worldMapItemList)
			{
				worldMapItem.UpdateRandomStory();
			}

			Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnRefreshRareMission);
		}
		else
		{
			UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode);
		}
	}

    /// <summary>
    /// PvP setup is asynchronous; UIs close and the mission starts only in the callback after
    /// InitPvPMission completes.
    /// </summary>
    public static void PvPFight(string playerId, string roleTypeId, bool isRevenge, string pvpEventId)
    {
        PlayerTaskManager.Instance.InitPvPMission(playerId,
                                                  roleTypeId,
                                                  isRevenge, 
                                                  pvpEventId, 
                                                  () =>
                                                  {
                                                      UIManager.Instance.CloseAllUIs();
                                                      UIManager.Instance.CloseCurrencyBar();

                                                      PlayerTaskManager.Instance.StartMission();
                                                  });
    }

    /// <summary>
    /// Static so callers outside this node can start a mission; aiBroId and aiBroRoleType may be
    /// empty when no AiBro is chosen.
    /// </summary>
    public static void Fight(LevelManager.Categorys category, 
                             string chapterId, 
                             string storyOrLikeThisId, 
                             string missionId,
                             string aiBroId, 
                             string aiBroRoleType, 
                             System.Action onFightInit = null)
    {
        // A full inventory stops the fight before any mission is set up.
        if (PlayerAccountManager.Instance.accountInfo.IsInventoryFull())
        {
            UIMessageBoxManager.Instance.ShowInventoryFullMessageBox();
            return;
        }

        PlayerTaskManager.Instance.InitMission(category,
                                               chapterId,
                                               storyOrLikeThisId,
                                               missionId,
                                               aiBroId,
                                               aiBroRoleType,
                                               () =>
                                               {
                                                   // The optional callback runs before CloseAllUIs, so
                                                   // it can still close this node and its panels
                                                   // itself.
                                                   if (onFightInit != null)
                                                   {
                                                       onFightInit();
                                                   }

                                                   UIManager.Instance.CloseAllUIs();
                                                   UIManager.Instance.CloseCurrencyBar();

                                                   PlayerTaskManager.Instance.StartMission();

                                                   // Stores the ids after the mission starts; the next
                                                   // Default open of the map reads CurrentChapterId to
                                                   // scroll back to this chapter.
                                                   LevelManager.Instance.CurrentChapterId = chapterId;
                                                   LevelManager.Instance.CurrentStoryOrLikeThisId = storyOrLikeThisId;
                                                   LevelManager.Instance.CurrentMissionId = missionId;

                                                   // Uses the category already held by LevelManager,
                                                   // which OpenQuestDetailMenu set when the detail was
                                                   // opened.
                                                   Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.MissionStart,
                                                                                                      LevelManager.Instance.CurrentGameCategorys,
                                                                                                      storyOrLikeThisId);
                                               });
    }

	void Message_refresh_button()
    {
        // Takes the chapter at the current page index from PlayerTaskManager's chapter list and
        // reads its refresh price.
        PlayerChapter playerChapter = PlayerTaskManager.Instance.ChapterList[_curPageIndex];

        // The HC balance must cover the chapter's _refreshHc; otherwise a not-enough-money box is
        // shown instead of a request.
        if (PlayerAccountManager.Instance.accountInfo.HCCount >= playerChapter._refreshHc)
        {
            // The reply goes to OnRefreshCGSReponse, which redraws every page's random story.
            SydanoClient.Instance().SendBnMessage(CGSGenerator.RefreshRandomMission(playerChapter._id, false), OnRefreshCGSReponse, true);
        }
        else
        {
            UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true);
        }
    }

    void Message_left_button()
    {
        // Stops at the first page; selecting the dot moves the scroll view through
        // OnPageDotChange.
        if (_curPageIndex > 0)
        {
            GoToTargetChapterTab(_curPageIndex-1);
        }
    }

    void Message_right_button()
    {
        // May ask for index _pageCount, one past the last page; GoToTargetChapterTab clamps it, so
        // with 3 pages index 2 asks for 3 and stays on 2.
        if (_curPageIndex < _pageCount)
        {
            GoToTargetChapterTab(_curPageIndex + 1);
        }
    }

    void Message_quest_next_button()
    {
        // Plays the confirm sound before any of the checks below can stop the action.
        SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");

        if (PlayerAccountManager.Instance.accountInfo.IsInventoryFull())
        {
            UIMessageBoxManager.Instance.ShowInventoryFullMessageBox();
            return;
        }

        MissionDisplayData missionData = PlayerTaskManager.Instance.GetMissionDisplayData(_uiAiBroMenu.CurSelectMissionId);
        // Required power score is a hard block: below it, only a message box is shown.
        if (missionData._requestPs > PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore)
        {
            //Show message box
            UIMessageBoxManager.Instance.ShowPsNotHighEnoughMessageBox();
            return;
        }

        // Suggested power score only warns, and only once all normal tutorials are done;
        // ToBattleBtn in that box continues the same path.
        bool isNeedShowSuggestTip =
            Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial() &&
            missionData._suggestPs > PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore;

        if (isNeedShowSuggestTip)
        {
            _psNotReachSuggestMessageBox.SetActive(true);
            return;
        }

        // Blocks repeat taps while the AiBro list loads or the menu opens.
        _questNextButton.collider.enabled = false;

        //Download AiBro List
        if (LevelManager.Instance.AiBroListHashTable == null || LevelManager.Instance.AiBroListHashTable.Count == 0)
        {

            // The AiBro list is fetched once and cached on LevelManager; later presses reuse it
            // and open the menu at once.
            SydanoClient.Instance().SendBnMessage(CGSGenerator.GetAiBroList(),
            (BnMessage msg) => {
                Hashtable retData = null;
                if (msg.IsMessageSuccess())
                {
                    retData = msg.GetRecvPayloadHash();
                    LevelManager.Instance.AiBroListHashTable = retData["return_data"] as Hashtable;
                    _uiAiBroMenu.InitAndDelayShow();
                }
                else
                {
                    // The error box gets the message so the player can retry the same request.
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg);
                }
            }, true);
        }
        else
        {
            _uiAiBroMenu.InitAndDelayShow();
        }
    }

    void Message_UpgradeBtn()
    {
        // Each button of the suggestion box hides it before acting.
        _psNotReachSuggestMessageBox.SetActive(false);
        UIManager.Instance.OpenUINode("UICharUpdate");
    }

    void Message_GetgearBtn()
    {
        _psNotReachSuggestMessageBox.SetActive(false);
        UIManager.Instance.OpenUINode("UIGachaCoverPage");
    }

    void Message_CLOSEMsgBox()
    {
        _psNotReachSuggestMessageBox.SetActive(false);
    }

    void Message_ToBattleBtn()
    {
        _psNotReachSuggestMessageBox.SetActive(false);
        // Continues exactly as Message_quest_next_button does after its power-score checks,
        // ignoring the suggested score.
        _questNextButton.collider.enabled = false;

        //Download AiBro List
        if (LevelManager.Instance.AiBroListHashTable == null || LevelManager.Instance.AiBroListHashTable.Count == 0)
        {

            SydanoClient.Instance().SendBnMessage(CGSGenerator.GetAiBroList(),
            (BnMessage msg) =>
            {
                Hashtable retData = null;
                if (msg.IsMessageSuccess())
                {
                    retData = msg.GetRecvPayloadHash();
                    LevelManager.Instance.AiBroListHashTable = retData["return_data"] as Hashtable;
                    _uiAiBroMenu.InitAndDelayShow();
                }
                else
                {
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg);
                }
            }, true);
        }
        else
        {
            _uiAiBroMenu.InitAndDelayShow();
        }
    }

    void Message_auto_fight_back_button()
    {
        // Clears the drag handler that OpenAutoFightResult set, so stale drags do not reset the
        // clip baseline.
        _autoFightLootsScrollView.onDragStarted = null;

        // Removes the loot icons built for the result panel.
        UIUtils.ClearGirdList(_autoFightLootsGrid);
        _autoFightMenu.SetActive(false);
    }

    void Message_daily_buy_cd_button()
    {
        // Relies on _curTipsDailyId, set when the not-ready box was opened; without enough HC the
        // player is offered the shop through OnBuyMoreHCCallback.
        if (PlayerAccountManager.Instance.accountInfo.HCCount < _curTipsDailyId._cooldownHc)
        {
            UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, OnBuyMoreHCCallback);
            return;
        }

        // On success the dungeon list is fetched again so the bought cooldown shows, and the box
        // and backdrop are hidden.
        SydanoClient.Instance().SendBnMessage(CGSGenerator.DailyDungeonBuyCd(_curTipsDailyId._id),
        (BnMessage bnMessage) =>
        {
            Hashtable retData = null;
            if (bnMessage.IsMessageSuccess())
            {
                retData = bnMessage.GetRecvPayloadHash();

                Hashtable payload = retData["return_data"] as Hashtable;

                // Currency changes are traced from the payload before the account is updated from
                // it.
                PluginManager.Instance.TraceCurrencyEvents(payload, "DAILY_BUY_CD", "CD", "DAILY_BUY_CD", "CD");
                PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(payload);

                RefreshAndShowDailyDungeon();
                _subMenuBlockBg.SetActive(false);
                _dailyDungeonMessageboxNotReady.SetActive(false);
            }
            else
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode);
            }
        }, true);
    }

    void Message_daily_check_vip_button()
    {
        // Closes the limit box before opening the VIP node on top.
        _subMenuBlockBg.SetActive(false);
        _dailyDungeonMessageboxLimit.SetActive(false);

        UIManager.Instance.OpenNodeOnTop("UIVIP");
    }

    void Message_daily_limit_close_button()
    {
        _subMenuBlockBg.SetActive(false);
        _dailyDungeonMessageboxLimit.SetActive(false);
    }

    void Message_daily_not_ready_close_button()
    {
        _subMenuBlockBg.SetActive(false);
        _dailyDungeonMessageboxNotReady.SetActive(false);
        // Stops the countdown so it cannot close the box or update the label after it is gone.
        StopCoroutine("UpdateDailyDungeonNotReadyMessageBox");
    }

    void OnBuyMoreHCCallback(ID_BUTTON buttonId)
    {
        // Only OK opens the shop; any other button just dismisses the box.
        if (buttonId == ID_BUTTON.ID_OK)
        {
            UIManager.Instance.OpenNodeOnTop("UIIAP");
        }
    }

    void ClearPossibleLootTable()
    {
        // Unity destroys these at the end of the frame, not during the loop.
        foreach (Transform child in _uiQuestPossibleTable.transform)
        {
            Destroy(child.gameObject);
        }
    }

    private void ClearAllList()
    {
        // Resets the page count and dot list together, since RefreshPageDotList builds dots from
        // _pageCount.
        _pageCount = 0;
        UIUtils.ClearGirdList(_pageControlGrid);
        _worldMapPageDotList.Clear();

        // Both scroll views are turned on for the clears and turned off again afterwards;
        // RefreshList then turns on only the one its category uses.
        _uiQuestScrollView.gameObject.SetActive(true);
        _dailyDungeonScrollView.gameObject.SetActive(true);

        UIUtils.ClearGirdList(_uiQuestGrid);
        _worldMapItemList.Clear();

        UIUtils.ClearGirdList(_dailyDungeonGrid);

        _uiQuestScrollView.gameObject.SetActive(false);
        _dailyDungeonScrollView.gameObject.SetActive(false);

        _bossEvent_Root.SetActive(false);
        UIUtils.ClearGirdList(_bossEvent_Grid);

        // The refresh button starts hidden after every rebuild.
        _refreshButtonObj.SetActive(false);
    }

    /// <summary>
    /// Before the tutorials are complete, only the story list is reachable; the mode buttons stay
    /// hidden.
    /// </summary>
    private void RefreshList()
    {
        //NGUI Function
        if (Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial())
        {
            // The daily dungeon button shows only on the story view; when its unlock_tip child
            // exists, its label is greyed and its lock shown below the unlock level.
            _dailyDungeonButtonObj.SetActive(_curCategory == LevelManager.Categorys.PlayerStory);
            Transform unlockTip = _dailyDungeonButtonObj.transform.FindChild("unlock_tip");
            
            if (unlockTip != null)
            {
                bool isOnTargetLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= _dailyDungeonUnlockLevel;

                _dailyDungeonButtonObj.transform.FindChild("Label").GetComponent<UILabel>().color = isOnTargetLevel ? UIUtils.normalTextColor : UIUtils.grayTextColor;
                _dailyDungeonButtonObj.transform.FindChild("lock_sprite").GetComponent<UISprite>().enabled = !isOnTargetLevel;
            }

            _dailyDungeonTitle.SetActive(_curCategory == LevelManager.Categorys.DailyDungeon);

            // The event button shows on the story view only when a boss event exists; the label
            // color and lock icon follow the same condition.
            _eventButtonObj.SetActive(!_bossEvent_None && _curCategory == LevelManager.Categorys.PlayerStory);
            _eventButtonObj.transform.FindChild("Label").GetComponent<UILabel>().color = !_bossEvent_None &&_curCategory == LevelManager.Categorys.PlayerStory? UIUtils.normalTextColor : UIUtils.grayTextColor;
            _eventButtonObj.transform.FindChild("lock_sprite").GetComponent<UISprite>().enabled =(_bossEvent_None || _curCategory != LevelManager.Categorys.PlayerStory);
			// The event button's unlock tip is always hidden.
			unlockTip = _eventButtonObj.transform.FindChild("unlock_tip");
			if (unlockTip != null)
			{
				unlockTip.gameObject.SetActive(false);
			}

            // The challenge button follows the PvP unlock level the same way the daily button
            // follows its own.
            _challengeButtonObj.SetActive(Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial() && _curCategory == LevelManager.Categorys.PlayerStory);
            unlockTip = _challengeButtonObj.transform.FindChild("unlock_tip");
            if (unlockTip != null)
            {
                PlayerBasicDataList playerBasicDataList = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
                int pvp_unlock_level = (int)playerBasicDataList.GetPlayerBasicData("pvp_unlock_level").configVal;
                bool isOnTargetLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= pvp_unlock_level;

                _challengeButtonObj.transform.FindChild("Label").GetComponent<UILabel>().color = isOnTargetLevel ? UIUtils.normalTextColor : UIUtils.grayTextColor;
                _challengeButtonObj.transform.FindChild("lock_sprite").GetComponent<UISprite>().enabled = !isOnTargetLevel;
            }
        }
        else
        {
            _dailyDungeonButtonObj.SetActive(false);
            _dailyDungeonTitle.SetActive(false);
            _eventButtonObj.SetActive(false);
            _challengeButtonObj.SetActive(false);
        }

        // The story view uses the full background texture and every other view uses the second
        // sprite.
        _bgTexture.enabled = _curCategory == LevelManager.Categorys.PlayerStory;
        _bg2Sprite.enabled = _curCategory != LevelManager.Categorys.PlayerStory;

        // Every case rebuilds from scratch, so nothing from the previous view survives.
        ClearAllList();
        switch (_curCategory)
        {
            case LevelManager.Categorys.PlayerStory:
                {
                    UICurrencyBar.Instance.ShowStamina();

                    _uiQuestScrollView.gameObject.SetActive(true);
                    UIRoot uiroot = _uiQuestScrollView.GetComponent<UIPanel>().root;
                    // Screen size times the root's pixel adjustment gives the size in UI units, so
                    // each grid cell and each chapter page fills one screen.
                    Vector2 viewPortSize = NGUITools.screenSize * uiroot.pixelSizeAdjustment;
                    _uiQuestGrid.cellWidth = (int)viewPortSize.x;
                    _uiQuestGrid.cellHeight = (int)viewPortSize.y;

                    List<PlayerChapter> list = PlayerTaskManager.Instance.ChapterList;
                    // Sorts chapters by ascending _order; the subtraction comparer gives a
                    // negative result when x comes first.
                    list.Sort((PlayerChapter x, PlayerChapter y) =>
                    {
                        return x._order - y._order;
                    });
                    foreach (PlayerChapter playerChapter in list)
                    {
                        //Get the chapter info
                        List<PlayerStory> listPlayerStory = PlayerTaskManager.Instance.GetListByChapter<PlayerStory>(playerChapter._order - 1);
                        //Check if locked
                        bool isLocked = true;

                        // A chapter is shown only when at least one story is not Locked; a chapter
                        // with no stories stays locked and is skipped.
                        foreach (PlayerStory playerStory in listPlayerStory)
                        {
                            if (playerStory._state != PlayerStory.States.Locked)
                            {
                                isLocked = false;
                                break;
                            }
                        }
                        //Skip locked chapters
                        if (isLocked)
                        {
                            continue;
                        }

                        // Each chapter names its own page prefab, loaded by path.
                        GameObject worldMapItemPrefab = EWDataManager.Instance.LoadData(playerChapter._prefabPath) as GameObject;
                        GameObject mapItemObject = NGUITools.AddChild(_uiQuestGrid.gameObject, worldMapItemPrefab);
                        UIWorldMapItem worldMapItem = mapItemObject.GetComponent<UIWorldMapItem>();
                        // Gives the page a callback so it can refresh the page dot and the refresh
                        // button itself.
                        worldMapItem.Init(this, playerChapter, listPlayerStory, UpdateRefreshButtonAndPage);
                        _worldMapItemList.Add(worldMapItem);

                        // Counts only the pages actually added, so locked chapters get no dot.
                        ++_pageCount;
                    }

                    // Dots are built after the pages so their count matches the pages added.
                    RefreshPageDotList();

                    // Resets scroll position and lays out the pages before centering on one.
                    _uiQuestScrollView.ResetPosition();
                    _uiQuestGrid.Reposition();

                    _uiQuestCenterOnChild.Recenter();
                    UpdateRefreshButtonForVip();
                }
                break;

            case LevelManager.Categorys.DailyDungeon:
                {
                    UICurrencyBar.Instance.ShowStamina();

                    _dailyDungeonScrollView.gameObject.SetActive(true);

                    // Needs _dailyDungeonHt loaded; each entry gives the dungeon id to look up and
                    // the server hashtable passed to the item.
                    foreach (DictionaryEntry entry in _dailyDungeonHt)
                    {
                        string id = entry.Key.ToString();
                        Hashtable ht = entry.Value as Hashtable;

                        PlayerDailyDungeon playerDailyDungeon = PlayerTaskManager.Instance.GetPlayerDailyDungeon(id);
                        GameObject dailyDungeonItemPrefab = EWDataManager.Instance.LoadData(playerDailyDungeon._prefabPath) as GameObject;
                        GameObject mapItemObject = NGUITools.AddChild(_dailyDungeonGrid.gameObject, dailyDungeonItemPrefab);

                        DailyDungeonItem dailyDungeonItem = mapItemObject.GetComponent<DailyDungeonItem>();
                        dailyDungeonItem.Init(this, playerDailyDungeon, ht);
                    }

                    _dailyDungeonScrollView.ResetPosition();
                    _dailyDungeonGrid.Reposition();

                    // Daily dungeons have no refresh button.
                    _refreshButtonObj.SetActive(false);
                }
                break;

            case LevelManager.Categorys.BossEvent:
                {
                    // Boss fights spend bp, so the currency bar shows bp instead of stamina.
                    UICurrencyBar.Instance.ShowBp();

                    _bossEvent_Root.SetActive(true);

                    UpdateAchievementCountLabel();

                    // This branch reads bossEvent without a null check; it is reached through the
                    // event button and the boss open mode.
                    RoleInfo.BossEvent bossEvent = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent;

                    List<PlayerEvent> events = PlayerTaskManager.Instance.GetPlayerEventsByEventID(bossEvent.eventId);
                    // Sorted by ascending _order, the same way as chapters.
                    events.Sort((PlayerEvent x, PlayerEvent y) => { return x._order - y._order; });

                    for (int i = 0; i < events.Count; i++ )
                    {
                        GameObject prefab = EWDataManager.Instance.LoadData("Assets/UI/ChapterNodes/UIBossEventItem.prefab") as GameObject;
                        GameObject objItem = NGUITools.AddChild(_bossEvent_Grid.gameObject, prefab);
                        UIBossEventItem bossEventTab = objItem.GetComponent<UIBossEventItem>();

                        PlayerEvent playerEvent = events[i];

                        UIBossEventItem.BossEventItemStates state;
                        // After the event ends every boss shows as overdue; while it runs a boss
                        // is unlocked only when bossList contains its id, otherwise locked.
                        if (!_bossEvent_OnGoing)
                        {
                            state = UIBossEventItem.BossEventItemStates.overdue;
                        }
                        else
                        {
                            state = UIBossEventItem.BossEventItemStates.locked;
                            if (bossEvent.bossList.ContainsKey(playerEvent._id))
                            {
                                state = UIBossEventItem.BossEventItemStates.unlocked;
                            }
                        }

                        bossEventTab.Init(this, playerEvent, state);
                    }

                    _bossEvent_ScrollView.ResetPosition();
                    _bossEvent_Grid.Reposition();

                    break;
                };
        }

        // Tutorial conditions are checked with the category just built.
        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenWorldMap,_curCategory);
    }

    private void RefreshPageDotList()
    {
        // One prefab is loaded and reused for every dot.
        GameObject worldMapPageDotPrefab = EWDataManager.Instance.LoadData(_pageDotPrefabPath) as GameObject;

        for (int i = 0; i < _pageCount; ++i)
        {
            GameObject worldMapPageDot = NGUITools.AddChild(_pageControlGrid.gameObject, worldMapPageDotPrefab);
            // The dot's index is stored in its name and parsed back in OnPageDotChange.
            worldMapPageDot.name = i.ToString();
            UIToggle toggle = worldMapPageDot.GetComponent<UIToggle>();
            // Runs the toggle's Start through SendMessage at once instead of waiting for Unity to
            // call it.
            toggle.SendMessage("Start");
            _worldMapPageDotList.Add(toggle);
            // The delegate calls OnPageDotChange by name, with its first parameter bound to this
            // toggle so the handler knows which dot changed.
            EventDelegate aaa = new EventDelegate(this, "OnPageDotChange");
            aaa.parameters[0].obj = toggle;
            toggle.onChange.Add(aaa);
        }

        // Lays the new dots out in a row.
        _pageControlGrid.Reposition();
    }

    private void OnPageDotChange(UIToggle toggle)
    {
        // Acts only on the dot being turned on and ignores the one being turned off.
        if (toggle.value)
        {
            int value = int.Parse(toggle.gameObject.name);
            // Clamps the parsed index to the page list: with 4 pages a dot named 6 gives index 3.
            _curPageIndex = Mathf.Clamp(value, 0, _worldMapItemList.Count-1);

            _uiQuestCenterOnChild.CenterOn(_worldMapItemList[_curPageIndex].transform);
        }
    }

    void UpdateAchievementCountLabel()
    {
        // The badge shows only for a positive count of available event achievements.
        int achievementCount = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetAvailableBossEventAchievement();
        if (achievementCount > 0)
        {
            _bossEvent_AchievementCountLabel.gameObject.SetActive(true);
            _bossEvent_AchievementCountLabel.text = achievementCount.ToString();
        }
        else
        {
            _bossEvent_AchievementCountLabel.gameObject.SetActive(false);
        }
    }

    public void UpdateRefreshButtonForVip()
    {
        // Re-fetches the daily dungeon list only when this node is active, the daily view is
        // selected and its scroll view is shown.
        if (gameObject.activeSelf && _curCategory == LevelManager.Categorys.DailyDungeon && _dailyDungeonScrollView.gameObject.activeSelf)
        {
            RefreshAndShowDailyDungeon();
        }
    }

    public void OpenQuestDetailMenu(LevelManager.Categorys category, string chapterId, string storyOrLikeThisId, string missionId)
    {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");

		// Stores the category on LevelManager, which the fight handler and quest close later read.
		LevelManager.Instance.CurrentGameCategorys = category;

        // Pauses the current page's fire effect while the panel is open;
        // Message_quest_close_button turns it back on.
        SetFireEnable(false);

        _subMenuBlockBg.SetActive(true);

        MissionDisplayData mData = PlayerTaskManager.Instance.GetMissionDisplayData(missionId);

        _uiQuestDetial.SetActive(true);
        _questNameLabel.text = Localization.instance.Get(mData._nameId);

        // The detail background comes from the mission data; ReleaseTextures clears it on close.
        _kingdomBgTexture.mainTexture = (EWDataManager.Instance.LoadData(mData._introMenuBgPath) as Texture2D);

        _questDescriptionLabel.text = Localization.instance.Get(mData._descriptionIDS);

		ClearPossibleLootTable();
		// The loot title shows only when the mission lists loot.
		_questLootsTitleLabel.gameObject.SetActive(mData._lootList.Count > 0);

		if( mData._lootList.Count > 0 )
		{
	        GameObject questRewardItemObject = EWDataManager.Instance.LoadData(_questRewardItemPrefabPath) as GameObject;

            int lootRewardCount = 0;
	        // Counts every entry, matching or not, and stops after the fifth: with eight entries,
	        // of which only the 2nd and 6th match, just the 2nd is shown.
	        foreach (var item in mData._lootList)
	        {
                // Check If Valid on Current Player
                if (UIUtils.CheckRewardItemMatchRole(item))
                {
                    GameObject gameObject = NGUITools.AddChild(_uiQuestPossibleTable.gameObject, questRewardItemObject);
                    // Tapping a loot icon shows item info; OnCloseNode removes these callbacks.
                    UIUtils.AddItemIconTouchCallbak(gameObject, item._itemID, this, -1, 0.3f);
                    UIQuestItem questItem = gameObject.GetComponent<UIQuestItem>();
                    questItem.Init(item);
                }

                if(++lootRewardCount > 4)
                {
                    break;
                }
			}

			_uiQuestPossibleTable.Reposition();
		}

        // Only a daily dungeon with a current bonus from LiveOpsManager changes a multiplier: Sc
        // dungeons scale SC and Exp dungeons scale EXP.
        float scMultiplier = 1f;
        float expMultiplier = 1f;

        PlayerDailyDungeon playerDailyDungeon = PlayerTaskManager.Instance.GetPlayerDailyDungeon(storyOrLikeThisId);
        if (playerDailyDungeon != null)
        {
            DailyDungeonBonusData data = LiveOpsManager.Instance.GetCurDailyDungeonDataByDungeonType(playerDailyDungeon._type);
            if (data != null)
            {
                switch (playerDailyDungeon._type)
                {
                    case PlayerDailyDungeon.DungeonTypes.Sc:
                        scMultiplier = data._scMultiplier;
                        break;
                    case PlayerDailyDungeon.DungeonTypes.Exp:
                        expMultiplier = data._expMultiplier;
                        break;
                }
            }
        }

        // With _exp 100 and an EXP multiplier of 1.5 the label reads 150; HC and energy are never
        // scaled.
        _questRewardExp.text = mData._exp*expMultiplier + " ";
        _questRewardExp.gameObject.SetActive(mData._exp > 0);
        _questRewardExpIcon.gameObject.SetActive(mData._exp > 0);
        _questRewardHc.text = mData._hc + " ";
        _questRewardHc.gameObject.SetActive(mData._hc > 0);
        _questRewardHcIcon.gameObject.SetActive(mData._hc > 0);
        _questRewardSc.text = mData._sc * scMultiplier + " ";
        _questRewardSc.gameObject.SetActive(mData._sc > 0);
        _questRewardScIcon.gameObject.SetActive(mData._sc > 0);
        _questRewardEnergy.text = mData._energy + " ";
        _questRewardEnergy.gameObject.SetActive(mData._energy > 0);
        _questRewardEnergyIcon.gameObject.SetActive(mData._energy > 0);

        // Story, random, daily and tutorial missions show a stamina cost, and boss events show the
        // event's bp cost.
        switch (category)
        {
            case LevelManager.Categorys.PlayerStory:
            case LevelManager.Categorys.RandomMission:
            case LevelManager.Categorys.DailyDungeon:
            case LevelManager.Categorys.TutorialMission:
                _questFightStaminaCost.SetActive(true);
                _questFightBpCost.SetActive(false);

                //The first page
                _autoFightEnergyLabel.text = mData._energyCost.ToString();
                //The second page
                _questNextEnergyLabel.text = mData._energyCost.ToString();
                break;

            case LevelManager.Categorys.BossEvent:
                {
                    _questFightStaminaCost.SetActive(false);
                    _questFightBpCost.SetActive(true);

                    PlayerEvent bossEvent = PlayerTaskManager.Instance.GetPlayerEvent(storyOrLikeThisId);
                    _questFightBpLabel.text = bossEvent._powerCost.ToString();
                }
                break;
        }

        // Both labels read current/target, for example 1200/1500.
        int totalPS = PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore;
        string gsString = string.Format("{0}/{1}", 
                                        totalPS, 
                                        mData._requestPs);

        _requestedGsLabel.text = string.Format(Localization.instance.Get("IDS_LEVEL_REQUESTED_PS"), gsString);
        // Orange when the required score is met, red when it is not; the suggested label keeps its
        // color.
        if (totalPS >= mData._requestPs)
        {
            _requestedGsLabel.color = new Color32(255, 155, 000, 255);
        }
        else
        {
            _requestedGsLabel.color = Color.red;
        }

        string suggestString = string.Format("{0}/{1}",
                                        totalPS,
                                        mData._suggestPs);

        _suggestGsLabel.text = string.Format(Localization.instance.Get("IDS_LEVEL_SUGGEST"), suggestString);

        // Auto fight and the rank badge need a rated story: a state of at least RatingC that is
        // not Unknow.
        PlayerStory playerStory = PlayerTaskManager.Instance.GetPlayerStory(storyOrLikeThisId);

        //Check auto fight is available
        if (playerStory != null && playerStory._state >= PlayerStory.States.RatingC &&
            playerStory._state != PlayerStory.States.Unknow)
        {
            // Auto fight is offered only from RatingS upward.
            _autoFightButtonObj.SetActive(playerStory._state >= PlayerStory.States.RatingS);

            _rankTexture.gameObject.SetActive(true);
            // Distance above RatingC, counted back from the end of _ratingTextures: RatingC gives
            // 0 and the last texture, and the next state gives 1 and the one before it.
            int rantingIndex = playerStory._state - PlayerStory.States.RatingC;
            _rankTexture.mainTexture = (EWDataManager.Instance.LoadData(_ratingTextures[_ratingTextures.Length - 1 - rantingIndex]) as Texture2D);
        }
        else
        {
            _rankTexture.gameObject.SetActive(false);
            _autoFightButtonObj.SetActive(false);
        }

        // Story and random missions go through the next button and the AiBro menu; other
        // categories fight directly from the panel.
        bool isShowNextButton = category == LevelManager.Categorys.PlayerStory || category == LevelManager.Categorys.RandomMission;
        _questNextButton.gameObject.SetActive(isShowNextButton);
        _questFightButtonObj.SetActive(!isShowNextButton);
        if (!isShowNextButton)
        {
            _questFightButtonObj.GetComponent<UIButton>().isEnabled = true;
            _questFightEnergyLabel.text = mData._energyCost.ToString();
        }

        TweenPosition tweenPosition = _uiQuestDetial.GetComponent<TweenPosition>();
        // Snaps the panel's tween to its start so it opens in place.
        tweenPosition.Sample(0f, true);

        // The menu is reset before the ids are set, so the new selection is not cleared.
        _uiAiBroMenu.Reset();
        //First Set up the infos
        _uiAiBroMenu.CurSelectChapterId = chapterId;
        _uiAiBroMenu.CurSelectStoryOrLikeThisId = storyOrLikeThisId;
        _uiAiBroMenu.CurSelectMissionId = missionId;

        // The callbacks are set on every open; OnCloseNode clears the fight, back and close ones.
        _uiAiBroMenu.OnFightCallBack = () => AiBroMenuDoFightCallBack();
        _uiAiBroMenu.OnShowCallBack = () => AiBroMenuShowCallBack();
        _uiAiBroMenu.OnBackCallBack = () => AiBroMenuBackCallBack();
        _uiAiBroMenu.OnCloseCallBack = () => AiBroMenuCloseCallBack();
    }

    private void GoToTargetQuestTab(string storyId)
    {
        // Moves to the story's chapter page, which the tutorial helpers then index with
        // _curPageIndex.
        PlayerStory playerStory = PlayerTaskManager.Instance.GetPlayerStory(storyId);
        GoToTargetChapterTab(playerStory._chapterID);
    }

    private void GoToTargetChapterTab(string chapterId)
    {
        // Linear search by chapter id; an id with no shown page, such as a locked chapter's,
        // leaves the page unchanged.
        for (int index = 0; index < _worldMapItemList.Count; ++index)
        {
            if (_worldMapItemList[index].PlayerChapterData._id == chapterId)
            {
                GoToTargetChapterTab(index);
                break;
            }
        }
    }

    private void GoToTargetChapterTab(int targetIndex)
    {
        // Clamps to the dot range, and setting the dot on moves the view through OnPageDotChange.
        int index = Mathf.Clamp(targetIndex, 0, _worldMapPageDotList.Count-1); 
        _worldMapPageDotList[index].value = true;
    }

    private void UpdateRefreshButtonAndPage()
    {
        UpdateRefreshButtonForVip();
        // Turns on the dot whose child index equals the current page, which keeps the dots in step
        // with swiping.
        _pageControlGrid.transform.GetChild(_curPageIndex).GetComponent<UIToggle>().value = true;
    }

    void OnCenterFinished()
    {
        // Undoes OnDragStart: re-enables the refresh button and fades it back to full alpha.
        _refreshButtonObj.GetComponent<UIButton>().enabled = true;

        TweenAlpha.Begin(_refreshButtonObj, 0.5f, 1);

        // Takes the new page index from the page the scroll view centered on.
        _curPageIndex = _worldMapItemList.IndexOf(_uiQuestCenterOnChild.centeredObject.GetComponent<UIWorldMapItem>());
        UpdateRefreshButtonAndPage();
    }

    void OnCenterCallback(GameObject centeredObject)
    {
        // Skips the update when the centered page has not changed.
        int newIndex = _worldMapItemList.IndexOf(centeredObject.GetComponent<UIWorldMapItem>());
        if (_curPageIndex == newIndex)
        {
            return;
        }

        _refreshButtonObj.GetComponent<UIButton>().enabled = true;

        TweenAlpha.Begin(_refreshButtonObj, 0.5f, 1);

        _curPageIndex = newIndex;
        UpdateRefreshButtonAndPage();
        
    }

    void OnDragStart()
    {
        // Disables the refresh button and fades it to 0.2 alpha during a swipe; centering brings
        // it back.
        _refreshButtonObj.GetComponent<UIButton>().enabled = false;

        TweenAlpha.Begin(_refreshButtonObj, 0.5f, 0.2f);
    }

    void AiBroMenuDoFightCallBack()
    {
        // Closes the detail first so fire and buttons are restored, then closes this node.
        Message_quest_close_button();
        Close();
    }

    void AiBroMenuBackCallBack()
    {
        // Re-enables the next button and slides the detail panel back.
        _questNextButton.isEnabled = true;

        TweenPosition tweenPosition = _uiQuestDetial.GetComponent<TweenPosition>();
        tweenPosition.PlayReverse();
    }

    void AiBroMenuCloseCallBack()
    {
        Message_quest_close_button();
    }

    void AiBroMenuShowCallBack()
    {
        TweenPosition tweenPosition = _uiQuestDetial.GetComponent<TweenPosition>();

        // A forward tween is rewound first so PlayForward replays from the start instead of doing
        // nothing.
        if (tweenPosition.direction == AnimationOrTween.Direction.Forward)
        {
            tweenPosition.ResetToBeginning();
        }

        tweenPosition.Sample(0f, true);
        tweenPosition.PlayForward();
    }

    private void OpenAutoFightResult(ArrayList lootItems)
    {
        // A missing loot list is treated as empty, which shows the empty label.
        if (lootItems == null)
        {
            lootItems = new ArrayList();
        }

        // Pauses the page fire effect while the result is shown.
        SetFireEnable(false);

        _autoFightMenu.SetActive(true);

        MissionDisplayData mData = PlayerTaskManager.Instance.GetMissionDisplayData(_uiAiBroMenu.CurSelectMissionId);

        //Add reward to ui
        _autoFightRewardExp.text = mData._exp.ToString();
        // Each reward row is hidden through its parent when its value is zero; values are shown
        // without daily dungeon multipliers.
        _autoFightRewardExp.transform.parent.gameObject.SetActive( mData._exp > 0);

        _autoFightRewardHc.text = mData._hc.ToString();
        _autoFightRewardHc.transform.parent.gameObject.SetActive(mData._hc > 0);

        _autoFightRewardSc.text = mData._sc.ToString();
        _autoFightRewardSc.transform.parent.gameObject.SetActive(mData._sc > 0);

        _autoFightRewardEnergy.text = mData._energy.ToString();
        _autoFightRewardEnergy.transform.parent.gameObject.SetActive(mData._energy > 0);

        //Add loot items
        _lootsEmptyLabel.gameObject.SetActive(lootItems.Count == 0);

        // Clears icons left by a previous result before building new ones.
        UIUtils.ClearGirdList(_autoFightLootsGrid);

        // Records the starting clip offset that OnAutoFightResultPanelClippingMoved compares
        // against.
        _autoFightLootsScrollView.GetComponent<UIPanel>().onClipMove = OnAutoFightResultPanelClippingMoved;
        _autoFightLootsPanelClipOffset = _autoFightLootsScrollView.GetComponent<UIPanel>().clipOffset;

        if (lootItems.Count > 0)
        {
            // Item details are looked up by slot in a new InventoryStorage created for this list.
            InventoryStorage fakeStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
            GameObject lootItemPrefab = EWDataManager.Instance.LoadData(_autoFightLootItemPrefabPath) as GameObject;

            foreach (Hashtable lootItem in lootItems)
            {
                // Each loot entry gives the slot as item_pos and a count, both parsed from their
                // string form.
                int itemPos = int.Parse(lootItem["item_pos"].ToString());
                int itemCount = int.Parse(lootItem["count"].ToString());

                GameObject lootItemObject = NGUITools.AddChild(_autoFightLootsGrid.gameObject, lootItemPrefab);
                Transform lootItemTransform = lootItemObject.transform;

                InventoryItem fakeItem = fakeStorage.GetItemWithSlot(itemPos);

                UIUtils.AddItemIconTouchCallbak(lootItemTransform.gameObject, fakeItem.itemID, this, fakeItem.slot, 0.5f);

                // Fills the prefab's children by name; any child not handled is hidden.
                foreach (Transform child in lootItemTransform)
                {
                    if (child.name == "Icon")
                    {
                        Texture itemTexture = EWDataManager.Instance.LoadData(fakeItem.iconName) as Texture;
                        UITexture texture = child.GetComponent<UITexture>();
                        texture.mainTexture = itemTexture;
                    }
                    else if (child.name == "ExtraSprite")
                    {
                        UISprite sprite = child.GetComponent<UISprite>();
                        sprite.spriteName = fakeItem.grooveIconName;
                    }
                    else if (child.name == "Background")
                    {
                        UISprite sprite = child.GetComponent<UISprite>();
                        sprite.spriteName = UIUtils.GetItemBgSpriteName(fakeItem.rareLevel);
                    }
                    else if (fakeItem.itemType == RoleInfo.ItemTypes.Gear && child.name == "GSCompare")
                    {
                        UILabel compare = child.GetComponent<UILabel>();

                        // Compares the gear's power score with the item in the same equipped part,
                        // or with 0 when that part is empty.
                        InventoryItemGear fakeItemGear = fakeItem as InventoryItemGear;
                        //Check if the gear type in the set
                        if (fakeStorage.GetEqiupedItem(fakeItem.itemPart) != null)
                        {
                            compare.text = UIUtils.GetCompareString(fakeStorage.GetEqiupedItem(fakeItem.itemPart).PowerScore, 
                                                                    fakeItemGear.PowerScore, 
                                                                    false,
                                                                    string.Empty);
                        }
                        else
                        {
                            compare.text = UIUtils.GetCompareString(0,
                                                                    fakeItemGear.PowerScore,
                                                                    false,
                                                                    string.Empty);
                        }
                    }
                    else if (itemCount > 1 && child.name == "ItemCount")
                    {
                        UILabel countLabel = child.GetComponent<UILabel>();
                        countLabel.text = itemCount.ToString();
                    }
                    else
                    {
                        // Also hides ItemCount when the count is 1 and GSCompare for items that
                        // are not gear.
                        child.gameObject.SetActive(false);
                    }
                }
            }
            _autoFightLootsGrid.Reposition();
            _autoFightLootsScrollView.ResetPosition();
            // The drag handler is set only when there are items to scroll.
            _autoFightLootsScrollView.onDragStarted = OnAutoFightResultLootsDragStart;
        }
    }

    private void SetFireEnable(bool isEnalbe)
    {
        // Does nothing with no pages or an index past the end.
        if (_worldMapItemList.Count > 0 && _curPageIndex < _worldMapItemList.Count)
        {
            _worldMapItemList[_curPageIndex].SetFireEnable(isEnalbe);
        }
    }

    private object[] UpdateFire(params object[] options)
    {
        // options[0] must be a bool; the handler returns null.
        bool isEnalbe = (bool)options[0];
        SetFireEnable(isEnalbe);
        return null;
    }

    void OnAutoFightResultPanelClippingMoved(UIPanel panel)
    {
        Vector2 newOffset = panel.clipOffset;

        // A squared distance above 100 means the list moved more than 10 UI units from the
        // baseline, which dismisses open tips.
        if ((newOffset - _autoFightLootsPanelClipOffset).sqrMagnitude > 100)
        {
            Singleton<GeneralTipsManager>.Instance.GlobalRelease();
        }
    }

    void OnAutoFightResultLootsDragStart()
    {
        // Moves the baseline to where this drag starts, so only movement within one drag counts.
        _autoFightLootsPanelClipOffset = _autoFightLootsScrollView.GetComponent<UIPanel>().clipOffset;
    }

    private void RefreshAndShowDailyDungeon()
    {
        // Fetch first, then switch _curCategory and rebuild once the data has arrived.
        RefreshDailyDungeon(() => ShowDailyDungeon());
    }

    public void RefreshDailyDungeon(System.Action callback = null)
    {
        // On success the hashtable is replaced and the callback runs; on failure the old data
        // stays and the callback is skipped.
        SydanoClient.Instance().SendBnMessage(CGSGenerator.GetDailyDungeonList(),
        (BnMessage msg) =>
        {
            Hashtable retData = null;
            if (msg.IsMessageSuccess())
            {
                retData = msg.GetRecvPayloadHash();
                _dailyDungeonHt = retData["return_data"] as Hashtable;
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode);
            }
        }, true);
    }

    private void ShowDailyDungeon()
    {
        // The category is set only here, after data exists, so RefreshList never walks an unloaded
        // dungeon list.
        _curCategory = LevelManager.Categorys.DailyDungeon;
        RefreshList();
    }

    public void ShowDailyDungeonLimitMessageBox(PlayerDailyDungeon pdd)
    {
        // Only shows the limit box and backdrop.
        _subMenuBlockBg.SetActive(true);
        _dailyDungeonMessageboxLimit.SetActive(true);
    }

    public void ShowDailyDungeonNotReadyMessageBox(PlayerDailyDungeon pdd, System.DateTime coolDownEndTime)
    {
        // Stores the dungeon and end time that the countdown and buy-cooldown handler use.
        _curTipsDailyId = pdd;
        _curTipsDailyEndTime = coolDownEndTime;

        _subMenuBlockBg.SetActive(true);
        _dailyDungeonMessageboxNotReady.SetActive(true);
        _dailyDungeonNotReadyTipsLabel.text = string.Format(
                                                Localization.instance.Get("IDS_DAILY_DUNGEON_TIPS_2"),
                                                Timer.GetRemainingTimeString(coolDownEndTime));
        _dailyDungeonNotReadyHcLabel.text = pdd._cooldownHc.ToString();

        // Started by name so the close handlers and OnCloseNode can stop it by name.
        StartCoroutine("UpdateDailyDungeonNotReadyMessageBox");
    }

    IEnumerator UpdateDailyDungeonNotReadyMessageBox()
    {
        // Rewrites the label each frame until no time is left.
        System.TimeSpan ts = Timer.GetRemainingTime(_curTipsDailyEndTime);
        while (ts.TotalSeconds > 0)
        {
            ts = Timer.GetRemainingTime(_curTipsDailyEndTime);
            _dailyDungeonNotReadyTipsLabel.text = string.Format(
                                                Localization.instance.Get("IDS_DAILY_DUNGEON_TIPS_2"),
                                                Timer.GetRemainingTimeString(_curTipsDailyEndTime));

            yield return null;
        }

        //Wait 0.5s for user reading message before closing the message box
        yield return new WaitForSeconds(0.5f);
        // Closes the box on its own once the cooldown has run out.
        Message_daily_not_ready_close_button();
    }

    protected void RefreshAndShowBossEvent()
    {
        // Boss data comes from InitBossEventData on open, so no request is made here.
        _curCategory = LevelManager.Categorys.BossEvent;
        RefreshList();
    }

    protected void InitBossEventData()
    {
        // On failure bossEvent becomes null, which hides the event button and makes the event
        // handlers return.
        SydanoClient.Instance().SendBnMessage(CGSGenerator.GetBossEventList(),
        (BnMessage msg) =>
        {
            if (msg.IsMessageSuccess())
            {
                Hashtable retData = msg.GetRecvReturnData();
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForEvent(retData);
            }
            else
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode);
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent = null;
            }

            // Runs after both outcomes; it returns early when there is no event.
            UpdateBossEventUI();

        }, true);
    }

    void UpdateBossEventUI()
    {
        RoleInfo.BossEvent bossEvent = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bossEvent;
        if (bossEvent == null)
        {
            return;
        }

        // Dates are written as month/day/year without leading zeros.
        System.DateTime startTime = Timer.ConvertTimestampToDatetime(bossEvent.startTime);
        string startTimeString = startTime.Month.ToString() + "/" + startTime.Day.ToString() + "/" + startTime.Year.ToString();
        
        System.DateTime endTime = Timer.ConvertTimestampToDatetime(bossEvent.endTime);
        string endTimeString = endTime.Month.ToString()+ "/" + endTime.Day.ToString() + "/" + endTime.Year.ToString();

        _bossEvent_Date.text = startTimeString + " - " + endTimeString;
        // The date label is green while the event runs and grey-blue after it ends.
        _bossEvent_Date.color = _bossEvent_OnGoing ? _dateColor_OnGoing : _dateColor_Overdue;


        _bossEvent_VPCount.text = bossEvent.totalVp.ToString();
        _bossEvent_EventName.text = Localization.instance.Get(bossEvent.titleIds);
    }

    //Tutorial Methods
    public Transform LockMapButtons(bool isLock, string stroyId = "")
    {
        // Returns the locked story's transform for the tutorial to point at, or null when
        // unlocking.
        Transform index = null;

        if (isLock)
        {
            // Moves to the story's chapter first so _curPageIndex names the page that holds it.
            GoToTargetQuestTab(stroyId);

            UIWorldMapItem worldMapItem = _worldMapItemList[_curPageIndex];
            index = worldMapItem.LockStory(stroyId);
        }

        // The daily dungeon and close buttons are locked or unlocked together with the map.
        UIUtils.SetButttonIsEnable(_dailyDungeonButtonObj.GetComponent<BoxCollider>(), !isLock);

        UIUtils.SetButttonIsEnable(_closeButtonObj.GetComponent<BoxCollider>(), !isLock);

        return index;
    }

    public Transform IndicateMapButtons(string stroyId)
    {
        // Moves to the story's chapter and lets that page return the story's transform.
        GoToTargetQuestTab(stroyId);

        UIWorldMapItem worldMapItem = _worldMapItemList[_curPageIndex];
        return worldMapItem.IndicateStory(stroyId);
    }

    public Transform IndicateRareMission()
    {
        // Returns null when the current page index is out of range.
        if (_curPageIndex >= 0 && _curPageIndex < _worldMapItemList.Count)
        {
            UIWorldMapItem worldMapItem = _worldMapItemList[_curPageIndex];
            return worldMapItem.IndicateRareMission();
        }
        return null;
    }

    public Transform LockQuestDetialMenu(bool isLock, string buttonName = "")
    {
        Transform index = null;

        if (isLock)
        {
            // Disables every collider in the detail panel except the one named buttonName, whose
            // transform is returned.
            _needLockColliders = _uiQuestDetial.GetComponentsInChildren<BoxCollider>();

            foreach (BoxCollider c in _needLockColliders)
            {
                if (c.name != buttonName)
                {
                    UIUtils.SetButttonIsEnable(c, false);
                }
                else
                {
                    index = c.transform;
                }
            }
        }
        else
        {
            // Unlocking needs a prior lock call, since it walks the array saved then.
            foreach (BoxCollider c in _needLockColliders)
            {
                UIUtils.SetButttonIsEnable(c, true);
            }
        }

        return index;
    }

    public Transform LockAiBroMenu(bool isLock, string buttonName = "")
    {
        Transform index = null;

        if (isLock)
        {
            _needLockColliders = _uiAiBroMenu.gameObject.GetComponentsInChildren<BoxCollider>();

            foreach (BoxCollider c in _needLockColliders)
            {
                // Card colliders stay enabled only when the tutorial targets fight_button; every
                // other collider except buttonName is disabled.
                if (c.name.StartsWith("card"))
                {
                    if (buttonName != "fight_button")
                    {
                        UIUtils.SetButttonIsEnable(c, false);
                    }
                }
                else if (c.name != buttonName)
                {
                    UIUtils.SetButttonIsEnable(c, false);
                }
                else
                {
                    index = c.transform;
                }
            }
        }
        else
        {
            foreach (BoxCollider c in _needLockColliders)
            {
                UIUtils.SetButttonIsEnable(c, true);
            }
        }
        
        return index;
    }

    public Transform IndicateAiBroMenu(string buttonName)
    {
        Transform index = null;

        // Returns the first collider with that name, or null.
        BoxCollider[] colliders = _uiAiBroMenu.gameObject.GetComponentsInChildren<BoxCollider>();

        foreach (BoxCollider c in colliders)
        {
            if (c.name == buttonName)
            {
                index = c.transform;
                break;
            }
        }

        return index;
    }

    public Transform IndicateHighestCardAiBroMenu()
    {
        // The AiBro menu picks the card with the highest power score.
        return _uiAiBroMenu.GetHighestPsPlayerCard();
    }

    private void SetColliderEnable(BoxCollider c,bool isEnable)
    {
        // Toggles the collider and sets any UIButton to the matching Normal or Disabled state.
        c.enabled = isEnable;
        UIButton uibutton = c.GetComponent<UIButton>();
        if (uibutton != null)
        {
            uibutton.SetState(isEnable ?UIButtonColor.State.Normal:UIButtonColor.State.Disabled, false);
        }
    }

	public void RefreshRareMissionForTutorial()
	{
		// Same request as the refresh button but for chapter_1 with the flag set, and with no HC
		// check; the reply goes to OnRefreshCGSReponse.
		SydanoClient.Instance().SendBnMessage(CGSGenerator.RefreshRandomMission("chapter_1", true), OnRefreshCGSReponse, true);
	}

	public Transform IndicateDailyDungeonItem(PlayerDailyDungeon.DungeonTypes dungeonType)
	{
		Transform retTransform = null;

		// Returns the first dungeon item of that type, or null if none is built.
		DailyDungeonItem[] dailyDungeonItems = _dailyDungeonScrollView.GetComponentsInChildren<DailyDungeonItem>();
		foreach (DailyDungeonItem dailyDungeonItem in dailyDungeonItems)
		{
			if (dailyDungeonItem.PlayerDailyDungeonData._type == dungeonType)
			{
				retTransform = dailyDungeonItem.transform;
				break;
			}
		}

		return retTransform;
	}

    public bool IsAllAssetsReady(string assetName)
    {
        // An empty name counts as ready; otherwise a pending bundle shows the download HUD and the
        // caller gets false.
        if (string.IsNullOrEmpty(assetName) || AssetBundlesManager.Instance.IsAutoDownloadTaskDone(assetName))
        {
            return true;
        }

        ShowBundleDownloadUi(assetName);
        return false;
    }

    private void ShowBundleDownloadUi(string assetName)
    {
        // The HUD is created once and reused until a finished download or leaving the daily view
        // destroys it.
        if (downloadHud == null)
        {
            GameObject uiDownloadHudObject = NGUITools.AddChild(this.gameObject, _downloadHudPrefab.gameObject);
            downloadHud = uiDownloadHudObject.GetComponent<UIDownloadingHUD>();
        }

        downloadHud.gameObject.SetActive(true);
        // When the download finishes, the HUD is destroyed and the field cleared before
        // OnAssetDownloadFinised runs.
        downloadHud.StartProgressUI(assetName,
                                    () =>
                                    {
                                        if (downloadHud != null)
                                        {
                                            downloadHud.gameObject.SetActive(false);
                                            Destroy(downloadHud.gameObject);
                                            downloadHud = null;
                                        }

                                        OnAssetDownloadFinised();
                                    });
    }

    private void HideBundleDownloadUI()
    {
        // Same teardown as the download completion callback, so a later call creates a new HUD.
        if (downloadHud != null)
        {
            downloadHud.gameObject.SetActive(false);
            Destroy(downloadHud.gameObject);
            downloadHud = null;
        }
    }

    private void OnAssetDownloadFinised()
    {
    }
}
