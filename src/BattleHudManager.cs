/*
 * Drives the battle HUD from dispatcher events. Awake registers handlers for timers, progress,
 * blink target selection, mission end, PVP result, UI and pause toggles, boss name, and
 * per-controller HP and rage-point changes, and OnDestroy removes the same set. Start calls Init,
 * which resets widgets to their hidden defaults and picks either the elapsed timer or the PVP
 * countdown. Update runs down the levitate combo and refreshes both timer labels every frame. HP
 * changes are routed to the player bar, follower bar, elite target bar or HPBarManager, and rage
 * changes step a three-state machine that toggles effects and the break button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleHudManager : UINodeDelegate
{
    // MC特殊處理
    enum MCRageStates {
        deactive,        
        ready,       
        active 
    }

    private UIWidget        _rootWidget;
 
    // HP
    public UISlider         _playerHPBar;
    public UISlider         _playerRageBar;
    public UISprite         _playerIcon;
    public GameObject _followerRoot;
    public UISlider         _followerHPBar;
    public UISprite         _followerIcon;

    public HPBarInfo        _targetHpBarInfo;
    public UISlider         _progressBar;

    // 浮空
    public float _levitateComboResetTime = 2f;
    public UILabel _lbl_levitateComboCount;

    public GameObject       _nodeSkillIndicator;
    /// <summary>
    /// Owns every indicator object spawned during a selection so that OnBlinkSelectEnd can destroy
    /// them; _selectCountList does the same for count labels.
    /// </summary>
    private List<GameObject> _selectIndicatorList = new List<GameObject>();
    public GameObject _selectIndicatorPrefab;
    private List<GameObject> _selectCountList = new List<GameObject>();
    public GameObject _selectCountPrefab;

    /// <summary>
    /// Keyed by the target's GameObject name, so each distinct name gets at most one indicator, and
    /// targets sharing a name share one entry.
    /// </summary>
    private Dictionary<string, ActionController> _selectIndicatorDict = new Dictionary<string,ActionController>();
    /// <summary>
    /// Maps a target name to its count label; the label's text is the only place the count is
    /// stored.
    /// </summary>
    private Dictionary<string, UILabel> _selectCountDict = new Dictionary<string,UILabel>();
    public UILabel _timerLabel;
    public UILabel _countDownTimerLabel;
    // 生命值閥值。告警、急停。
    public GameObject _bloodEffectObj;
    public UITweener[]  _boodEffects;
    public UIPVPCombatResult _pvpResult;

    // LevelComplete
    public GameObject _levelCompleteObj;
    public GameObject _levelFailedObj;
    public GameObject _quitCountDownObj;
    public UILabel _quitCountDownLabel;

    public UIButton _pauseButton;
    public UILabel _enemyNameLabel;

    // 暴怒特效
    public GameObject _rageBornEffect;
    public GameObject _rageLoopEffect;
    public GameObject _rageFinishEffect;
    public GameObject _rageBarStartEffect;
    public GameObject _rageBarMaxEffect;

    private int   _curLevitateCombo;
    private float _levitateComboResetTimer;

    // MC暴怒特殊處理
    private MCRageStates _mcRageState;

    /// <summary>
    /// PVP time limit, read lazily from the level's TimeUp condition; a value of 0 means it has not
    /// been found yet.
    /// </summary>
    private float _pvpLevelLimitTime = 0f;

    /// <summary>
    /// Set in Awake, so Instance returns whichever HUD awoke most recently.
    /// </summary>
    protected static BattleHudManager _instance;

    public static BattleHudManager Instance
    {
        get { return _instance; }
    }

    public GameObject _igmCover;
    public GameObject _igmMenu;
    public GameObject _igmConfirm;
    public UILabel _igmMessage;
    public UIButton _igmMenuQuitButton;
    
    private void Awake()
    {
        _instance = this;

        _rootWidget = transform.GetComponent<UIWidget>();

        // The pause button stays hidden until an ACTIVE_PAUSE event shows it.
        _pauseButton.gameObject.SetActive(false);

        // Every registration here has a matching UnRegCommon or UnRegUI in OnDestroy. A handler
        // added here without a matching removal stays registered after this HUD is destroyed.
        ManagerEventDispatcher.RegCommon("UIBATTLETIMERCHANGE",         OnTimerChanged);
        ManagerEventDispatcher.RegCommon("UIBATTLEPROGRESSCHANGE",      OnProgressChanged);

        ManagerEventDispatcher.RegCommon("UIBATTLELEVITATETIMERCHANGE", OnLevitateTimerChanged);
        ManagerEventDispatcher.RegCommon("UIBATTLELEVITATECOMBOCHANGE", OnLevitateComboChanged);

        ManagerEventDispatcher.RegCommon("UIBATTLESELECTBEGIN",         OnBlinkSelectBegin);
        ManagerEventDispatcher.RegCommon("UIBATTLESELECTEND",           OnBlinkSelectEnd);
        ManagerEventDispatcher.RegCommon("UIBATTLESHOWSELECT",          OnShowSelectIndicator);
        ManagerEventDispatcher.RegCommon("UIBATTLESELECTENEMY",         OnEnemySelected);

        ManagerEventDispatcher.RegCommon("UIBATTLEMISSIONOVER", OnMissionOver);
        ManagerEventDispatcher.RegCommon("UIBATTLESHOWMISSIONOVER", OnShowMissionOver);
        ManagerEventDispatcher.RegCommon("UIPVPCOMBATOVER", OnShowPvpResult);
        ManagerEventDispatcher.RegCommon("ACTIVE_UI", SetUIActive);

        ManagerEventDispatcher.RegCommon("ACTIVE_PAUSE", SetPauseActive);

        ManagerEventDispatcher.RegCommon("ACTIVE_BOSS_INFO", SetBossName);

        ManagerEventDispatcher.RegUI(MSGTYPE_UI.AC_HP_CHANGE,  OnACHPChanged);
        ManagerEventDispatcher.RegUI(MSGTYPE_UI.AC_CFP_CHANGE, OnACCFPChanged);
    }

    private void Start()
    {
        Init();
    }

    private void OnDestroy()
    {
        ManagerEventDispatcher.UnRegCommon("UIBATTLETIMERCHANGE",         OnTimerChanged);
        ManagerEventDispatcher.UnRegCommon("UIBATTLEPROGRESSCHANGE",      OnProgressChanged);

        ManagerEventDispatcher.UnRegCommon("UIBATTLELEVITATETIMERCHANGE", OnLevitateTimerChanged);
        ManagerEventDispatcher.UnRegCommon("UIBATTLELEVITATECOMBOCHANGE", OnLevitateComboChanged);

        ManagerEventDispatcher.UnRegCommon("UIBATTLESELECTBEGIN",         OnBlinkSelectBegin);
        ManagerEventDispatcher.UnRegCommon("UIBATTLESELECTEND",           OnBlinkSelectEnd);
        ManagerEventDispatcher.UnRegCommon("UIBATTLESHOWSELECT",          OnShowSelectIndicator);
        ManagerEventDispatcher.UnRegCommon("UIBATTLESELECTENEMY",         OnEnemySelected);

        ManagerEventDispatcher.UnRegCommon("UIBATTLEMISSIONOVER", OnMissionOver);
        ManagerEventDispatcher.UnRegCommon("UIBATTLESHOWMISSIONOVER", OnShowMissionOver);       
        ManagerEventDispatcher.UnRegCommon("UIPVPCOMBATOVER", OnShowPvpResult);

        ManagerEventDispatcher.UnRegCommon("ACTIVE_UI", SetUIActive);
        ManagerEventDispatcher.UnRegCommon("ACTIVE_PAUSE", SetPauseActive);


        ManagerEventDispatcher.UnRegCommon("ACTIVE_BOSS_INFO", SetBossName);

        ManagerEventDispatcher.UnRegUI(MSGTYPE_UI.AC_HP_CHANGE,  OnACHPChanged);
        ManagerEventDispatcher.UnRegUI(MSGTYPE_UI.AC_CFP_CHANGE, OnACCFPChanged);

        LootManager.Instance.ClearLootObject();
    }

    private void Update()
    {
        // The combo timer counts down by frame time. Once it reaches zero or below, it is clamped
        // to 0, the count resets and the label hides, and this repeats every idle frame. Example:
        // a combo event sets the timer to 2, and about 2 seconds later the label disappears unless
        // another event has reloaded it.
        if (_levitateComboResetTimer > 0f)
        {
            _levitateComboResetTimer -= Time.deltaTime;
        }
        else
        {
            _levitateComboResetTimer = 0f;
            _curLevitateCombo = 0;
            _lbl_levitateComboCount.gameObject.SetActive(false);
        }
        _timerLabel.text = UIUtils.GetBattleTimerString(LevelManager.Instance.ElapsedTime);
        // The limit is looked up only while it is still near zero, so the condition scan stops
        // once a value is found. If several TimeUp conditions exist, the last one in the list
        // wins.
        if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PVPAsync && _pvpLevelLimitTime < 0.0001f)
        {
            var conds = InteractiveElementsManager.Instance.GetLevelConditions();
            foreach (var cond in conds)
            {
                var finishCond = (ConditionData.EndLevelConditions)cond._intA;
                switch (finishCond)
                {
                    case ConditionData.EndLevelConditions.TimeUp:
                        {
                            _pvpLevelLimitTime = cond._floatA;
                            break;
                        }
                }
            }
        }
        // Remaining PVP time. For example, a limit of 90 with 30.5 seconds elapsed gives 59.5.
        // Init enables this label only in PVPAsync.
        _countDownTimerLabel.text = UIUtils.GetBattleTimerString(_pvpLevelLimitTime - LevelManager.Instance.ElapsedTime);
    }

   
    public void Init()
    {
       

        _pvpResult.gameObject.SetActive(false);
        // 暂时隐藏。与LockOn相关。
        _targetHpBarInfo.SetActive(false);

        _progressBar.gameObject.SetActive(false);

        _lbl_levitateComboCount.gameObject.SetActive(false);

        // The rage bar and its thumb start hidden. OnACCFPChanged shows the bar once rage points
        // arrive and shows the thumb when rage fires.
        _playerRageBar.gameObject.SetActive(false);
        _playerRageBar.thumb.gameObject.SetActive(false);
        _playerIcon.spriteName = UIUtils.GetProfileSpriteName();
        ResetRageEffects();

        // A follower exists when the level has a non-empty AI companion id. The companion's role
        // string from CurrentAiBroData then chooses the follower portrait.
        bool isActiveAlly = 
            !string.IsNullOrEmpty(null == LevelManager.Instance ? string.Empty : LevelManager.Instance.CurrentAiBroId);

        if (_followerRoot != null) {
            _followerRoot.SetActive(isActiveAlly);
        }

        if(isActiveAlly) {
            EW_CONST.ROLETYPE tRoleType = 
                RoleInfo.ConvertRoleTypeFromStrToEnum(LevelManager.Instance.CurrentAiBroData["role"].ToString());
            _followerIcon.spriteName = UIUtils.GetProfileSpriteName(tRoleType); 
        }
        // The low-health overlay starts off with its tweens disabled, which is the state
        // OnACHPChanged checks before turning them on below 20%.
        _bloodEffectObj.SetActive(false);
        foreach (UITweener tween in _boodEffects)
        {
            tween.enabled = false;
        }

        // PVPAsync shows the countdown label instead of the elapsed timer, and tutorial missions
        // disable the in-game quit button.
        _timerLabel.enabled = LevelManager.Instance.CurrentGameCategorys != LevelManager.Categorys.PVPAsync;
        _countDownTimerLabel.enabled = LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PVPAsync;
        _igmMenuQuitButton.isEnabled = LevelManager.Instance.CurrentGameCategorys != LevelManager.Categorys.TutorialMission;
    }

    /// <summary>
    /// Turns off all five rage effects; Init calls it so a new battle starts without leftover rage
    /// visuals.
    /// </summary>
    public void ResetRageEffects() {
        _rageBornEffect.SetActive(false);
        _rageLoopEffect.SetActive(false);
        _rageFinishEffect.SetActive(false);
        _rageBarStartEffect.SetActive(false);
        _rageBarMaxEffect.SetActive(false);
    }

    /// <summary>
    /// Routes an HP change by controller kind: local player, AI follower, interactive element
    /// (ignored), or any other actor. Other actors are handled only while the local player's
    /// controller exists. args[0] is the change amount and is used only for ordinary monsters.
    /// </summary>
    private void OnACHPChanged(ActionController ac, params float[] args)
    {
        ACAttributeHP hp = ac._attrHP;
        ActionController pac = ObjectManager.Instance.GetMyActionController();
        float deltaValue = args[0];
        // 主角血量更新
        if (ac.IsLocalPlayer)
        {
            _playerHPBar.value = hp.Percentage;
            // The foreground is hidden at effectively zero so an empty bar shows no leftover
            // sliver.
            _playerHPBar.foregroundWidget.enabled = (_playerHPBar.value > 1e-5f);
            // 血量小于20%时画面边缘报警
            if (_playerHPBar.value < 0.2)
            {
                // The activeSelf guards make the overlay start and stop only when HP crosses the
                // 20% line, not on every HP event in between.
                if (!_bloodEffectObj.activeSelf)
                {
                    _bloodEffectObj.SetActive(true);
                    foreach (UITweener tween in _boodEffects)
                    {
                        tween.enabled = true;
                    }
                }
            }
            else
            {
                if (_bloodEffectObj.activeSelf)
                {
                    foreach (UITweener tween in _boodEffects)
                    {
                        // Sampling at 0 before disabling returns each tween to its starting pose,
                        // so the overlay does not reappear frozen mid-animation.
                        tween.Sample(0f, true);
                        tween.enabled = false;
                    }
                    _bloodEffectObj.SetActive(false);
                }
            }
        }            
        // 随从血量
        else if(ac.IsAIFollower)
        {
            _followerHPBar.value = hp.Percentage;
            _followerHPBar.foregroundWidget.enabled = (_followerHPBar.value > 1e-5f);
        }
        // 互动物件不显示HP
        else if(ac.IsAIInteractiveElement)
        {
        }
        // 非主角血量
        else
        {
            if(pac != null)
            {
                // 精英、BOSS跟随
                bool isElite = 
                    ( ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Boss ||
                      ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Epic ) ||
                      ac.ACBasicConfig._configType == AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC;
                if(isElite)
                {               
                    if(ac.IsSpawned)
                    {
                        _targetHpBarInfo.Init(ac);
                        _targetHpBarInfo.Refresh(hp.Percentage);

                        // In PVPAsync the opponent's nickname and class portrait are filled in
                        // once; the activeSelf check stops this from repeating on later hits.
                        if(!_enemyNameLabel.gameObject.activeSelf && LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PVPAsync)
                        {
                            _enemyNameLabel.gameObject.SetActive(true);
                            _enemyNameLabel.text = Singleton<CommonDataManager>.Instance.pvpPlayerInfo.roleNickName;
                            _targetHpBarInfo._bg3.transform.FindChild("bg_frame/icon").GetComponent<UISprite>().spriteName = UIUtils.GetProfileSpriteName(Singleton<CommonDataManager>.Instance.pvpPlayerInfo.roleType);
                        }

                        // Bosses additionally get an HPBarManager boss HUD, which is removed once
                        // their HP is empty.
                        if (ac.ACBasicConfig._eliteType == EW_ELITE_TYPE.Boss)
                        {
                            if (hp.Empty) 
                            {
                                HPBarManager.Instance.Remove(ac);
                            } else {
                                HPBarManager.Instance.AddBossHUD(ac);
                            }
                        }
                    }                   
                }
                // 普通怪物显示生命值
                else
                {
                    if(ac.IsSpawned)
                    {
                        // An empty monster gets no bar when the hit was at least its max HP (a
                        // one-shot) or when the change was near zero. Otherwise a bar appears only
                        // once HP is below 0.9999, so untouched monsters stay without a bar.
                        if(deltaValue >= hp.CurMaxValueInternal && hp.Empty)
                        {
                            return;
                        }
                        else if(deltaValue < 0.0001f && hp.Empty)
                        {
                            return;
                        }
                        else
                        {
                            if(hp.Percentage < 0.9999f)
                            {
                                HPBarManager.Instance.OnHpChange(ac, hp.Percentage);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles rage points for the local player only, and only when the tutorial allows rage mode.
    /// Trace: Percentage reaches 1, so the state becomes ready, build-up effects turn on and the
    /// break button is enabled. The next change below 1 makes it active, swaps in the finish
    /// effect, shows the thumb and disables the button. Dropping to 0.01 or less returns it to
    /// deactive.
    /// </summary>
    private void OnACCFPChanged(ActionController ac, params float[] args)
    {
        ACAttributeChangeFormPoint cfp = ac._attrCFP;

        // 主角暴怒值
        if (ac.IsLocalPlayer && Singleton<TutorialManager>.Instance.CanUseRageMode())
        {
            _playerRageBar.value = cfp.Percentage;
            // The bar hides only at exactly zero rage.
            _playerRageBar.gameObject.SetActive(!(cfp.Percentage == 0f));

            // 暴怒值最大时未发动
            if (cfp.Percentage >= 1f && _mcRageState != MCRageStates.active)
            {
                _mcRageState = MCRageStates.ready;

                ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", (int)BTN_TYPE.BTN_BREAK, 0, true);

                _rageBornEffect.SetActive(true);
                _rageLoopEffect.SetActive(true);
                _rageBarStartEffect.SetActive(true);
                _rageBarMaxEffect.SetActive(true);
            }
            // 暴怒发动
            else if (_mcRageState == MCRageStates.ready)
            {
                _rageBornEffect.SetActive(false);
                _rageLoopEffect.SetActive(false);
                _rageFinishEffect.SetActive(true);
                _rageBarStartEffect.SetActive(false);
                _rageBarMaxEffect.SetActive(false);
                _playerRageBar.thumb.gameObject.SetActive(true);
                _mcRageState = MCRageStates.active;

                ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", (int)BTN_TYPE.BTN_BREAK, 0, false);
            }
            // 暴怒结束
            else if ((cfp.Percentage <= 0.01f))
            {
                _rageFinishEffect.SetActive(false);
                _playerRageBar.thumb.gameObject.SetActive(false);
                _mcRageState = MCRageStates.deactive;

                ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", (int)BTN_TYPE.BTN_BREAK, 0, false);
            }
            // The same near-zero cutoff as the HP bars hides the sliver of an empty rage bar.
            _playerRageBar.foregroundWidget.enabled = ( cfp.Percentage > 1e-5f );
        }
    }

    private object[] OnTimerChanged(params object[] options)
    {
        return null;
    }

    private object[] OnLevitateTimerChanged(params object[] options)
    {
       
        ActionController acA = options[1] as ActionController;
        ActionController pac = ObjectManager.Instance.GetMyActionController();
        ActionController acB = pac.PrevAttackTarget;
        if(acA == acB)
        {
            
        }
        return null;
    }
    
    private object[] OnLevitateComboChanged(params object[] options)
    {
        // Each combo event reloads the reset timer and adds one to the count; Update alone ends
        // the combo.
        _levitateComboResetTimer = _levitateComboResetTime;
        _curLevitateCombo++;
        _lbl_levitateComboCount.text = _curLevitateCombo.ToString();
        _lbl_levitateComboCount.gameObject.SetActive(true);
        return null;
    }

    private object[] OnProgressChanged(params object[] options)
    {
        // options[0] must be a boxed float; unboxing any other boxed type, such as int or double,
        // throws.
        float value = (float)options[0];
        _progressBar.value = value;
        _progressBar.gameObject.SetActive(true);
        return null;
    }

    private object[] OnChangeFormProgressChanged(params object[] options)
    {
        return null;
    }
    
    private object[] OnBlinkSelectBegin(params object[] options)
    {
        // 清除之前的指示
        _selectIndicatorList.Clear();
        _selectCountList.Clear();
        _selectIndicatorDict.Clear();
        _selectCountDict.Clear();
        return null;
    }

    private object[] OnBlinkSelectEnd(params object[] options)
    {
        // 先移除之前的
        foreach (GameObject go in _selectIndicatorList)
        {
            GameObject.Destroy(go);
        }
        foreach (GameObject go in _selectCountList)
        {
            GameObject.Destroy(go);
        }
        _selectIndicatorList.Clear();
        _selectCountList.Clear();
        _selectIndicatorDict.Clear();
        _selectCountDict.Clear();
        _progressBar.gameObject.SetActive(false);
        return null;
    }

    private object[] OnShowSelectIndicator(params object[] options)
    {
       ActionController ac = options[0] as ActionController;
       // A target whose name is already marked is skipped, so repeated show events never stack
       // indicators.
       if (!_selectIndicatorDict.ContainsKey(ac.gameObject.name))
       {
           GameObject go = Object.Instantiate(_selectIndicatorPrefab) as GameObject;
           go.transform.parent = _nodeSkillIndicator.transform;
           go.transform.localScale = _selectIndicatorPrefab.transform.localScale;
           // Projects the target onto the screen with the gameplay camera, then back into UI
           // space. The z given to ScreenToWorldPoint is the distance in front of the UI camera,
           // so indicators sit 2 units out and count labels 1 unit out.
           Vector3 uiWorldPos = CameraController.Instance._coreCamera.WorldToScreenPoint(ac.transform.position);
           Vector3 uiLocalPos = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(uiWorldPos.x, uiWorldPos.y, 2f));
           go.transform.position = uiLocalPos;
           _selectIndicatorList.Add(go);
           _selectIndicatorDict[ac.gameObject.name] = ac;
        }
        return null;
    }

    private object[] OnEnemySelected(params object[] options)
    {
        ActionController ac = options[0] as ActionController;
        if (_selectCountDict.ContainsKey(ac.gameObject.name))
        {
            // The count is parsed from and written back to the label text: a second selection of
            // the same target turns "1" into "2".
            int count = int.Parse(_selectCountDict[ac.gameObject.name].text);
            count++;
            _selectCountDict[ac.gameObject.name].text = count.ToString();
        }
        else
        {
            // The first selection of a target spawns its count label starting at "1".
            GameObject go = Object.Instantiate(_selectCountPrefab) as GameObject;
            go.transform.parent = _nodeSkillIndicator.transform;
            go.transform.localScale = _selectIndicatorPrefab.transform.localScale;
            Vector3 uiWorldPos = CameraController.Instance._coreCamera.WorldToScreenPoint(ac.transform.position);
            Vector3 uiLocalPos = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(uiWorldPos.x, uiWorldPos.y, 1f));
            go.transform.position = uiLocalPos;
            UILabel label = go.GetComponent<UILabel>();
            label.text = "1";
            _selectCountList.Add(go);
            _selectCountDict[ac.gameObject.name] = label;
        }
        return null;
    }

    private object[] OnMissionOver(params object[] options)
    {
        // 隐藏
        SetHUDVisible(false);
        _levelCompleteObj.SetActive(false);
        _levelFailedObj.SetActive(false);
        _quitCountDownObj.SetActive(false);
        _pauseButton.isEnabled = true;
        return null;
    }

    // 貌似只能用这种方式来隐藏UIWidget。
    // 采用遍历减速度太慢。而接口函数不对外提供，因此只能怎么用。
    private void SetHUDVisible(bool visible)
    {
        // Disabling only the root widget leaves the GameObject active, so this component's
        // handlers and Update keep running while hidden.
        _rootWidget.enabled = visible;
    }

    private object[] OnShowPvpResult(params object[] options)
    {
        // options[0] is the result Hashtable. The pause button is disabled while the countdown and
        // result run.
        Hashtable data = options[0] as Hashtable;
        StartCoroutine(ShowPvpResultObj(data));

        _pauseButton.isEnabled = false;
        return null;
    }
    private IEnumerator ShowPvpResultObj(Hashtable data)
    {
        _quitCountDownObj.SetActive(true);
        var str = Localization.instance.Get("IDS_LEAVE_BATTLE_TIMER");
        // Four one-second ticks format the label with 4, 3, 2, 1, so the result appears about four
        // seconds later, with GoBackToWorldMap as its exit callback.
        for (int i = 4; i > 0; --i)
        {
            _quitCountDownLabel.text = string.Format(str, i);
            yield return new WaitForSeconds(1f);
        }
        _quitCountDownObj.SetActive(false);
        _pvpResult.gameObject.SetActive(true);
        _pvpResult.UpdateContent(data, GoBackToWorldMap);
    }
    private object[] OnShowMissionOver(params object[] options)
    {
        // options[0] is the victory flag as a boxed bool. On defeat, each shortcut button on the
        // failed panel is shown according to tutorial progress, and its mark child flags something
        // to do there.
        bool isVictory = (bool)options[0];
        StartCoroutine(ShowCompleteObj(isVictory, 2f));
        if (!isVictory)
        {
            bool isTutorialRelateObject = false;

            bool isAllStageDone = Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial(); // tutorial All clean

            // Star map and gear set buttons appear only after all normal tutorials are done. Their
            // marks flag an empty constellation socket or a buyable gear set.
            Transform starmapTransform = _levelFailedObj.transform.FindChild("options/buttons/star_map");
            starmapTransform.gameObject.SetActive(isAllStageDone);
            if (isAllStageDone)
            {
                isTutorialRelateObject = PlayerAccountManager.Instance.accountInfo.curRoleInfo.IsHaveEmptyConstellationSocket(); // star chart tutorial
                starmapTransform.FindChild("mark").gameObject.SetActive(isTutorialRelateObject);
            }

            Transform gearsetTransform = _levelFailedObj.transform.FindChild("options/buttons/gearsets");
            gearsetTransform.gameObject.SetActive(isAllStageDone);
            if (isAllStageDone)
            {
                isTutorialRelateObject = Singleton<GearSetDataManager>.Instance.GetBuyableGearShopDataList().Count > 0; // gear set tutorial
                gearsetTransform.FindChild("mark").gameObject.SetActive(isTutorialRelateObject);
            }
            

            // Skill, perk and gacha buttons appear once their tutorial has started. The shared
            // flag variable is reassigned for each button's mark.
            Transform skillTransform = _levelFailedObj.transform.FindChild("options/buttons/skills");
            bool isSkillUpdateActive = !Singleton<TutorialManager>.Instance.IsTutorialNeverStart("SkillUpdate");
            skillTransform.gameObject.SetActive(isSkillUpdateActive);
            if (isSkillUpdateActive)
            {
                isTutorialRelateObject = Singleton<SkillUpgradeManager>.Instance.CheckUpgradableSkill(); // skill tutorial
                skillTransform.FindChild("mark").gameObject.SetActive(isTutorialRelateObject);
            }

            Transform perkTransform = _levelFailedObj.transform.FindChild("options/buttons/perks");
            bool isPerkUpdateActive = !Singleton<TutorialManager>.Instance.IsTutorialNeverStart("ProficiencyUpdate");
            perkTransform.gameObject.SetActive(isPerkUpdateActive);
            if (isPerkUpdateActive)
            {
                isTutorialRelateObject = PlayerAccountManager.Instance.accountInfo.curRoleInfo.IsHaveAvailableTrainingItem(); // training tutorial
                perkTransform.FindChild("mark").gameObject.SetActive(isTutorialRelateObject);
            }


            Transform gachaTransform = _levelFailedObj.transform.FindChild("options/buttons/gacha");
            gachaTransform.gameObject.SetActive(!Singleton<TutorialManager>.Instance.IsTutorialNeverStart("Gacha"));

        }

        // Message_Resume_Button closes any open in-game menu and unpauses, so the end panels play
        // with the game running.
        _pauseButton.isEnabled = false;
        Message_Resume_Button();
        return null;
    }

    /// <summary>
    /// On defeat it waits 1 second, then shows the failed panel and leaves it up. On victory it
    /// shows the complete panel at once, hides it after time seconds (2 from the caller), then runs
    /// the four-second leave countdown, about 6 seconds in all.
    /// </summary>
    private IEnumerator ShowCompleteObj(bool isVictory, float time)
    {
        if (!isVictory)
        {
            yield return new WaitForSeconds(1);
        }
        _levelCompleteObj.SetActive(isVictory);
        _levelFailedObj.SetActive(!isVictory);
        _quitCountDownObj.SetActive(false);
        if (isVictory)
        {
            yield return new WaitForSeconds(time);
            _levelCompleteObj.SetActive(false);
            _levelFailedObj.SetActive(false);
            _quitCountDownObj.SetActive(true);
            var str = Localization.instance.Get("IDS_LEAVE_BATTLE_TIMER");
            for (int i = 4; i > 0; --i)
            {
                _quitCountDownLabel.text = string.Format(str, i);
                yield return new WaitForSeconds(1f);
            }
            _quitCountDownObj.SetActive(false);
        }
    }

    private object[] SetUIActive(params object[] options)
    {
        bool isActive = (bool)options[0];
        // Toggles the whole parent hierarchy, and swaps the level between LockPlayer and InLevel
        // only from the matching state, so other level states are left untouched.
        base.transform.parent.gameObject.SetActive(isActive);

        if (isActive)
        {
            if (LevelManager.Instance.LevelState == LevelManager.LevelStates.LockPlayer)
            {
                LevelManager.Instance.LevelState = LevelManager.LevelStates.InLevel;
            }
        }
        else
        {
            if (LevelManager.Instance.LevelState == LevelManager.LevelStates.InLevel)
            {
                LevelManager.Instance.LevelState = LevelManager.LevelStates.LockPlayer;
            }
        }
        return null;
    }

    private object[] SetPauseActive(params object[] options)
    {
        _pauseButton.gameObject.SetActive((bool)options[0]);
        return null;
    }

    private object[] SetBossName(params object[] options)
    {
        // options[1] is a localization key. A false flag does not hide the label here;
        // BossInfoManager also handles this event.
        bool isActive = (bool)options[0];
        if (isActive && options[1] != null)
        {
            string bossName = (string)options[1];
            _enemyNameLabel.gameObject.SetActive(true);
            _enemyNameLabel.text = Localization.instance.Get(bossName);
        }
        return null;
    }

    public void GoToSkillPage()
    {
        // Each GoTo page method leaves the level and loads the town at the matching node.
        LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForSkills);
    }

    public void GoToTrainingPage()
    {
        LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForTraining);
    }

    public void GoToStarMapPage()
    {
        LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForStarmap);
    }

    public void GoToGachaPage()
    {
        LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForGacha);
    }

    public void GoToGearSetPage()
    {
        LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForGearSet);
    }

    public void GoToInventoryPage()
    {
        LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForInventory);
    }

    public void OnClickNext()
    {
        GoBackToWorldMap();
    }

    private void GoBackToWorldMap()
    {
        LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForWorldmap);
    }

    /// <summary>
    /// Opens the in-game menu over a cover and pauses the game; Message_Quit_Button switches it to
    /// the confirm panel, and Message_Cancel_Button goes back to the menu with the cover kept.
    /// </summary>
    private void Message_Pause_Button()
    {
        _igmCover.SetActive(true);
        _igmMenu.SetActive(true);
        _igmConfirm.SetActive(false);

        GameManager.Instance.GamePaused = true;
    }

    private void Message_Resume_Button()
    {
        _igmCover.SetActive(false);
        _igmMenu.SetActive(false);
        _igmConfirm.SetActive(false);

        GameManager.Instance.GamePaused    = false;
    }

    private void Message_Quit_Button()
    {
        _igmCover.SetActive(true);
        _igmMenu.SetActive(false);
        _igmConfirm.SetActive(true);

        // PVP matches use their own confirmation text.
        _igmMessage.text = Localization.instance.Get((LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PVPAsync) ? "IDS_IGM_CONFIRM_PVP" : "IDS_IGM_CONFIRM_C");
    }

    private void Message_OK_Button()
    {
        // Unpauses and hides the menu before EndLevel, so the level ends with the game running.
        GameManager.Instance.GamePaused = false;

        _igmCover.SetActive(false);
        _igmMenu.SetActive(false);
        _igmConfirm.SetActive(false);

        LevelManager.Instance.EndLevel(LevelManager.EndLevelResult.Quit);
    }

    private void Message_Cancel_Button()
    {
        _igmConfirm.SetActive(false);
        _igmMenu.SetActive(true);
    }

    private IEnumerator OnApplicationPause(bool pause)
    {
        // Unity can run this message as a coroutine. On returning from the background (pause
        // false), it opens the in-game menu only if the pause button is visible and enabled, so
        // after mission end, when that button is disabled, nothing opens.
        if (!pause)
        {
            if (_pauseButton.gameObject.activeInHierarchy &&
                _pauseButton.isEnabled)
            {
                Message_Pause_Button();
            }
        }
        yield return null;
    }
}
