/*
 * Drives the character screen. Opening fills the name, guild, level, VIP and power labels from the
 * current account, starts a 3D preview of the equipped character, and sets which side buttons and
 * tips show. The all-characters button replaces this page with a player detail page fetched from
 * the server, and that page's close callback brings this page and the preview back. LockButtons
 * lets other code disable every listed button but one and later restore them, using a snapshot
 * that OnOpenNode takes. AdvanceEffectMgr is switched off while the node is open and back on when
 * it closes.
 */
using UnityEngine;
using System.Collections;

public class UICharUpdate : UINodeDelegate
{
    public UILabel _nickName;
    public UILabel _vip;
    public UILabel _guildName;
    public UILabel _guildLabel;
    public UILabel _level;
    public UILabel _ps;
    public UIPlayerDetail _playerDetailPage;
    public GameObject _curCharPage;
    public UIButton _constellationButton;
    public UILabel _constellationUnlockTip;
    public GameObject _skillTip;
    public GameObject _trainingTip;
    public GameObject _constellationTip;

    /// <summary>
    /// Found once in Awake under CurCharPage/PreviewAnchor, so that path must exist before
    /// OnDisable or any open handler uses it.
    /// </summary>
    private UIPreview _charPreview;

    public BoxCollider[] _allButtons;
    /// <summary>
    /// One saved enabled flag per entry of _allButtons, at the same index; rebuilt on each
    /// OnOpenNode and read by LockButtons.
    /// </summary>
    private bool[] _lastButtonCollidersStates;

    private void Awake()
    {
        InitUINode();
    }

    private void Start()
    {
        AlignGuildLabel();
    }

    private void OnDisable()
    {
        // Clears the preview whenever the object is disabled, so the model does not linger into
        // the next open, which builds it again.
        _charPreview.CleanAll();
        _charPreview.ResetPlayerOffset();
    }

    public override void OnOpenNode()
    {
        GameManager.Instance.CurPlayerModeStatus = GameManager.PlayerModStatus.PMS_INVENTORY;

        _playerDetailPage.gameObject.SetActive(false);
        _curCharPage.gameObject.SetActive(true);

        StartCoroutine(InitPreview());

        AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;

        _nickName.text = accountInfo.nickName;
        // A null or empty guild name shows as ": --", and a guild named Foo shows as ": Foo".
        _guildName.text = ": " + (string.IsNullOrEmpty(accountInfo.guildName) ? "--" : accountInfo.guildName);

        _level.text = "LV." + accountInfo.curRoleInfo.level.ToString();
        _vip.text = "VIP " + accountInfo.vip.ToString();
        _ps.text = accountInfo.curRoleInfo.TotalPowerScore.ToString();

        // Disabled here and re-enabled in OnCloseNode, so the two calls stay paired across each
        // open and close.
        Singleton<AdvanceEffectMgr>.Instance.enabled = false;

        transform.FindChild("CurCharPage/Close").GetComponent<UIButton>().isEnabled = true;
        transform.FindChild("CurCharPage/LeftAnchor/all_char_button").GetComponent<UIButton>().isEnabled = true;

        // Rebuilt on every open, so the states LockButtons(false) restores are those present at
        // this point of opening.
        InitButtonCollidersStates();

        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenCharUpdate);

        // The training button stays hidden until the ProficiencyUpdate tutorial has started at
        // least once.
        transform.FindChild("CurCharPage/RightAnchor/training_button").gameObject.SetActive(
            !Singleton<TutorialManager>.Instance.IsTutorialNeverStart("ProficiencyUpdate"));

        //constellation button
        if (Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial())
        {
            // Constellation is shown only after all normal tutorials are done, and it is clickable
            // from level 10; at level 9 the button is disabled and the tip shows IDS_UNLOCK_LEVEL
            // formatted with 10.
            _constellationButton.gameObject.SetActive(true);
            if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= 10)
            {
                _constellationButton.isEnabled = true;
                _constellationUnlockTip.gameObject.SetActive(false);
            }
            else
            {
                _constellationButton.isEnabled = false;
                string originalContent = Localization.instance.Get("IDS_UNLOCK_LEVEL");
                string content = string.Format(originalContent, 10);
                _constellationUnlockTip.gameObject.SetActive(true);
                _constellationUnlockTip.text = content;
            }
        }
        else
        {
            _constellationButton.gameObject.SetActive(false);
        }
        
        // Each tip is toggled from a live check, so the tips reflect the state at every open.
        _skillTip.SetActive(Singleton<SkillUpgradeManager>.Instance.CheckUpgradableSkill());
        _trainingTip.SetActive(PlayerAccountManager.Instance.accountInfo.curRoleInfo.IsHaveAvailableTrainingItem());
        _constellationTip.SetActive(PlayerAccountManager.Instance.accountInfo.curRoleInfo.IsHaveEmptyConstellationSocket());
    }

    public override void OnCloseNode()
    {
        // RemoveNodeClosedCallback is called before CloseNode so that closing the detail page
        // along with this node does not go through the callback set in Message_all_char_button,
        // which would show this page again and restart the preview.
        if (_playerDetailPage.gameObject.activeSelf)
        {
            _playerDetailPage.RemoveNodeClosedCallback();
            _playerDetailPage.CloseNode();
        }

        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnCloseCharUpdate);

        Singleton<AdvanceEffectMgr>.Instance.enabled = true;
    }

    void Message_Close()
    {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        Close();

        UIManager.Instance.OpenTownhudUINode("Inventory");
    }

    void Message_training_button()
    {
        UIManager.Instance.OpenUINode("UITraining", "UICharUpdate");
    }

    void Message_constellation_button()
    {
        UIManager.Instance.OpenUINode("UIConstellation", "UICharUpdate");
    }

    void Message_skill_button()
    {
        UIManager.Instance.OpenUINode("UISkillManage", "UICharUpdate");
    }

    void Message_all_char_button()
    {
        // The detail page is activated before the request is sent; on failure it stays active and
        // only an error box is shown.
        _playerDetailPage.gameObject.SetActive(true);

        SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPlayerDetail(string.Empty), bnMessage =>
        {
            System.Collections.Hashtable results = bnMessage.GetRecvReturnData();
            if (results != null)
            {
                // This callback runs when the detail page closes and undoes the hiding done just
                // below by restoring the current page and its preview.
                _playerDetailPage.OpenNode(string.Empty, results, () =>
                {
                    _curCharPage.SetActive(true);
                    StartCoroutine(InitPreview());
                });

                _curCharPage.SetActive(false);
                _charPreview.CleanAll();
                _charPreview.ResetPlayerOffset();
            }
            else
            {
                int errorCode = bnMessage.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
        },
        true);
    }

    private void InitUINode()
    {
        _charPreview = transform.FindChild("CurCharPage/PreviewAnchor/PerviewCtrl").GetComponent<UIPreview>();
    }

    /// <summary>
    /// All setup runs synchronously inside StartCoroutine before the single yield, and the
    /// coroutine ends one frame later. The camera rect confines the preview to the left half of the
    /// screen, and the model is lowered by 0.25 units.
    /// </summary>
    IEnumerator InitPreview()
    {
        _charPreview.InitializePreview(PlayerAccountManager.Instance.accountInfo.curRoleInfo.roleType,
                                        PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetCurrentEquipedGearIds(),
                                        UIPreview.MenuTypes.Inventory);
        _charPreview.FaceToCamera();
        _charPreview.SetPlayerOffset(new Vector3(0.0f, -0.25f, 0.0f));
        _charPreview._playerCamera.rect = new Rect(0.0f, 0.0f, 0.5f, 1.0f);
        yield return null;
    }

    /// <summary>
    /// With bLockAll true, it saves every collider's flag, enables only buttons whose GameObject
    /// name equals exceptButtonName, and matches each UIButton's look to its flag. It returns the
    /// last matching transform, or null if none matches. With false, it restores the saved flags
    /// and returns null. OnOpenNode must have run first so the saved array exists. Locking twice
    /// without unlocking saves the already locked states, and a later unlock restores those.
    /// </summary>
    public Transform LockButtons(bool bLockAll, string exceptButtonName = "")
    {
        Transform result = null;

        if (bLockAll)
        {
            for (int i = 0; i < _allButtons.Length; i++)
            {
                //save last states
                _lastButtonCollidersStates[i] = _allButtons[i].enabled;

                bool enabled = _allButtons[i].transform.name == exceptButtonName;
                _allButtons[i].enabled = enabled;
                UIButton uiButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (uiButton)
                {
                    uiButton.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }

                if (enabled)
                {
                    result = _allButtons[i].transform;
                }
            }
        }
        else
        {
            for (int i = 0; i < _allButtons.Length; i++)
            {
                bool enabled = _lastButtonCollidersStates[i];
                _allButtons[i].enabled = enabled;
                UIButton uiButton = _allButtons[i].transform.GetComponent<UIButton>();
                if (uiButton)
                {
                    uiButton.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
            }
        }

        return result;
    }

    private void InitButtonCollidersStates()
    {
        _lastButtonCollidersStates = new bool[_allButtons.Length];
        for (int i = 0; i < _allButtons.Length; i++)
        {
            _lastButtonCollidersStates[i] = _allButtons[i].enabled;
        }
    }

    /// <summary>
    /// Places the guild caption left of the name label. With a name 200 wide and a caption 80 wide,
    /// x = -100 - 40 = -140, while y and z are 0. This runs once in Start, so later changes to the
    /// name width are not followed.
    /// </summary>
    private void AlignGuildLabel()
    {
        Vector3 pos = new Vector3();
        pos.x = (-_guildName.width) * 0.5f - _guildLabel.width * 0.5f;
        _guildLabel.transform.localPosition = pos;
    }
}
