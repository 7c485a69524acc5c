/*
 * Runs the character-class picker. It labels each role toggle with its level or a new-character
 * tag, keeps accountInfo.curRoleType in step with whichever toggle is switched on, and refreshes
 * the title, intro text and 3D model on each change. Toggle handlers pass only on-notifications to
 * OnClassChange, which counts switches in choosenCnt for the tracking events. The next button
 * plays the select animation, resets and re-requests the role data, and Roleupdated then hands
 * DoNext to the stage. DoNext either loads the town or goes back to the continue screen.
 */
using UnityEngine;

public class UISelectChar : UINodeDelegate
{
	public UIToggle[] _classToggles;
	public UILabel[] _playerLevelLabels;
	public UILabel _classTitle;
	public UILabel _classDetail;

	[ObjectToPath(typeof(GameObject))]
	public string _player3dStatePrefabPath;
	private GameObject _player3dStateObj;
	private Player3dStage _player3dState;
	/// <summary>
	/// Counts class switches since the node opened and is sent as n_char with each tracking event.
	/// </summary>
	private int choosenCnt = 0;

    private const EW_CONST.ROLETYPE _defaultRoleType = EW_CONST.ROLETYPE.WARRIOR;

	public override void OnOpenNode ()
	{
		base.OnOpenNode ();

		choosenCnt = 0;

		// selectIndex indexes _classToggles by the role's integer value. With no role yet it stays
		// 0, and the account is given the default warrior role.
		int selectIndex = 0;
		if(PlayerAccountManager.Instance.accountInfo.curRoleType != EW_CONST.ROLETYPE.NONE)
		{
			selectIndex = (int)PlayerAccountManager.Instance.accountInfo.curRoleType;
        }
		else
		{
            PlayerAccountManager.Instance.accountInfo.curRoleType = _defaultRoleType;
		}

		// Every role from WARRIOR up to COUNT needs an entry in roleInfoDict and a label at its
		// integer index in _playerLevelLabels. Played roles show the localized level; unplayed
		// ones show the IDS_NEW_MC text.
		for(EW_CONST.ROLETYPE i = EW_CONST.ROLETYPE.WARRIOR; i < EW_CONST.ROLETYPE.COUNT; ++i)
		{
			int level = PlayerAccountManager.Instance.accountInfo.roleInfoDict[i].level;
			bool isPlayed = PlayerAccountManager.Instance.accountInfo.roleInfoDict[i].isPlayed;
			_playerLevelLabels[(int)i].text = isPlayed ? string.Format(Localization.instance.Get("IDS_LV"), level) : Localization.instance.Get("IDS_NEW_MC");
		}
		
		if(_player3dState == null)
		{
			_player3dState = GameObject.FindObjectOfType<Player3dStage>();
		}

        _classToggles[(int)EW_CONST.ROLETYPE.MAGE].gameObject.SetActive(EWCheat._isEnablePaladinRole);
        _classToggles[(int)EW_CONST.ROLETYPE.PALADIN].gameObject.SetActive(EWCheat._isEnablePaladinRole);


        // When the saved role's toggle is already on, RefreshInfo is called here; otherwise this
        // method only switches the toggle on and makes no refresh itself.
        if (_classToggles[selectIndex].value)
		{
			RefreshInfo();
		}
		else
		{
			_classToggles[selectIndex].value = true;
		}

        SoundManager.Instance.PlayBGM("bgm_main_theme");
    }

	public override void OnCloseNode ()
	{
		base.OnCloseNode();				
		_player3dState.Clear();
		_player3dState = null;
		Object.Destroy(_player3dStateObj);
		_player3dStateObj = null;
	}

	void Message_warrior(object obj)
	{
        GameObject selectObj = obj as GameObject;
        // Only a sender whose toggle is now on passes, so an off notification changes nothing.
        if (selectObj != null && selectObj.GetComponent<UIToggle>().value )
        {
            OnClassChange(EW_CONST.ROLETYPE.WARRIOR, _classToggles[0].value);
        }
	}

	void Message_mage(object obj)
	{
        GameObject selectObj = obj as GameObject;
		if (selectObj != null && selectObj.GetComponent<UIToggle>().value )
        {
            OnClassChange(EW_CONST.ROLETYPE.MAGE, _classToggles[2].value);
        }
	}
	
	void Message_assassin(object obj)
	{
        GameObject selectObj = obj as GameObject;
        if (selectObj != null && selectObj.GetComponent<UIToggle>().value)
        {
            OnClassChange(EW_CONST.ROLETYPE.ASSASSIN, _classToggles[1].value);
        }
	}

    void Message_paladin(object obj)
    {
        GameObject selectObj = obj as GameObject;
        if (selectObj != null && selectObj.GetComponent<UIToggle>().value)
        {
            OnClassChange(EW_CONST.ROLETYPE.PALADIN, _classToggles[3].value);
        }
    }

	void Message_next_button()
	{
		_player3dState.PlaySelectAnimation();

        // The array is indexed by the current role's integer value, so its order must match the
        // role enum order.
        string[] selectSfx = { "sfx_select_warrior", "sfx_select_assassin", "sfx_select_mage", "sfx_select_paladin" };
        SoundManager.Instance.PlaySoundEffect(selectSfx[(int)PlayerAccountManager.Instance.accountInfo.curRoleType]);

		// The role data is reset before it is requested, and Roleupdated is registered before the
		// request is sent; DoNext removes that callback again.
		PlayerAccountManager.Instance.accountInfo.curRoleInfo.ResetData();
		PlayerAccountManager.Instance.RegisterCallbackOnRoleUpdated(Roleupdated);
		PlayerAccountManager.Instance.RequestRoleInfo();

		PluginManager.Instance.TraceOnEvent(PlayerAccountManager.Instance.accountInfo.curRoleType.ToString(), "PROG", "CHARACTER_CHOSEN", string.Empty, true, PluginManagerConst.MissionID, null
		                     ,"rec_ps",PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString()
		                     ,"n_char", choosenCnt.ToString()
		                     ,"playmode", string.IsNullOrEmpty(LevelManager.Instance.CurrentAiBroId) ? "MISSION_SOLO_MODE" : "MISSON_MULTIPLAYER_MODE");
	}
	
	private void OnClassChange(EW_CONST.ROLETYPE curType, bool isActive)
	{
		if (isActive)
		{
			// The switch is recorded on the account before RefreshInfo runs, because RefreshInfo
			// reads curRoleType to pick its text keys.
			PlayerAccountManager.Instance.accountInfo.curRoleType = curType;
			RefreshInfo();

			choosenCnt ++;
			PluginManager.Instance.TraceOnEvent(PlayerAccountManager.Instance.accountInfo.curRoleType.ToString(), "PROG", "CHARACTER_SWITCHED", string.Empty, true, PluginManagerConst.MissionID, null
			                     ,"rec_ps",PlayerAccountManager.Instance.accountInfo.curRoleInfo.TotalPowerScore.ToString()
			                     ,"n_char", choosenCnt.ToString()
			                     ,"playmode", string.IsNullOrEmpty(LevelManager.Instance.CurrentAiBroId) ? "MISSION_SOLO_MODE" : "MISSON_MULTIPLAYER_MODE");
		}
	}
	
	private void RefreshInfo()
	{
        string curRoleTypeStr = RoleInfo.ConvertRoleTypeFromEnumToStr(PlayerAccountManager.Instance.accountInfo.curRoleType).ToUpper();
        _classTitle.text = Localization.instance.Get("IDS_" + curRoleTypeStr);
        // The key is IDS_ plus the upper-cased role string, with _INTRO appended for the
        // description.
        _classDetail.text = Localization.instance.Get("IDS_" + curRoleTypeStr + "_INTRO");
		_player3dState.InitPlayer();
	}

	private void Roleupdated()
	{
		if(_player3dState == null)
		{
			_player3dState = GameObject.FindObjectOfType<Player3dStage>();
		}
		
		if (_player3dState != null)
		{
			_player3dState.DoGoNext(DoNext);
		}
		else
		{
			DoNext();
		}
	}

	private void DoNext() {
		Close();
        GachaManager.Instance.WriteDataFromRecord();

		PlayerAccountManager.Instance.DeregisterCallbackOnRoleUpdated(Roleupdated);
		// A NONE role falls back to warrior so the roleInfoDict lookup below has a real key.
		if(PlayerAccountManager.Instance.accountInfo.curRoleType == EW_CONST.ROLETYPE.NONE)
		{
			PlayerAccountManager.Instance.accountInfo.curRoleType = EW_CONST.ROLETYPE.WARRIOR;
		}
		// The town is loaded when the continue screen asked for a fresh pick (NeedShowSelectChar)
		// or when the chosen role has never been played. The flag is cleared and the role marked
		// played, so the next pass goes to ContinueChar instead.
		if(SelectChar.NeedShowSelectChar || !PlayerAccountManager.Instance.accountInfo.roleInfoDict[PlayerAccountManager.Instance.accountInfo.curRoleType].isPlayed)
		{
			SelectChar.NeedShowSelectChar = false;
			
			PlayerAccountManager.Instance.accountInfo.roleInfoDict[PlayerAccountManager.Instance.accountInfo.curRoleType].isPlayed = true;
			
            LoadingLevel.NextLoadType = LoadingLevel.LoadType.LoadTown;
            Application.LoadLevel("loadinglevel");
		}
		else
		{
			UIManager.Instance.OpenUINode("ContinueChar");
		}
	}
}
