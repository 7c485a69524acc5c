/*
 * Holds one passive skill's exported settings and its runtime state. InitSkillData loads cooldown,
 * activation limit and chance from defaults or the current skill level, then binds the matching
 * module. Update counts the cooldown down each frame, Valid tests whether the skill may fire, and
 * Activate records a firing. Reset clears the runtime state before a fresh InitSkillData.
 */
using UnityEngine;

[System.Serializable]
public class EWPassiveSkillConfig {
    public EWPassiveSkillConfig() {
    }


    public SkillLevelData CurSkillLevelData {
        get { return _skillData != null ? _skillData.CurLevelConfig : null; }
    }


    public ActionController ACOwner {
        get { return _owner; }
    }
        

    // flags
    public bool _enabled {get; set;}


    // exported
    public string _skillID = string.Empty;
    public string _moduleName = string.Empty;
    public PASSIVE_SKILL_TYPE _type;

    public bool _hasCD;
    public bool _hasActivateCountLimit;
    public float _defaultCD;
    public int _defaultActivateCountMax;
    public float _defaultChance;

    public float _CDTime {get; set;}


    // private
    private void LogDebug(string format, params object[] args) {
        LoggerSingleton<PassiveSkillAgent.Logger>.Debug(format, args);
    }
        


    public void Reset() {
        _skillData = null;
        _CDTime = 0;
        _CDTimer = 0;
        _activateCountMax = 0;
        _activateCount = 0;
        _skillModule = null;
        _enabled = true;
    }


    public void InitSkillData(SkillData skillData, ActionController owner, PassiveSkillBase[] skillModules) {
        _owner = owner;
        _skillData = skillData;
        _CDTime = _defaultCD;
        _activateCountMax = _defaultActivateCountMax;
        _chance = _defaultChance;

        // Level data overrides the default cooldown; a skill at level 0, or with no level config,
        // is disabled.
        if (_skillData != null && _skillData.CurLevelConfig != null) {
            _CDTime = _skillData.CurLevelConfig._CD;
            _enabled = skillData.CurLevel > 0;

            // For these types the cooldown comes from generic parameter slots instead of _CD, and
            // HPUP_WHENATTACK also takes its chance from one.
            if (_type == PASSIVE_SKILL_TYPE.HPUP_WHENATTACK) {
                _CDTime = _skillData.CurLevelConfig._para3Value;
                _chance = _skillData.CurLevelConfig._para1Value;
            }
            else if (_type == PASSIVE_SKILL_TYPE.HPUP_WHENDYING) {
                _CDTime = _skillData.CurLevelConfig._para2Value;
            }
        }
        else {
            _enabled = false;
        }

        if (!string.IsNullOrEmpty(_moduleName)) {
            // The first module whose _skillName matches is initialized with this config; if none
            // matches, _skillModule is left unchanged.
            foreach (var module in skillModules) {
                if (module._skillName == _moduleName) {
                    _skillModule = module;
                    _skillModule.Init(this);
                    break;
                }
            }
        }
    }


    public void Update() {
        if (!_enabled) {
            return;
        }
        
        // The timer does not count down while the skill is disabled, so a disabled skill keeps its
        // remaining cooldown.
        if (_CDTimer > 0) {
            _CDTimer -= Time.deltaTime;
        }
    }


    public void Activate() {
        if (_hasActivateCountLimit) {
            _activateCount++;
        }

        if (_hasCD) {
            // The cooldown restarts at the full _CDTime, for example 5 seconds, which Update then
            // reduces by each frame's time.
            _CDTimer = _CDTime;
        }
    }


    public bool Valid {
        get {
            if (!_enabled) {
                return false;
            }

            // A roll is drawn only when _chance is positive; with _chance 0 the roll stays -1 and
            // passes. With _chance 0.3, a roll of 0.5 fails.
            float random = -1;
            if (_chance > 0) {
                random = LevelManager.GetRandom01();
            }

            return !(_hasActivateCountLimit && _activateCount >= _activateCountMax) 
                && !(_hasCD && InCD) 
                && (_chance >= 1 || random <= _chance);
        }
    }


    private bool InCD {
        get {
            return _CDTimer > 0;
        }
    }


    private SkillData _skillData;

    protected PassiveSkillBase _skillModule;

    protected ActionController _owner;

    private float _CDTimer;

    private int _activateCount;

    private int _activateCountMax;

    private float _chance;

}
