/*
 * Runs an on-screen virtual pad: a floating joystick that appears where the touch begins, plus
 * press/release buttons, and turns both into messages sent through ManagerEventDispatcher. Press
 * handlers only set flags or start tracking a touch. Update then reads the tracked touch each
 * frame, moves the knob, sends direction messages, turns each set button flag into one pressed
 * message, and ticks the cooldown agents. Release handlers send their released or stop message at
 * once. Dispatcher events pick the visible button group, set cooldowns and unlock the joystick
 * once a player is born, and the static Instance points at the most recently awakened pad.
 */
using UnityEngine;

public class PadManager : MonoBehaviour {

    public Transform _joystick;
    public Transform _joystick_start;
    public BoxCollider _joystick_touchzone;
    public UIEventTrigger[] _buttons;
    /// <summary>
    /// Minimum length of the joystick vector, in UI units, for JoystickPressed to be true.
    /// </summary>
    public float _joystickDeadZone;
    /// <summary>
    /// Farthest the knob may sit from where it appeared; a finger beyond it drags _joystickCenter
    /// along in Update.
    /// </summary>
    public float _joystickRadius;
    /// <summary>
    /// Point the direction is measured from, in UI units; it starts at the touch-down point and
    /// follows the finger once the finger goes past the radius.
    /// </summary>
    Vector2 _joystickCenter;
    /// <summary>
    /// Touch-down point, fixed while pressed, so the drawn knob stays within the radius of where
    /// the joystick appeared even after _joystickCenter moves.
    /// </summary>
    Vector2 _joystickCenterBackup;
    Vector2 _joystickDir;
    /// <summary>
    /// UIRoot height in UI units, read in Start; the touch zone sizing and GetTouchPosition both
    /// scale by it.
    /// </summary>
    float _manualHeight;
    private bool _joystickState;
    /// <summary>
    /// NGUI touch id of the finger that pressed the joystick; GetTouchPosition reads only this
    /// touch.
    /// </summary>
    private int _joystickId;

    /// <summary>
    /// One flag per entry in _buttons, set by OnPressAttackN and cleared by Update after it sends
    /// the pressed message, so each press yields one pressed message on the next frame.
    /// </summary>
    private bool[] _buttonStates;
    public GameObject[] _btnGroupList;
    public SkillButtonCdAgent[] _skillButtonCdAgents;
    public SkillButtonCdAgent[] _skillButtonCdAgents2;
    /// <summary>
    /// False until onActiveJoyStick runs; the joystick press and release handlers do nothing before
    /// then.
    /// </summary>
    private bool _canUseStick;
    /// <summary>
    /// Guards RegCommon and UnRegCommon so repeated calls add or remove each handler only once.
    /// </summary>
    private bool _isRegCommon;

    private static PadManager __inst = null;
    public static PadManager Instance {
        get {
            return PadManager.__inst;
        }
    }

    /// <summary>
    /// Sets the static instance, hides every button group (index -1 matches none) and subscribes to
    /// dispatcher events, all before any Start runs.
    /// </summary>
    void Awake() {
        PadManager.__inst = this;

        SetPadBtnGroup(-1);

        RegCommon();
    }

    /// <summary>
    /// Clears the static instance and unsubscribes so the dispatcher stops calling into this
    /// destroyed object.
    /// </summary>
    void OnDestroy() {
        PadManager.__inst = null;

        UnRegCommon();
    }

    // Use this for initialization
    void Start()
    {
        _buttonStates = new bool[this._buttons.Length];

        // Resizes the joystick touch zone to half the screen width and the full height in UI
        // units. Example: 1920x1080 with manualHeight 720 gives manualWidth 1280, so the box is
        // 640x720 with its center at (-320, -360).
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        this._manualHeight = root.manualHeight;
        Vector3 center = this._joystick_touchzone.center;
        Vector3 size = this._joystick_touchzone.size;
        // UI width that keeps the screen aspect at the fixed UI height.
        float manualWidth = (float)Screen.width / (float)Screen.height * _manualHeight;
        center.x = -manualWidth * 0.25f;
        center.y = -this._manualHeight * 0.5f;
        size.x = manualWidth * 0.5f;
        size.y = this._manualHeight * 1f;
        this._joystick_touchzone.center = center;
        this._joystick_touchzone.size = size;

        // Init with its default argument enables every cooldown agent at start.
        for ( int i = 0; i < _skillButtonCdAgents.Length; ++ i ) {
            _skillButtonCdAgents[i].Init();
        }

        for (int i = 0; i < _skillButtonCdAgents2.Length; ++i) {
            _skillButtonCdAgents2[i].Init();
        }
    }

    public void UnRegCommon() {
        if ( !_isRegCommon )
            return;

        _isRegCommon = false;

        ManagerEventDispatcher.UnRegCommon("UIBATTLE_PADBTNSET_CHANGE", ChangePadBtnSet);
        ManagerEventDispatcher.UnRegCommon("UIBATTLE_PADBTN_CHANGE", RefreshButton);
        ManagerEventDispatcher.UnRegCommon("ON_PLAYER_BORN", onActiveJoyStick);
        ManagerEventDispatcher.UnRegCommon("ENABLE_BUTTON", onButtonEnable);
    }

    public void RegCommon() {
        if ( _isRegCommon )
            return;

        _isRegCommon = true;

        ManagerEventDispatcher.RegCommon("UIBATTLE_PADBTNSET_CHANGE", ChangePadBtnSet);
        ManagerEventDispatcher.RegCommon("UIBATTLE_PADBTN_CHANGE", RefreshButton);
        ManagerEventDispatcher.RegCommon("ON_PLAYER_BORN", onActiveJoyStick);
        ManagerEventDispatcher.RegCommon("ENABLE_BUTTON", onButtonEnable);
    }

    /// <summary>
    /// Shows or hides one button by its index in _buttons. When showing, the group at groupID is
    /// activated too, but hiding leaves the group as it is. Returns the button's transform, or null
    /// when there are no groups.
    /// </summary>
    public Transform ShowButton(int index, int groupID, bool toShow)
    {
        if (_btnGroupList.Length == 0)
        {
            return null;
        }
		
        if (toShow)
            _btnGroupList[groupID].SetActive(toShow);

        this._buttons[index].gameObject.SetActive(toShow);

        return this._buttons[index].transform;
    }

    /// <summary>
    /// Fills both skill-button rows from the self player's first two skill maps, skipping configs
    /// whose skill name has no SkillData. Only row one also sets the enabled state: non-normal
    /// skills found in the current role's skillsDict get Init(), and all others are greyed out with
    /// Init(false).
    /// </summary>
    public void InitSkillIcons()
    {
        ActionController ap = ActionControllerManager.Instance.GetSelfPlayer();
        AttackAgent aa = ap.agtAttack;
        SkillDataList sdl = EWDataManager.Instance.GetDataFromCache<SkillDataList>("JsonData/SkillData");
        foreach (EWSkillConfig sc in aa._skillMaps[0]._skillConfigs)
        {
            SkillData sd = sdl.GetSkillData(sc._skillName);
            if (sd != null)
            {
                // Key binds are 1-based, so key bind 1 maps to agent 0.
                int skillIndex = (int)sc._keyBind - 1;
                if (skillIndex < _skillButtonCdAgents.Length)
                    _skillButtonCdAgents[skillIndex]._icon.mainTexture = EWDataManager.Instance.LoadData(sd._iconName) as Texture2D;

                // Normal skills keep their current Init state; indexes past the row already missed
                // the icon and are skipped here as well.
                if (sc.SkillModule._isNormalSkill || skillIndex >= _skillButtonCdAgents.Length)
                    continue;

                RoleInfo.SkillInfo info = null;
                if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.skillsDict.TryGetValue(sc._skillName, out info)) {
                    _skillButtonCdAgents[skillIndex].Init();
                } else {
                    _skillButtonCdAgents[skillIndex].Init(false);
                }

            }

        }
        foreach (EWSkillConfig sc in aa._skillMaps[1]._skillConfigs)
        {
            SkillData sd = sdl.GetSkillData(sc._skillName);
            if (sd != null)
            {
                int skillIndex = (int)sc._keyBind - 1;
                if (skillIndex < _skillButtonCdAgents2.Length)
                    _skillButtonCdAgents2[skillIndex]._icon.mainTexture = EWDataManager.Instance.LoadData(sd._iconName) as Texture2D;
            }
        }
    }

    /// <summary>
    /// Activates only the group at index, so -1 hides them all. It then resets every enabled
    /// cooldown agent via SetCd(true, 0): collider on, icon white, label hidden. Agents initialised
    /// as disabled are left unchanged.
    /// </summary>
    void SetPadBtnGroup(int index)
    {
        for ( int i = 0; i < _btnGroupList.Length; ++ i ) {
            _btnGroupList[i].SetActive(i == index);
        }

        for ( int i = 0; i < _skillButtonCdAgents.Length; ++ i ) {
            _skillButtonCdAgents[i].SetCd(true, 0);
        }
        for (int i = 0; i < _skillButtonCdAgents2.Length; ++i) {
            _skillButtonCdAgents2[i].SetCd(true, 0);
        }
    }

    /// <summary>
    /// Handler for the group-change event; options[0] must be a boxed int.
    /// </summary>
    object[] ChangePadBtnSet(params object[] options) {
        int index = (int)options[0];
        SetPadBtnGroup(index);
        return null;
    }

    /// <summary>
    /// True only while a finger holds the joystick and the vector reaches the dead zone. With dead
    /// zone 10, a 5-unit drag sends no direction.
    /// </summary>
    public bool JoystickPressed {
        get {
            return _joystickState && _joystickDir.magnitude >= _joystickDeadZone;
        }
    }

    public Vector2 JoystickDirection {
        get {
            return _joystickDir;
        }
    }

    /// <summary>
    /// Options are button index, group id and show flag; the returned array carries the button
    /// transform, or null, back to the sender.
    /// </summary>
    object[] onButtonEnable(params object[] options) {
        return new Transform[]{ ShowButton((int)options[0], (int)options[1], (bool)options[2]) };
    }

    /// <summary>
    /// Runs when a player is born. Outside town, if the Move tutorial can start, the joystick is
    /// shown at once, every group is hidden and a tutorial message carries the joystick transform;
    /// otherwise group 0 is shown. In town the groups are left alone. In every case the joystick
    /// becomes usable from here on.
    /// </summary>
    object[] onActiveJoyStick(params object[] options) {
        ActionController ap = (ActionController)options[0];
        if ( !ap.InTown ) {
            if (TutorialManager.Instance.CanStart("Move")) {
                this._joystick.gameObject.SetActive(true);
                this._joystick_start.gameObject.SetActive(true);
                SetPadBtnGroup(-1);
                ManagerEventDispatcher.SendCommonMsg("ACTIVE_TUTORIAL", "Move", true, null, _joystick.transform);
            } else {
                SetPadBtnGroup(0);
            }
        }

        _canUseStick = true;

        return null;
    }

    /// <summary>
    /// Records the touch id, shows both joystick parts and places them at the touch point, which
    /// becomes both the moving and the fixed center.
    /// </summary>
    public void OnPressJoystick() {
        if (_canUseStick)
        {
            _joystickState = true;
            _joystickId = UICamera.currentTouchID;

            
            this._joystick.gameObject.SetActive(true);
            this._joystick_start.gameObject.SetActive(true);

            Vector3 js_pos = this._joystick.localPosition;
            Vector3 jss_pos = this._joystick_start.localPosition;

            Vector2 touchPos = GetTouchPosition();

            _joystickCenter = touchPos;
            _joystickCenterBackup = _joystickCenter;
            js_pos.x = jss_pos.x = touchPos.x;
            js_pos.y = jss_pos.y = touchPos.y;
            this._joystick.localPosition = js_pos;
            this._joystick_start.localPosition = jss_pos;
        }
    }

    /// <summary>
    /// Stops tracking, hides both parts and sends the stop message; _joystickDir keeps its last
    /// value, but JoystickPressed turns false.
    /// </summary>
    public void OnReleaseJoystick() {
        if (_canUseStick)
        {

            _joystickState = false;
            this._joystick.gameObject.SetActive(false);
            this._joystick_start.gameObject.SetActive(false);

			ManagerEventDispatcher.SendCommonMsg ("INPUT_DIRECTION_STOP");

        }
    }

    /// <summary>
    /// Each press handler only sets its flag, and Update sends the pressed message. These index
    /// _buttonStates directly, so _buttons needs at least seven entries for all seven pairs.
    /// </summary>
    public void OnPressAttack0() {
		_buttonStates[0] = true;
    }

	/// <summary>
	/// Sends INPUT_ATTACK 0 with false at once. If this runs before the next Update, the flag is
	/// already cleared and no pressed message is sent for this press.
	/// </summary>
	public void OnReleaseAttack0() {
		_buttonStates[0] = false;
        

		ManagerEventDispatcher.SendCommonMsg ("INPUT_ATTACK", 0, false);
	}

	public void OnPressAttack1() {
		_buttonStates[1] = true;
    }

	public void OnReleaseAttack1() {
		_buttonStates[1] = false;
        

		ManagerEventDispatcher.SendCommonMsg ("INPUT_ATTACK", 1, false);
	}

	public void OnPressAttack2() {
		_buttonStates[2] = true;
    }

	public void OnReleaseAttack2() {
		_buttonStates[2] = false;
        

		ManagerEventDispatcher.SendCommonMsg ("INPUT_ATTACK", 2, false);
	}

	public void OnPressAttack3() {
		_buttonStates[3] = true;
	}

	public void OnReleaseAttack3() {
		_buttonStates[3] = false;

		ManagerEventDispatcher.SendCommonMsg ("INPUT_ATTACK", 3, false);
	}

	public void OnPressAttack4() {
		_buttonStates[4] = true;
	}

	public void OnReleaseAttack4() {
		_buttonStates[4] = false;
        

		ManagerEventDispatcher.SendCommonMsg ("INPUT_ATTACK", 4, false);
	}

	public void OnPressAttack5() {
		_buttonStates[5] = true;
	}

	/// <summary>
	/// Buttons 5 and 6 send INPUT_ACTION 0 and 1 instead of attack messages.
	/// </summary>
	public void OnReleaseAttack5() {
		_buttonStates[5] = false;

		ManagerEventDispatcher.SendCommonMsg ("INPUT_ACTION", 0, false);
	}

	public void OnPressAttack6() {
		_buttonStates[6] = true;
	}

	public void OnReleaseAttack6() {
		_buttonStates[6] = false;

		ManagerEventDispatcher.SendCommonMsg ("INPUT_ACTION", 1, false);
	}

    void Update() {
        if (this._joystickState) {
            Vector3 js_pos = this._joystick.localPosition;
            Vector2 touchPos = GetTouchPosition();
            Vector2 relTouchPos = touchPos - _joystickCenter;
            float d = Mathf.Min (relTouchPos.magnitude, _joystickRadius);

            // A finger beyond the radius pulls the center toward it until the finger is exactly
            // one radius away. Example: radius 100, center (0,0), touch (150,0) moves the center
            // to (50,0), so the offset becomes (100,0).
            if( relTouchPos.magnitude - _joystickRadius > 0 )
            {
                _joystickCenter = relTouchPos.normalized * (relTouchPos.magnitude - _joystickRadius) + _joystickCenter;
            }


            relTouchPos = touchPos - _joystickCenter;


            d = Mathf.Min (relTouchPos.magnitude, _joystickRadius);

            // The knob is drawn from the fixed touch-down point, not the moved center; in the
            // example above, with backup (0,0), the knob sits at (100,0).
            touchPos = _joystickCenterBackup + (relTouchPos.normalized * d);

            js_pos.x = touchPos.x;
            js_pos.y = touchPos.y;
            this._joystick.localPosition = js_pos;
            // Unit direction times the clamped length, so its magnitude runs from 0 to the radius.
            _joystickDir = relTouchPos.normalized * d;

            if ( JoystickPressed ) {
				
				// Sent every frame while the stick is held past the dead zone.
				ManagerEventDispatcher.SendCommonMsg ("INPUT_DIRECTION", JoystickDirection);
            }
        }


        // Each flag set since the last frame becomes one pressed message: indexes 5 and up send
        // INPUT_ACTION with index minus five, the rest send INPUT_ATTACK.
        for ( int i = 0; i < _buttonStates.Length; ++ i ) {
            if ( _buttonStates[i] ) {
                _buttonStates[i] = false;

				if ( i >= 5 ) {
					ManagerEventDispatcher.SendCommonMsg ("INPUT_ACTION", i - 5, true);
				} else {
					ManagerEventDispatcher.SendCommonMsg ("INPUT_ATTACK", i, true);
				}
            }
        }
        
        // The agents are structs, and calling Update through the array element changes the stored
        // element, so the timers persist between frames.
        int count = _skillButtonCdAgents.Length;
        for ( int i = 0; i < count; ++ i ) {
            _skillButtonCdAgents[i].Update(Time.deltaTime);
        }

        count = _skillButtonCdAgents2.Length;
        for (int i = 0; i < count; ++i) {
            _skillButtonCdAgents2[i].Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// Converts the tracked touch from screen pixels to UI units with (0,0) at the screen center.
    /// Example: 1920x1080, manualHeight 720, touch at (1440, 270) gives y = (0.25 - 0.5) * 720 =
    /// -180 and x = (0.75 - 0.5) * 1280 = 320.
    /// </summary>
    Vector2 GetTouchPosition() {
        Vector2 pos = Vector2.one;
        Vector2 origTouchPos = UICamera.GetTouch(_joystickId).pos;

        float tmp = origTouchPos.y / Screen.height;
        float manualWidth = (float)Screen.width / (float)Screen.height * this._manualHeight;

        pos.y = (tmp - 0.5f) * _manualHeight;

        tmp = origTouchPos.x / Screen.width;
        pos.x = (tmp - 0.5f) * manualWidth;

        return pos;
    }

    /// <summary>
    /// Hides every button group and runs every release handler. Each attack release sends its
    /// released message even if the button was not held, and the joystick release acts only once
    /// _canUseStick is set.
    /// </summary>
    public void DisableAllSkillButtons() {
        foreach (GameObject btnGroup in _btnGroupList)
        {
            btnGroup.SetActive(false);
        }

        Instance.OnReleaseJoystick();
        Instance.OnReleaseAttack0();
        Instance.OnReleaseAttack1();
        Instance.OnReleaseAttack2();
        Instance.OnReleaseAttack3();
        Instance.OnReleaseAttack4();
        Instance.OnReleaseAttack5();
        Instance.OnReleaseAttack6();
    }

    /// <summary>
    /// Options are button index, enable flag, cooldown seconds, a tag string and group id. The tag
    /// "ResetForm" drops the update. Group 0 targets the first row, group 1 the second, and any
    /// other id changes nothing.
    /// </summary>
    object[] RefreshButton(params object[] options) {
        int index = (int)options[0];
        bool isEnable = (bool)options[1];
        float time = (float)options[2];
        string str = (string)options[3];
        int groupId = (int)options[4];

        if (str == "ResetForm")
        {
            return null;
        }

        if ( groupId == 0 && index < _skillButtonCdAgents.Length && index >= 0 )
            _skillButtonCdAgents[index].SetCd(isEnable, time);
        if (groupId == 1 && index < _skillButtonCdAgents2.Length)
            _skillButtonCdAgents2[index].SetCd(isEnable, time);

        return null;
    }

    /// <summary>
    /// Serializable per-button state for one skill slot: collider, icon, countdown label and a
    /// cooldown timer. Because it is a struct, a copy taken out of its array does not change the
    /// stored state.
    /// </summary>
    [System.Serializable]
    public struct SkillButtonCdAgent {

        public BoxCollider _buttonCollider;
        public UITexture _icon;
        public UILabel _label;
        public GameObject _root;

        float _timer;
        bool _isCoolDowning;
        /// <summary>
        /// False when the skill is unavailable for the role; SetCd and Update do nothing then.
        /// </summary>
        bool _isEnable;

        /// <summary>
        /// Enabled: collider on, full alpha, white icon, no cooldown, label hidden. Disabled:
        /// collider off and alpha 0.3, with the color, cooldown flag and label left as they were.
        /// </summary>
        public void Init(bool isEnable = true) {
            _isEnable = isEnable;

            _buttonCollider.enabled = _isEnable;
            _icon.alpha = _isEnable ? 1.0f : 0.3f;
            if (_isEnable) {
                _icon.color = Color.white;
                _isCoolDowning = false;
                _label.enabled = false;
            }
        }

        /// <summary>
        /// Counts down, and relabels only when the whole-second part drops and stays above zero.
        /// Example: 3.9 to 2.95 shows 2, while 1.2 to 0.8 gives 0 and the label keeps 1. Reaching
        /// zero does not touch the collider, icon or label.
        /// </summary>
        public void Update(float deltaTime) {
            if (_isEnable && _isCoolDowning && _timer > 0) {
                int coverTimer = (int)_timer;
                _timer -= deltaTime;
                int newTimer = (int)_timer;          
                if (coverTimer > newTimer && newTimer > 0) {
                    RefreshLabel(newTimer);
                }
            }
            
        }

        /// <summary>
        /// For enabled agents only. A false isEnable starts a cooldown: collider off, label shown,
        /// icon grey. Adding 0.9 makes the label start at the full seconds: time 3 gives timer 3.9,
        /// shown as 3, then counting to 2 and 1.
        /// </summary>
        public void SetCd(bool isEnable, float time) {
            if (_isEnable) {
                _buttonCollider.enabled = isEnable;
                _isCoolDowning = !isEnable;
                _timer = time + 0.9f;
                _label.enabled = !isEnable;
                _icon.color = isEnable ? Color.white : Color.grey;
                RefreshLabel((int)_timer);
            }
            
        }

        public void RefreshLabel(int time) {
            this._label.text = time.ToString();
        }
    }

    public delegate void OnKeyPress();
}
