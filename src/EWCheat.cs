using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;


#if UNITY_EDITOR
public class EWCheat : MonoBehaviour
{
    public static string playerId = string.Empty;
    public static bool _dontNeedChangeFormPoint = false;
    public static bool _setEnemyCountNextTrigger = false;
    public static bool _setEnemyTotalCountNextTrigger = false;
    public static bool _noCFPReduce = false;

    public static bool _isNoCd = false;
    public static bool _invincible = false;
    public static bool _oneHitKill = false;
    public static bool _enableTraceEvent = true;
    public static bool _pluginConfigForLocalQA = false;
    public static bool _alwaysAnimBlend = true;
    private static string _enemyCountNextTriggerString = "3";
    private static string _enemyTotalCountNextTriggerString = "5";
    public static string _camTranslationFactor = "1";
    public static bool _cheatForCostNoEnergy = false;
    public static bool _showAttackInfo = false;
    public static bool _noCDTime = false;
    public static bool _chargeWithNoKeyHold = false;
    public static bool _playEffect = true;

    public static int _enemyCountNextTrigger { get { int ret = int.Parse(_enemyCountNextTriggerString); return ret > 0 ? ret : 0; } }
    public static int _enemyTotalCountNextTrigger { get { int ret = int.Parse(_enemyTotalCountNextTriggerString); return ret > 0 ? ret : 0; } }

    private static string scCount = "10000";
    private static string psCount = "200";
    private static string hcCount = "10000";
    private static string expCount = "100";
    private static string nickName = string.Empty;
    private static string hpIncrement = "100";
    private static string energyDelta = "1";
    private static string bpDelta = "-1";
    private static string apDelta = "-1";
    private static string unlockStarmapId = "1";
    private static string lockStarmapId = "1";
    private static string trainingLevel = "0";
    private static string addFriendCount = "1";
    private static bool _isAdvEffectEnabled = true;
    private static bool _isPostEffectEnabled = true;
    public static bool _isDisableWeaponCollider = false;
    public static bool _onlyIdle = false;
    private static bool _isZhuji = false;
    private static string _loginRewardServerTime = "yyyy/MM/dd/HH:mm";
    public static bool _tutorialSkipAll = false;
    public static bool _tutorialCheatEnable = false;
    public static string _tutorialName = string.Empty;
    public static bool _isShowBattleHud = true;
    private static bool _isShowTownHud = true;

    private static string _resolutionScale = "1";
    private static bool _resolutionScaleEnabled = false;
    private static bool _bloomCharacterOnly = false;
    private static bool _shadowEnabled = true;
    private static bool _isShowSceneObj = true;
    private static bool _isShowSceneParticles = true;

    public static bool _isEnablePaladinRole = false;
    private static int _lodLevel = -1;
    
	public bool CheatMenuVisible
	{
		set
		{
			_cheatsMenuVisible = value;
			
			if(_cheatsMenuVisible)
			{
				GameManager.Instance.GamePaused = true;
                UICamera.mainCamera.GetComponent<UICamera>().useMouse = false;
                UICamera.mainCamera.GetComponent<UICamera>().useTouch = false;
			}
			else
			{
				GameManager.Instance.GamePaused = false;
                UICamera.mainCamera.GetComponent<UICamera>().useMouse = true;
                UICamera.mainCamera.GetComponent<UICamera>().useTouch = true;
			}

            if (UIManager.Instance != null)
            {
                // Check box collider and add it if there's no such one
                // NOTE: Considering the size of the box because different
                // resolutions have different areas for the UI manager
                GameObject root = UIManager.Instance.gameObject;
                BoxCollider childBoxCollider = root.GetComponent<BoxCollider>();
                if (childBoxCollider == null)
                {
                    childBoxCollider = root.AddComponent<BoxCollider>();
                }

                if (value) // If cheat is enable, adda box collider to block the UI under the cheat.
                {
                    childBoxCollider.size = new Vector3(1500, 1000, 0);
                    childBoxCollider.center = new Vector3(0, 0, -110);
                    childBoxCollider.enabled = true;
                }
                else // If cheat is disable, disable the box collider 
                {
                    childBoxCollider.enabled = false;
                }
            }
		}
	}
	
	private float _openCheatsMenuTimer;
	private float _openCheatsMenuTime = 1.0f;
	private float _openCheatMenuAreaWidth = 70.0f;
	private float _openCheatMenuAreaHeight = 70.0f;
	
	private bool _cheatsMenuVisible;
	
	private float _cheatMenuWidthPercentage = 1.0f;
	private float _cheatMenuHeightPercentage = 1.0f * 0.8f;
	private float _cheatMenuWidth;
	private float _cheatMenuHeight;
	private float _cheatMenuBorderX = 10.0f;
	private float _cheatMenuBorderY = 10.0f;
	
	private Texture2D _boxTexture;
	private GUIStyle _boxStyle;
	
	private int _cheatPanel;
    private static string[] _panelNames = new string[]
        { "cheat 1\n\nPlayer", "cheat 2\n\nGear&Metrial", "cheat 3\n\nBattle Info", "cheat 4\n\nMonster", "cheat 5\n\nPlayer", "cheat 6\n\nPerformance Test", "cheat 7\n\nSydano" };
	private static Hashtable _monsterTable;
    private static GameObject env = null;
    private static GameObject effects = null;

    private static Vector2 _gearScrollPos;
    private static Vector2 _filterScrollPos;
    private static Vector2 _actorScrollPos;
    private static Vector2 _tutorialScrollPos;
    private static RoleInfo.ItemFilters _curFilter = RoleInfo.ItemFilters.All;
    private static bool _showSetGears = false;
    private static string[] _setGearIds;
    private static Dictionary<string, List<string>> _setGearItems;
    private static List<string> sortedItemsId;
    private static Dictionary<string, int> gearItemsCnt = new Dictionary<string, int>();

    private Vector2 scrollPosition;

    private string _deltaHPStr = "10";
    private string _deltaATTStr = "10";
    private string _deltaDEFStr = "10";

    private static string levelCnt = "1";

    #region cheat information

    private static string errorCode = "0";
    private static string retry = "0";

    #endregion

    private void Start()
    {
        _boxTexture = new Texture2D(1, 1);
        Color boxColor = new Color(0.5f, 0.0f, 0.0f, 0.5f);
        _boxTexture.SetPixel(0, 0, boxColor);
        _boxTexture.Apply();

        InitItemsId();
        InitSetGears();
    }

    private static void InitItemsId()
    {
        ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        sortedItemsId = new List<string>();
        foreach (KeyValuePair<string, ItemDisplayData> pair in itemDataList.itemsMap)
        {
            sortedItemsId.Add(pair.Key);
        }
        sortedItemsId.Sort((x, y) => x.CompareTo(y));
    }

    private static void InitSetGears()
    {
        SetGearDataList setGearDataList = EWDataManager.Instance.GetDataFromCache<SetGearDataList>("JsonData/SetGearData");
        _setGearIds = new string[setGearDataList.gearsMap.Count];
        setGearDataList.gearsMap.Keys.CopyTo(_setGearIds, 0);
        Array.Sort(_setGearIds);

        _setGearItems = new Dictionary<string, List<string>>();
        ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        foreach (KeyValuePair<string, ItemDisplayData> pair in itemDataList.itemsMap)
        {
            string setGearId = pair.Value.setGearId;
            if (string.IsNullOrEmpty(setGearId))
                continue;

            if (!_setGearItems.ContainsKey(setGearId))
            {
                _setGearItems[setGearId] = new List<string>() { pair.Value.itemId };
            }
            else
            {
                _setGearItems[setGearId].Add(pair.Value.itemId);
            }
        }
    }

    private static void OnCGSPlayerId(BnMessage message)
    {
        if (message.IsMessageSuccess())
        {
            Hashtable rspContent = message.GetRecvReturnData();
            if (rspContent["player_id"] != null)
            {
                playerId = rspContent["player_id"].ToString();
                Debug.Log("Player id: " + playerId);
                LoggerSingleton<AppLogger>.Info("Player ID is : " + playerId);
            }
        }
    }

    private static void OnCGSAddItem(BnMessage message)
    {
        if (message.IsMessageSuccess())
        {
            Hashtable rspContent = message.GetRecvReturnData();
            List<int> modifiedSlots = null;
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(rspContent, ref modifiedSlots);
        }
    }

    private static void OnCGSResponse(BnMessage message)
    {
        Debug.Log(SydanoJson.jsonEncode(message.RecvPayload));
        if (message.IsMessageSuccess())
        {
            Hashtable rspContent = message.GetRecvReturnData();
            if (rspContent["sc"] != null)
            {
                string sc = rspContent["sc"].ToString();
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc = int.Parse(sc);
                UICurrencyBar.NeedRefresh = true;
            }
            if (rspContent["hc"] != null)
            {
                string hc = rspContent["hc"].ToString();
                int hcDelta = int.Parse(hc) - PlayerAccountManager.Instance.accountInfo.HCCount;
                PlayerAccountManager.Instance.accountInfo.HCCount = int.Parse(hc);
                PluginManager.Instance.TraceCurrencyEvents(hcDelta, 0, "cheat_code", "CHEAT", "cheat_code", "CHEAT", string.Empty, 0);
                UICurrencyBar.NeedRefresh = true;
            }
            if (rspContent["exp"] != null)
            {
                int exp = int.Parse(rspContent["exp"].ToString());
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.exp = exp;
                UIEventManager.PushEvent(UIEventType._TYPE_ON_UPDATE_ROLE_LEVEL, true);
                Singleton<TutorialManager>.Instance.IsHaveNewGear = true;
            }
            if (rspContent["level"] != null)
            {
                int level = int.Parse(rspContent["level"].ToString());
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.level = level;
            }
            if (rspContent["role_profile"] != null)
            {
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.Retrieve(rspContent["role_profile"] as Hashtable);
            }
            if (rspContent["account"] != null)
            {
                PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(rspContent);
                UICurrencyBar.NeedRefresh = true;
            }
        }
    }

    private static void OnCGSRefreshMailReponse(BnMessage message)
    {
        if (message.IsMessageSuccess())
        {
            Singleton<MailManager>.Instance.AddMails(message.GetRecvReturnData(), false);
        }
    }

    public static void ProcessGetPlayerId()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Player ID : " + SydanoConfigs.PlayerId);
        GUILayout.Label("Player Group : " + SydanoConfigs.ABGroup);
        GUILayout.Label("Player Guest User : " + SydanoConfigs.IsGuestUser);
        GUILayout.EndHorizontal();
    }

	public static void ProcessChangeNickname()
	{
        GUILayout.BeginHorizontal();
		if(string.IsNullOrEmpty(nickName))
        {
            if (PlayerAccountManager.Instance.accountInfo.nickName != null) { nickName = PlayerAccountManager.Instance.accountInfo.nickName; }
		}
        nickName = GUILayout.TextField(nickName, GUILayout.Width(80));
		if(GUILayout.Button("Set Nickname", GUILayout.Height(30)))
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.ChangeNickname(nickName), OnCGSChangeNicknameResponse);
		}
		GUILayout.EndHorizontal();
	}

	private static void OnCGSChangeNicknameResponse(BnMessage message)
	{
		if(message.IsMessageSuccess())
		{
            PlayerAccountManager.Instance.accountInfo.nickName = nickName;
            nickName = null;
		}
	}
	
	public static void ProcessAddHP()
	{
        GUILayout.BeginHorizontal();
		hpIncrement = GUILayout.TextField(hpIncrement, GUILayout.Width(80));
		if(GUILayout.Button("Add HP", GUILayout.Height(30)))
		{
			int deltaHp = int.Parse(hpIncrement);
            if (deltaHp > 0)
            {
                ObjectManager.Instance.GetMyActionController().ACIncreaseHP(deltaHp);
            }
            else if (deltaHp < 0)
            {
                ObjectManager.Instance.GetMyActionController().ACReduceHP(-deltaHp);
            }
		}
		GUILayout.EndHorizontal();
	}

	public static void ProcessChangeEnergy()
	{
        GUILayout.BeginHorizontal();
		energyDelta = GUILayout.TextField(energyDelta, GUILayout.Width(80));
		if(GUILayout.Button("Change Energy", GUILayout.Height(30)))
		{
			int delta = int.Parse(energyDelta);
			SydanoClient.Instance().SendBnMessage(CGSGenerator.TestChangeStamina(delta), OnCGSResponse);
		}
		GUILayout.EndHorizontal();
	}
	
	public static void ProcessChangeBp()
	{
        GUILayout.BeginHorizontal();
        bpDelta = GUILayout.TextField(bpDelta, GUILayout.Width(80));
        if (GUILayout.Button("Reduce Bp", GUILayout.Height(30)))
        {
            int delta = int.Parse(bpDelta);
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestChangeBp(delta), OnCGSResponse);
        }
        GUILayout.EndHorizontal();
	}

    public static void ProcessChangeAp()
    {
        GUILayout.BeginHorizontal();
        apDelta = GUILayout.TextField(apDelta, GUILayout.Width(80));
        if (GUILayout.Button("Reduce Ap", GUILayout.Height(30)))
        {
            int delta = int.Parse(apDelta);
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestChangeAp(delta), OnCGSResponse);
        }
        GUILayout.EndHorizontal();
    }
	
	public static void ProcessGetSC()
	{
        GUILayout.BeginHorizontal();
        scCount = GUILayout.TextField(scCount, GUILayout.Width(80));
		if(GUILayout.Button("Show Me SC", GUILayout.Height(30)))
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.TestBuySC(int.Parse(scCount)), OnCGSResponse);
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		psCount = GUILayout.TextField(psCount, GUILayout.Width(80));
		if(GUILayout.Button("Show Me Ps", GUILayout.Height(30)))
		{
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore += int.Parse(psCount);
        }
		GUILayout.EndHorizontal();
	}
	
	public static void ProcessGetHC()
	{
        GUILayout.BeginHorizontal();
		hcCount = GUILayout.TextField(hcCount, GUILayout.Width(80));
		if(GUILayout.Button("Show Me HC", GUILayout.Height(30)))
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.TestBuyHC(int.Parse(hcCount)), OnCGSResponse);
		}

        if (GUILayout.Button("Show Me PVP", GUILayout.Height(30)))
        {
            Singleton<CommonDataManager>.Instance.OpenUIPvPIntro();
        }

        GUILayout.EndHorizontal();
    }
	
	public static void ProcessGetExp()
	{
        GUILayout.BeginHorizontal();
		expCount = GUILayout.TextField(expCount, GUILayout.Width(80));
		if(GUILayout.Button("Show Me Exp", GUILayout.Height(30)))
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.TestExp(int.Parse(expCount)), OnCGSResponse);
		}
		GUILayout.EndHorizontal();
	}

    public static void ProcessUnlockConstellation()
    {
        GUILayout.BeginHorizontal();
        unlockStarmapId = GUILayout.TextField(unlockStarmapId, GUILayout.Width(80));
        if (GUILayout.Button("Unlock Constellation", GUILayout.Height(30)))
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestUnlockConstellation(unlockStarmapId), OnCGSResponse);
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessLockConstellation()
    {
        GUILayout.BeginHorizontal();
        lockStarmapId = GUILayout.TextField(lockStarmapId, GUILayout.Width(80));
        if (GUILayout.Button("Lock Constellation", GUILayout.Height(30)))
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestLockConstellation(lockStarmapId), OnCGSResponse);
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessResetTrainingLevel()
    {
        GUILayout.BeginHorizontal();
        trainingLevel = GUILayout.TextField(trainingLevel, GUILayout.Width(80));
        if (GUILayout.Button("Reset Training Level", GUILayout.Height(30)))
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestResetTrainingLevel(trainingLevel), OnCGSResponse);
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessAddFriend()
    {
        GUILayout.BeginHorizontal();
        addFriendCount = GUILayout.TextField(addFriendCount, GUILayout.Width(80));
        if (GUILayout.Button("Add Friend", GUILayout.Height(30)))
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestAddFriend(addFriendCount), (bnMessage) =>
                {
                    LoggerSingleton<AppLogger>.Info(SydanoJson.jsonEncode(bnMessage.RecvPayload));
                });
        }
        GUILayout.EndHorizontal();
    }

	public static void ProcessGetMail()
	{
        GUILayout.BeginHorizontal();
		if(GUILayout.Button("Show Me Mail", GUILayout.Height(30)))
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.TestGetGiftMail(), OnCGSResponse);
		}
		GUILayout.EndHorizontal();
	}

	public static void ProcessPlayEffect()
	{
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Play Effect :" + _playEffect, GUILayout.Height(30)))
		{
             _playEffect = !_playEffect;	
		}
		GUILayout.EndHorizontal();
	}

    public static void ProcessHelpShift()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("HelpShift", GUILayout.Height(30)))
        {
            PluginManager.Instance.ShowHelpShift();
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessAddVP()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Add VP"))
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestAddVP(), null, true);
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessShowItemID()
    {
        GUILayout.BeginHorizontal();
        var showText = UIGeneralTips._showID ? "Show Item ID: On" : "Show Item ID: Off";
        if (GUILayout.Button(showText, GUILayout.Height(30)))
        {
            UIGeneralTips._showID = !UIGeneralTips._showID;
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessEnableMage()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("enable Paladin: " + _isEnablePaladinRole, GUILayout.Height(30)))
        {
            _isEnablePaladinRole = !_isEnablePaladinRole;
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessErrorCode()
    {
        GUILayout.BeginHorizontal();
        errorCode = GUILayout.TextField(errorCode, GUILayout.Width(50));
        if (GUILayout.Button("ErrorCode", GUILayout.Width(200)))
        {
            if (!string.IsNullOrEmpty(errorCode) && !string.IsNullOrEmpty(retry))
            {
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(int.Parse(errorCode), UIMessageBoxManager.CGSErrorType.OK_ONLY);
            }
        }
        GUILayout.EndHorizontal();
    }

    public static void OnErrorCGSResponse(BnMessage message)
    {
        LoggerSingleton<AppLogger>.Info(message.RecvPayload);
    }

    public static void ProcessMoreApps()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Play MoreApps :" + PluginManager.Instance.IsMoreAppsReady(), GUILayout.Height(30)))
        {
            PluginManager.Instance.ShowMoreApps();
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessChangeFPS()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("FPS Limit :" + Application.targetFrameRate.ToString(), GUILayout.Height(30)))
        {
            if (Application.targetFrameRate == 30) Application.targetFrameRate = 60;
            else Application.targetFrameRate = 30;
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessAdvanceEffect()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Adv Effect :" + _isAdvEffectEnabled, GUILayout.Height(30)))
        {
            _isAdvEffectEnabled = !_isAdvEffectEnabled;
            if (Singleton<AdvanceEffectMgr>.Instance)
            {
                Singleton<AdvanceEffectMgr>.Instance.SetEnabled(_isAdvEffectEnabled);
            }
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessChangeGraphicLOD()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("LOD : " + _lodLevel);
        if (GUILayout.Button("Increase LOD", GUILayout.Height(30)))
        {
            _lodLevel++;
            GraphicQualityManager.SetGraphicLOD(_lodLevel);
            if (_lodLevel > 1)
            {
                Singleton<AdvanceEffectMgr>.Instance.SetEnabled(true);
                Singleton<ShadowRenderMgr>.Instance.enabled = true;
            }
        }
        if (GUILayout.Button("Descrease LOD", GUILayout.Height(30)))
        {
            _lodLevel--;
            GraphicQualityManager.SetGraphicLOD(_lodLevel);
            if (_lodLevel <= 1)
            {
                Singleton<AdvanceEffectMgr>.Instance.SetEnabled(false);
                Singleton<ShadowRenderMgr>.Instance.enabled = false;
            }
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessBloomEffect()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Bloom Effect :" + _isPostEffectEnabled, GUILayout.Height(30)))
        {
            _isPostEffectEnabled = !_isPostEffectEnabled;
            if (Singleton<AdvanceEffectMgr>.Instance)
            {
                Singleton<AdvanceEffectMgr>.Instance.IsBloomEnabled = _isPostEffectEnabled;
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        _resolutionScale = GUILayout.TextField(_resolutionScale, GUILayout.Width(80));
        if (GUILayout.Button("Resolution Scale Enabled:" + _resolutionScaleEnabled, GUILayout.Height(30)))
        {
            _resolutionScaleEnabled = !_resolutionScaleEnabled;
            if (Singleton<AdvanceEffectMgr>.Instance)
            {
                Singleton<AdvanceEffectMgr>.Instance.ResetResolutionScale(float.Parse(_resolutionScale));
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Bloom Character Only Enable:" + _bloomCharacterOnly, GUILayout.Height(30)))
        {
            _bloomCharacterOnly = !_bloomCharacterOnly;
            if (Singleton<AdvanceEffectMgr>.Instance)
            {
                Singleton<AdvanceEffectMgr>.Instance.SetBloomAllEnabled(!_bloomCharacterOnly);
            }
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessShadowEffect()
    {
        if (GUILayout.Button("Shadow Enable:" + _shadowEnabled, GUILayout.Height(30)))
        {
            _shadowEnabled = !_shadowEnabled;
            if (Singleton<ShadowRenderMgr>.Instance)
            {
                Singleton<ShadowRenderMgr>.Instance.enabled = _shadowEnabled;
            }
            if (_shadowEnabled)
            {
                Shader.EnableKeyword("SHADOW_ON");
                Shader.DisableKeyword("SHADOW_OFF");
            }
            else
            {
                Shader.EnableKeyword("SHADOW_OFF");
                Shader.DisableKeyword("SHADOW_ON");
            }
        }
    }

    public static void ProcessDisableWeaponCollider()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Weapon Disable :" + _isDisableWeaponCollider, GUILayout.Height(30)))
        {
            _isDisableWeaponCollider = !_isDisableWeaponCollider;
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessOnlyIdle()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Only idle :" + _onlyIdle, GUILayout.Height(30)))
        {
            _onlyIdle = !_onlyIdle;
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessShowBattleHud()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Show Battle Hud : " +  _isShowBattleHud , GUILayout.Height(30)))
        {
            _isShowBattleHud = !_isShowBattleHud;
            if (BattleHudManager.Instance != null)
                BattleHudManager.Instance.transform.root.GetComponent<UIPanel>().alpha = _isShowBattleHud ? 1.0f : 0.0011f;

        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessShowTownHud()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Show Town Hud : " + _isShowTownHud, GUILayout.Height(30)))
        {
            _isShowTownHud = !_isShowTownHud;
            if (_isShowTownHud)
            {
                UIManager.Instance.OpenCurrencyBar();
                UIManager.Instance.OpenTownhudUINode("Cheat");
            }
            else
            {
                UIManager.Instance.CloseAllUIs();
                UIManager.Instance.CloseCurrencyBar();
            }
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessShowFPS()
    {
        bool stat = LevelManager.Instance.gameObject.GetComponent<FpsCounter>().enabled;
        if (GUILayout.Button("Show FPS : " + stat, GUILayout.Height(30)))
        {
            LevelManager.Instance.gameObject.GetComponent<FpsCounter>().enabled = !stat;
        }
    }

    static void ProcessDeleteAccount()
    {
        if (GUILayout.Button("Delete Account", GUILayout.Height(30)))
        {
            WWW wwwData = new WWW(SydanoUtils.LoginServerAddress + "/kill/" +
                                SydanoConfigs.PlayerId);
        }
    }

    static void ProcessDisconnetByApp()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Disconnet By App", GUILayout.Height(30)))
        {
            SydanoClient.Instance().Relogin();
        }
        GUILayout.EndHorizontal();
    }

    static void ProcessCrash()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Crash Now!", GUILayout.Height(30)))
        {
            Application.Quit();
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessDisableShowSceneObj()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Show Scene :" + _isShowSceneObj, GUILayout.Height(30)))
        {
            _isShowSceneObj = !_isShowSceneObj;
            GameObject go = GameObject.Find("env_root");
            if (go != null)
            {
                env = go;
            }
            env.SetActive(_isShowSceneObj);
        }
        if (GUILayout.Button("Show Scene Particles:" + _isShowSceneParticles, GUILayout.Height(30)))
        {
            _isShowSceneParticles = !_isShowSceneParticles;
            GameObject go = GameObject.Find("particle_effects");
            if (go != null)
            {
                effects = go;
            }
            effects.SetActive(_isShowSceneParticles);
        }
        GUILayout.EndHorizontal();
    }

    public static void ProcessTestMailBox()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Refresh All Mail", GUILayout.Height(30)))
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestRefreshMail(), OnCGSResponse);
        }
        GUILayout.EndHorizontal();
    }

    #region Suites
    static bool IsItemClassOK(RoleInfo.ItemClass itemClass)
    {
        if (itemClass == RoleInfo.ItemClass.All)
            return true;

        EW_CONST.ROLETYPE roleType = PlayerAccountManager.Instance.accountInfo.curRoleType;

        switch (itemClass)
        {
            case RoleInfo.ItemClass.Assassin:
                return roleType == EW_CONST.ROLETYPE.ASSASSIN;
            case RoleInfo.ItemClass.Warrior:
                return roleType == EW_CONST.ROLETYPE.WARRIOR;
            case RoleInfo.ItemClass.Paladin:
                return roleType == EW_CONST.ROLETYPE.PALADIN;
            case RoleInfo.ItemClass.Mage:
                return roleType == EW_CONST.ROLETYPE.MAGE;
            default:
                return false;
        }
    }
    static Dictionary<string, List<ItemDisplayData>> suites = new Dictionary<string, List<ItemDisplayData>>();
    static EW_CONST.ROLETYPE roleTypeForSuite = EW_CONST.ROLETYPE.NONE;
    public static void ProcessSuite()
    {
        if (roleTypeForSuite != PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleType)
        {
            suites.Clear();

            ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
            for (int i = 0; i < sortedItemsId.Count; i++)
            {
                string itemId = sortedItemsId[i];
                ItemDisplayData data = itemDataList.GetItemDisplayData(itemId);

                // Skip set gear info
                if (itemId.EndsWith("set"))
                    continue;

                if (data.itemType != RoleInfo.ItemTypes.Gear)
                    continue;

                List<ItemDisplayData> list = null;

                string[] strParts = itemId.Split('_');
                string keyStr = data.itemTier + strParts[strParts.Length - 1];
                if (!suites.ContainsKey(keyStr))
                {
                    suites[keyStr] = new List<ItemDisplayData>();
                }

                list = suites[keyStr];

                if (data.itemClass == RoleInfo.ItemClass.All || IsItemClassOK(data.itemClass))
                {
                    list.Add(data);
                }
            }

            roleTypeForSuite = PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleType;
        }

        foreach (var key in suites.Keys)
        {
            if (GUILayout.Button(key, GUILayout.Height(50)))
            {
                var suite = suites[key];
                foreach (var data in suite)
                {
                    if (IsItemClassOK(data.itemClass))
                    {
                        SydanoClient.Instance().SendBnMessage(CGSGenerator.TestAddItem(data.itemId, 1), OnCGSAddItem);
                    }
                }
            }
        }
    }
    #endregion Suites

    public static void ProcessGears()
    {
        GUILayout.BeginHorizontal();

        ItemDisplayDataList itemDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");

        // Gears
        _gearScrollPos = GUILayout.BeginScrollView(_gearScrollPos);
        if (_showSetGears)
        {
            foreach (string strSetGearId in _setGearIds)
            {
                if (GUILayout.Button(strSetGearId, GUILayout.Height(50)))
                {
                    List<string> itemIds = _setGearItems[strSetGearId];
                    for (int j = 0; j < itemIds.Count; ++j)
                    {
                        ItemDisplayData data = itemDataList.GetItemDisplayData(itemIds[j]);
                        if (IsItemClassOK(data.itemClass))
                        {
                            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestAddItem(itemIds[j], 1), OnCGSAddItem);
                        }
                    }
                }
            }
            ProcessSuite();
        }
        else
        {
            for (int i = 0; i < sortedItemsId.Count; ++i)
            {
                ItemDisplayData data = itemDataList.GetItemDisplayData(sortedItemsId[i]);
                if (_curFilter != RoleInfo.ItemFilters.All && data.itemFilter != _curFilter)
                    continue;

                int cnt = 1;

                if (gearItemsCnt.ContainsKey(data.itemId))
                {
                    cnt = gearItemsCnt[data.itemId];
                }

                cnt = int.Parse(GUILayout.TextField(cnt.ToString(), GUILayout.Width(50)));

                gearItemsCnt[data.itemId] = cnt;

                if (GUILayout.Button(data.itemId, GUILayout.Height(50), GUILayout.Width(300)))
                {
                    SydanoClient.Instance().SendBnMessage(CGSGenerator.TestAddItem(data.itemId, cnt), OnCGSAddItem);
                }
            }
        }


        GUILayout.EndScrollView();

        // Filters
        _filterScrollPos = GUILayout.BeginScrollView(_filterScrollPos, GUILayout.Width(180));

        foreach (string itemFilterStr in RoleInfo.ItemFilterStrings)
        {
            if (GUILayout.Button(itemFilterStr, GUILayout.Height(50)))
            {
                _curFilter = RoleInfo.GetItemFilterFromString(itemFilterStr);
                _showSetGears = false;
            }
        }

        // Button 'Set Gears'
        if (GUILayout.Button("Set Gears", GUILayout.Height(50)))
        {
            _showSetGears = true;
        }

        GUILayout.EndScrollView();

        GUILayout.EndHorizontal();
    }

    public static void ProcessMonsters()
    {
        GUILayout.BeginHorizontal();

        if (_monsterTable == null)
        {
            TextAsset ta = EWDataManager.Instance.LoadDataFromLocal("JsonData/MonsterDataData") as TextAsset;
            _monsterTable = SydanoJson.jsonDecode(ta.text) as Hashtable;
        }

        _actorScrollPos = GUILayout.BeginScrollView(_actorScrollPos);
        foreach (DictionaryEntry item in _monsterTable)
        {
            if (GUILayout.Button(item.Key.ToString(), GUILayout.Height(50)))
            {
                LevelManager.Instance.SpawnAC((item.Value as Hashtable)["ActorId"].ToString(),
                    ActionControllerManager.Instance.GetSelfPlayer().ThisTransform.position, 0.0f, item.Value as Hashtable, null, false);
            }
        }
        GUILayout.EndScrollView();

        GUILayout.EndHorizontal();
    }

    private void ProcessBattleEnd()
    {
        string categoryID = levelCnt;

        string battleStageType = string.Format("Start1-{0}", categoryID);
        if (GUILayout.Button(battleStageType, GUILayout.Height(50)))
        {
            string worldMapId = string.Format("chapter_1_{0}", categoryID);
            string battleStageId = string.Format("StoryK01L0{0}", categoryID);
            UIWorldMap.Fight(LevelManager.Categorys.PlayerStory, "chapter_1", worldMapId, battleStageId, string.Empty, string.Empty);
            
            levelCnt = (int.Parse(levelCnt) + 1).ToString();
        }

        if (GUILayout.Button("Victory", GUILayout.Height(50)))
        {
            LevelManager.Instance.EndLevel(LevelManager.EndLevelResult.Victory);
        }

        if (GUILayout.Button("Defeated", GUILayout.Height(50)))
        {
            LevelManager.Instance.EndLevel(LevelManager.EndLevelResult.Failed);
        }
    }

	private void ProcessNoCd()
	{
        if (GUILayout.Button("No CD is : " + _isNoCd, GUILayout.Height(50)))
		{
			_isNoCd = !_isNoCd;
		}
	}

	private void ProcessInvisible()
	{
        if (GUILayout.Button("Invincible : " + _invincible, GUILayout.Height(50)))
		{
            _invincible = !_invincible;
			if (_invincible)
				ObjectManager.Instance.GetMyActionController().agtAI.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
			else
				ObjectManager.Instance.GetMyActionController().agtAI.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
		}

        if (GUILayout.Button("1HitKill : " + _oneHitKill, GUILayout.Height(50)))
        {
            _oneHitKill = !_oneHitKill;
            if (_oneHitKill)
                ObjectManager.Instance.GetMyActionController().agtAI.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.ONEHITKILL);
            else
                ObjectManager.Instance.GetMyActionController().agtAI.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.ONEHITKILL);
        }

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("HP: ", GUILayout.Height(50)))
        {
            ActionController hero = ActionControllerManager.Instance.GetSelfPlayer();
            if (hero != null)
            {
                int HP = int.Parse(_deltaHPStr);
                if (HP != 0)
                {
                    hero.HP += HP;
                }
            }
        }
        _deltaHPStr = GUILayout.TextField(_deltaHPStr, GUILayout.Width(100), GUILayout.Height(50));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("ATT: ", GUILayout.Height(50)))
        {
            ActionController hero = ActionControllerManager.Instance.GetSelfPlayer();
            if (hero != null)
            {
                int ATT = int.Parse(_deltaATTStr);
                if (ATT != 0)
                {
                    hero._attrAttack.CurValue += ATT;
                }
            }
        }
        _deltaATTStr = GUILayout.TextField(_deltaATTStr, GUILayout.Width(100), GUILayout.Height(50));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("DEF: ", GUILayout.Height(50)))
        {
            ActionController hero = ActionControllerManager.Instance.GetSelfPlayer();
            if (hero != null)
            {
                int DEF = int.Parse(_deltaDEFStr);
                if (DEF != 0)
                {
                    hero._attrDefense.CurValue += DEF;
                }
            }
        }
        _deltaDEFStr = GUILayout.TextField(_deltaDEFStr, GUILayout.Width(100), GUILayout.Height(50));
        GUILayout.EndHorizontal();
	}

    private void ProcessUnlockAll()
    {
        if (GUILayout.Button("Unlock all", GUILayout.Height(50)))
        {
            Hashtable payload = new Hashtable();
            payload["messageType"] = "test.unlock_story";

            SydanoClient.Instance().SendBnMessage(payload, OnCgsResultUnlockAll, true);
        }
    }

    private void OnCgsResultUnlockAll(BnMessage msg)
    {
        Hashtable rspContent = null;

        if (msg.IsMessageSuccess())
        {
            rspContent = msg.GetRecvReturnData();
            PlayerAccountManager.Instance.accountInfo.curRoleInfo.Retrieve(rspContent);
        }
    }
	
	private void ProcessBattleNext()
	{
        if (GUILayout.Button("Next Battle", GUILayout.Height(50)))
		{
			LevelManager.Instance.FinishLevel();
		}
	}

    private void ProcessAIBro()
    {
        if (GUILayout.Button("CFP: " + _dontNeedChangeFormPoint.ToString(), GUILayout.Height(50)))
        {
            _dontNeedChangeFormPoint = !_dontNeedChangeFormPoint;
            if (_dontNeedChangeFormPoint)
            {
                ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", 5, 0, true);
            }
        }

        if (GUILayout.Button("CFPRdc: " + _noCFPReduce.ToString(), GUILayout.Height(50)))
        {
            _noCFPReduce = !_noCFPReduce;
        }

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("count: " + _setEnemyCountNextTrigger.ToString(), GUILayout.Height(50)))
        {
            _setEnemyCountNextTrigger = !_setEnemyCountNextTrigger;
        }
        if (_setEnemyCountNextTrigger)
        {
            _enemyCountNextTriggerString = GUILayout.TextField(_enemyCountNextTriggerString, GUILayout.Width(100), GUILayout.Height(50));            
        }
        if (GUILayout.Button("total count: " + _setEnemyTotalCountNextTrigger.ToString(), GUILayout.Height(50)))
        {
            _setEnemyTotalCountNextTrigger = !_setEnemyTotalCountNextTrigger;
        }
        if (_setEnemyTotalCountNextTrigger)
        {
            _enemyTotalCountNextTriggerString = GUILayout.TextField(_enemyTotalCountNextTriggerString, GUILayout.Width(100), GUILayout.Height(50));            
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("cam factor");
        _camTranslationFactor = GUILayout.TextField(_camTranslationFactor, GUILayout.Width(100), GUILayout.Height(50));            
		if (!string.IsNullOrEmpty(_camTranslationFactor))
		{
			float cam = float.Parse(_camTranslationFactor);
			if (cam > 0)
				EW2Camera._camTranslationFactor = cam;
		}
        GUILayout.EndHorizontal();

        if (GUILayout.Button("ClearLog", GUILayout.Height(50)))
        {
            DamageCounter.totalLog.Remove(0, DamageCounter.totalLog.Length);
        }
    }

    private void ProcessClearInventory()
    {
        if (GUILayout.Button("Clear Inventory", GUILayout.Height(50)))
        {
            Hashtable diff = new Hashtable();
            InventoryStorage inventory = new InventoryStorage(RoleInfo.ItemTypes.All);
            int cInventory = inventory.GetItemCount();
            for (int i = 0; i < cInventory; i++)
            {
                InventoryItem item = inventory.GetItem(i);
                if (item.IsGear())
                {
                    InventoryItemGear gear = item as InventoryItemGear;
                    if (!gear.isEquiped)
                        diff[item.slot] = item.count;
                }
                else
                    diff[item.slot] = item.count;
            }

            // 创建inventory_change消息
            ArrayList arrChanges = new ArrayList();
            Hashtable ht = CGSGenerator.InventoryChange(diff, arrChanges);

            SydanoClient.Instance().SendBnMessage(ht, (BnMessage msg) =>
            {
                if (msg.IsMessageSuccess())
                {
                    Hashtable rspContent = msg.GetRecvReturnData();
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(rspContent);

                    List<int> modifedSlots = new List<int>();
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(rspContent, ref modifedSlots);
                }
            }, true);
        }
    }

    private void ProcessLootCoinChest()
    {
        if (GUILayout.Button("Loot Coins", GUILayout.Height(50)))
        {
            LootManager.Instance.CheatLootCoins();
        }
    }

    private void ProcessClearMailBox()
    {
        if (GUILayout.Button("Clear MailBox", GUILayout.Height(50)))
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.CheatClearMailBox(), (BnMessage msg) =>
                {

                }, true);
        }
    }

    private void ProcessSwitchHeroMode()
    {
    }

	private void ProcessBattleLog()
	{
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.alignment = TextAnchor.LowerLeft;
		guiStyle.normal.textColor = Color.green;
		GUILayout.Label(DamageCounter.totalLog.ToString(), guiStyle);
		GUILayout.EndScrollView();
	}

	private void ProcessCheatMenuVisibility()
	{
		if(!_cheatsMenuVisible)
		{
			if(Input.touches.Length > 0 &&
			   (Input.GetTouch(0).phase != TouchPhase.Canceled || Input.GetTouch(0).phase != TouchPhase.Ended))
			{
				Vector3 touchPos = (Vector3)Input.GetTouch(0).position;
				touchPos.y = Screen.height - touchPos.y;
				float openCheatMenuAreaY = 0.0f;
				float openCheatMenuAreaX = 0.0f;
				Rect openCheatMenuArea = new Rect(openCheatMenuAreaX, openCheatMenuAreaY, _openCheatMenuAreaWidth, _openCheatMenuAreaHeight);
				
				if(touchPos.x > openCheatMenuArea.x && touchPos.x < openCheatMenuArea.x + openCheatMenuArea.width &&
				   touchPos.y > openCheatMenuArea.y && touchPos.y < openCheatMenuArea.y + openCheatMenuArea.height
				   )
				{
					_openCheatsMenuTimer += Time.deltaTime;
					
					if(_openCheatsMenuTimer > _openCheatsMenuTime)
					{
						_openCheatsMenuTimer = 0.0f;
						
						CheatMenuVisible = true;
						
					    if(GameObject.Find("UIManager") != null)
						{
						}
					}
				}
			}
			else
			{
				_openCheatsMenuTimer = 0.0f;
			}
		}
	}
	
	private void Update()
	{
		ProcessCheatMenuVisibility();
	}
	
	private void OnGUI()
	{	
		// Style
		if(_boxStyle == null)
		{
            _boxStyle = new GUIStyle(GUI.skin.box);
            _boxStyle.normal.background = _boxTexture;
		}
		
		if(_cheatsMenuVisible)
		{
            if (_lodLevel == -1)
            {
                _lodLevel = GameSettings.Instance.LODSettings.GetDeviceLevel();
            }

			_cheatMenuWidth = (float)Screen.width * _cheatMenuWidthPercentage;
			_cheatMenuHeight = (float)Screen.height * _cheatMenuHeightPercentage;
			
			GUI.BeginGroup(new Rect(Screen.width / 2 - _cheatMenuWidth / 2, Screen.height - _cheatMenuHeight, _cheatMenuWidth, _cheatMenuHeight));

			// Background
			GUI.Box(new Rect(0,0,_cheatMenuWidth,_cheatMenuHeight), string.Empty, _boxStyle);
			
			// What will be displayed
			GUILayout.BeginArea(new Rect(_cheatMenuBorderX, _cheatMenuBorderY, _cheatMenuWidth - (_cheatMenuBorderX * 2.0f), _cheatMenuHeight - (_cheatMenuBorderY * 2.0f)));
			
			GUIStyle middleTextStyle = GUI.skin.GetStyle("Label");
			middleTextStyle.alignment = TextAnchor.MiddleCenter;
			
            GUILayout.BeginHorizontal();
			// The cheat menu panels
            ProcessCheatPanel();

			// Close Cheat Menu
            ProcessCloseCheatMenu();
            GUILayout.EndHorizontal();

			// Show the selected panel
			switch(_cheatPanel)
			{
				case 0:
                    GUILayout.BeginHorizontal();
                    GUILayout.BeginVertical(GUILayout.Width(300));
					ProcessGetSC();
					ProcessGetHC();
                    ProcessGetExp();
                    ProcessAddHP();
                    ProcessChangeEnergy();
                    ProcessChangeBp();
                    ProcessChangeAp();
                    ProcessUnlockConstellation();
                    ProcessLockConstellation();
                    ProcessResetTrainingLevel();
                    ProcessAddFriend();
                    GUILayout.EndVertical();
                    GUILayout.BeginVertical(GUILayout.Width(300));
					ProcessGetPlayerId();
					ProcessGetMail();
                    ProcessChangeFPS();
                    ProcessHelpShift();
                    ProcessAddVP();
                    ProcessShowItemID();
                    ProcessEnableMage();
                    ProcessErrorCode();
                    GUILayout.EndVertical();
                    GUILayout.EndHorizontal();
					break;
				case 1:
                    GUILayout.BeginVertical();
                    ProcessGears();
                    GUILayout.EndVertical();
					break;
				case 2:
                    GUILayout.BeginHorizontal();
                    GUILayout.BeginVertical(GUILayout.Width(150));
					ProcessBattleNext();
					ProcessBattleEnd();
                    ProcessUnlockAll();
                    ProcessAIBro();
                    GUILayout.EndVertical();
                    GUILayout.BeginVertical(GUILayout.Width(150));
					ProcessSwitchHeroMode();
					ProcessNoCd();
					ProcessInvisible();
                    ProcessClearInventory();
                    ProcessLootCoinChest();
                    ProcessClearMailBox();
                    GUILayout.EndVertical();
					ProcessBattleLog();
                    GUILayout.EndHorizontal();
					break;
				case 3:
                    GUILayout.BeginHorizontal();
                    ProcessMonsters();
                    GUILayout.EndHorizontal();
					break;
                case 4:
                    GUILayout.BeginVertical(GUILayout.Width(350));
                    ProcessPlayerZhuji();
                    ProcessLoginRewardServerTime();
                    ProcessLoginRewardClear();
                    ProcessTutorialOneStep();
                    GUILayout.EndVertical();
                    break;
                case 5:
                    GUILayout.BeginHorizontal();
                    GUILayout.BeginVertical(GUILayout.Width(150));
                    ProcessPlayEffect();
                    ProcessDisableShowSceneObj();
                    ProcessAdvanceEffect();
                    ProcessChangeGraphicLOD();
                    ProcessBloomEffect();
                    ProcessDisableWeaponCollider();
                    ProcessOnlyIdle();
                    ProcessShadowEffect();
                    GUILayout.EndVertical();
                    GUILayout.BeginVertical();
                    ProcessShowBattleHud();
                    ProcessShowTownHud();
                    ProcessShowFPS();
                    GUILayout.EndVertical();
                    GUILayout.EndHorizontal();
                    break;
                case 6:
                    GUILayout.BeginVertical(GUILayout.Width(150));
                    ProcessDisconnetByApp();
                    ProcessCrash();
                    ProcessDeleteAccount();
                    GUILayout.EndVertical();
                    break;
				default:
					break;
			}
			
			GUILayout.EndArea();
			
			GUI.EndGroup();
		}
	}

    void ProcessPlayerZhuji()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Zhuji!" + _isZhuji, GUILayout.Height(30)))
        {
            _isZhuji = !_isZhuji;
            if (_isZhuji)
                ObjectManager.Instance.GetMyActionController().agtAI.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
            else
                ObjectManager.Instance.GetMyActionController().agtAI.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
        }
        GUILayout.EndHorizontal();
    }

    void ProcessLoginRewardServerTime()
    {
        GUILayout.BeginHorizontal();
        _loginRewardServerTime = GUILayout.TextField(_loginRewardServerTime, GUILayout.Width(280), GUILayout.Height(90));
        if (GUILayout.Button("LoginReward ServerTime", GUILayout.Height(90)))
        {
            if (Singleton<UILoginRewardManager>.Instance.CheatLoginReward(true, _loginRewardServerTime))
            {
                SydanoClient.Instance().SendBnMessage(CGSGenerator.CheatLoginRewardServerTime(_loginRewardServerTime), (BnMessage msg) =>
                {
                    if (msg.IsMessageSuccess())
                    {

                    }
                }, true);
            }
        }
        GUILayout.EndHorizontal();
    }

    void ProcessLoginRewardClear()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("LoginReward Clear", GUILayout.Height(30)))
        {
            // 清除登录数据，则必定可弹一次奖励面板
            Singleton<UILoginRewardManager>.Instance.CheatLoginReward(false, _loginRewardServerTime);

            SydanoClient.Instance().SendBnMessage(CGSGenerator.CheatLoginRewardClear(), (BnMessage msg) =>
            {
                if (msg.IsMessageSuccess())
                {

                }
            }, true);
        }
        GUILayout.EndHorizontal();
    }

    void ProcessTutorialOneStep()
    {
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        if (GUILayout.Button("Tutorial cheat " + (_tutorialCheatEnable ? "enable" : "disable") + " - " + _tutorialName, GUILayout.Height(30)))
        {
            _tutorialCheatEnable = !_tutorialCheatEnable;
            if(_tutorialCheatEnable)
            {
                var needActiveTutorial = Singleton<TutorialManager>.Instance.GetNeedActiveTutorial();
                if(needActiveTutorial != null)
                {
                    needActiveTutorial.SubStep = 0;
                }
            }
            else
            {
                Singleton<TutorialManager>.Instance.RefreshCurrentTutorialName();
            }
        }

        if (GUILayout.Button("Tutorial complete all", GUILayout.Height(30)))
        {
            var completeNames = new List<string>();
            foreach(var tutorialData in Singleton<TutorialManager>.Instance.Data._dataList)
            {
                if(!Singleton<TutorialManager>.Instance.SaveData.ContainsKey(tutorialData._name))
                {
                    Singleton<TutorialManager>.Instance.SaveData.Add(tutorialData._name, true);
                }
                else
                {
                    Singleton<TutorialManager>.Instance.SaveData[tutorialData._name] = true;
                }
                completeNames.Add(tutorialData._name);
            }
            SydanoClient.Instance().SendBnMessage(CGSGenerator.TestCompleteAllTutorials(completeNames.ToArray()), (BnMessage msg) =>
            {
				Singleton<TutorialManager>.Instance.RefreshCurrentTutorialName();
			}, true);
        }

        _tutorialScrollPos = GUILayout.BeginScrollView(_tutorialScrollPos);
        foreach (var tutorialData in Singleton<TutorialManager>.Instance.Data._dataList)
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(Singleton<TutorialManager>.Instance.IsCompleteTutorial(tutorialData) ? "DONE - " + tutorialData._name : tutorialData._name, GUILayout.Height(30)))
            {
                _tutorialName = tutorialData._name;
            }
            if (GUILayout.Button("complete", GUILayout.Height(30)))
            {
                if (!Singleton<TutorialManager>.Instance.SaveData.ContainsKey(tutorialData._name))
                {
                    Singleton<TutorialManager>.Instance.SaveData.Add(tutorialData._name, true);
                }
                else
                {
                    Singleton<TutorialManager>.Instance.SaveData[tutorialData._name] = true;
                }
                SydanoClient.Instance().SendBnMessage(CGSGenerator.TestCompleteTutorial(tutorialData._name), (BnMessage msg) =>
                {
                    Singleton<TutorialManager>.Instance.RefreshCurrentTutorialName();
                }, true);
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }

	// Cheat panel
	private void ProcessCheatPanel()
	{
		for(int i = 0; i < _panelNames.Length; i++)
		{
			if(_cheatPanel == i)
			{
				GUI.color = Color.green;
			}
			if(GUILayout.Button(_panelNames[i], GUILayout.MaxWidth((float)(Screen.width / (_panelNames.Length + 1))), GUILayout.MinHeight(70.0f)))
			{
				_cheatPanel = i;
			}
			GUI.color = Color.white;
		}
	}
	
	// Close cheat menu
	private void ProcessCloseCheatMenu()
	{
		GUI.color = Color.green;
		if(GUILayout.Button("Close Cheats", GUILayout.ExpandWidth(true), GUILayout.MinHeight(70.0f)))
		{
			CheatMenuVisible = false;
			
		    if(GameObject.Find("UIManager") != null)
			{
			}
		}
		GUI.color = Color.white;
	}
}
#endif
