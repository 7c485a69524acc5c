/*
 * Chooses a target for a fighter from its recent victims or recent attackers, and keeps a current
 * target across calls. CandidateACTargetConfig gathers entries from the owner's TargetAgent.
 * ConditionConfigACTarget filters them by distance, angle, hit type or angle to the input
 * direction, and ChoicePrefACTarget ranks the survivors one after another.
 * TargetChoiceConfig.GetTargetInfo runs this pipeline with the new-target settings, re-checks the
 * remembered target against the current-target conditions, then ranks the two. Each part needs
 * Init with the owner before use, and the returned lists are reused buffers that the next call
 * overwrites.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class CandidateACTargetConfig
{
    /// <summary>
    /// Selects the source history; any value other than the two handled cases yields an empty list.
    /// </summary>
    public CANDIDATETYPE_ACTARGET _type;

    protected ActionController _owner = null;

    /// <summary>
    /// Reused across calls; GetCandidate clears and refills it, so callers must not hold the
    /// returned list past the next call.
    /// </summary>
    private List<ACInteractionInfo> candidateList = new List<ACInteractionInfo>();

    public void Init(ActionController owner)
    {
        this._owner = owner;
    }

    public List<ACInteractionInfo> GetCandidate()
    {
        candidateList.Clear();

        switch (this._type)
        {
            case CANDIDATETYPE_ACTARGET.RECENT_VICTIM:
                {
                    // Reaches the history through the owner's AI agent, so Init must have set
                    // _owner first.
                    List<RecentVictimInfo> recentVictimList = _owner.agtAI.agtTarget.RecentVictimInfoList;
                    for (int i = 0; i < recentVictimList.Count; ++i)
                    {
                        RecentVictimInfo recentVictim = recentVictimList[i];
                        // Blank pool slots and dead fighters are skipped, and a fighter already
                        // listed is not added again. The first entry for each fighter therefore
                        // wins, which in the oldest-first history is the older hit; e.g. entries
                        // for X, Y, X give candidates X, Y.
                        if (recentVictim.valid)
                        {
                            bool existed = false;
                            for (int j = 0; j < candidateList.Count; ++j)
                            {
                                if (candidateList[j]._ac == recentVictim._ac)
                                {
                                    existed = true;
                                    break;
                                }
                            }
                            if (!existed)
                            {
                                candidateList.Add(recentVictim);
                            }
                        }
                    }
                }
                break;
            case CANDIDATETYPE_ACTARGET.RECENT_INFLICTOR:
                {
                    List<RecentInflictorInfo> recentInflictorList = _owner.agtAI.agtTarget.RecentInflictorInfoList;
                    for (int i = 0; i < recentInflictorList.Count; ++i)
                    {
                        RecentInflictorInfo recentInflictor = recentInflictorList[i];
                        // Membership is checked by entry object rather than by fighter, and no
                        // validity test is made here; invalid entries are dropped later by
                        // CheckTargetConditions.
                        if (!candidateList.Contains(recentInflictor))
                        {
                            candidateList.Add(recentInflictor);
                        }
                    }
                }
                break;
            default:
                break;
        }

        return candidateList;
    }
}

/// <summary>
/// Base condition: subclasses supply the measured value, the threshold and whether the check
/// applies to a given entry.
/// </summary>
[Serializable]
public class ConditionConfig
{
    public OPERATER_TYPE _operator;

    protected ActionController _owner = null;

    /// <summary>
    /// Threshold that GetValue is compared against; subclasses return the field matching their
    /// type.
    /// </summary>
    protected virtual float _validValue
    {
        get { return 0.0f; }
    }

    public void Init(ActionController owner)
    {
        this._owner = owner;
    }

    /// <summary>
    /// Returning false makes CheckValid pass the condition without measuring anything.
    /// </summary>
    protected virtual bool CheckSuitable(ACInteractionInfo info)
    {
        return true;
    }

    /// <summary>
    /// Compares GetValue(info) with the threshold using _operator, and an operator not listed here
    /// fails the condition; e.g. GREATER with a threshold of 3 passes a value of 4 and fails 3.
    /// </summary>
    protected bool CheckValueValid(ACInteractionInfo info)
    {
        float value = GetValue(info);
        bool valid = false;
        if (_operator == OPERATER_TYPE.GREATER)
        {
            valid = (value > _validValue);
        }
        else if (_operator == OPERATER_TYPE.GREATEREQUAL)
        {
            valid = (value >= _validValue);
        }
        else if (_operator == OPERATER_TYPE.LESS)
        {
            valid = (value < _validValue);
        }
        else if (_operator == OPERATER_TYPE.LESSEQUAL)
        {
            valid = (value <= _validValue);
        }
        else if (_operator == OPERATER_TYPE.EQUAL)
        {
            valid = (value == _validValue);
        }
        return valid;
    }

    public bool CheckValid(ACInteractionInfo info)
    {
        // A condition that does not apply counts as met, so only an applicable condition can
        // reject an entry.
        return (!CheckSuitable(info) || CheckValueValid(info));
    }

    protected virtual float GetValue(ACInteractionInfo info)
    {
        return 0.0f;
    }
}

[Serializable]
public class ConditionConfigACTarget : ConditionConfig
{
    /// <summary>
    /// Picks both the threshold field and the measured value, so the two switches below must stay
    /// in step.
    /// </summary>
    public CONDITIONTYPE_ACTARGET _type;

    public float _dist;
    public float _angle;
    public EW_HIT_TYPE _hitType;
    public float _angleInputDir;

    protected override float _validValue
    {
        get
        {
            if (_type == CONDITIONTYPE_ACTARGET.DISTANCE)
            {
                return _dist;
            }
            else if (_type == CONDITIONTYPE_ACTARGET.ANGLE)
            {
                return _angle;
            }
            else if (_type == CONDITIONTYPE_ACTARGET.HITTYPE)
            {
                // Cast to int so it compares directly with the integer hit type that GetValue
                // returns.
                return (int)_hitType;
            }
            else if (_type == CONDITIONTYPE_ACTARGET.ANGLE_INPUTDIR)
            {
                return _angleInputDir;
            }
            return 0.0f;
        }
    }

    protected override float GetValue(ACInteractionInfo info)
    {
        if (_type == CONDITIONTYPE_ACTARGET.DISTANCE)
        {
            // Straight-line distance in world units between owner and candidate.
            return Vector3.Distance(_owner.ThisTransform.position, info._ac.ThisTransform.position);
        }
        else if (_type == CONDITIONTYPE_ACTARGET.ANGLE)
        {
            // Unsigned angle in degrees, 0 to 180, between the owner's facing and the direction to
            // the candidate; e.g. LESS with 45 keeps only candidates within a 90-degree cone
            // ahead.
            return Vector3.Angle(_owner.ThisTransform.forward, info._ac.ThisTransform.position - _owner.ThisTransform.position);
        }
        else if (_type == CONDITIONTYPE_ACTARGET.HITTYPE)
        {
            return (int)info._resultInfo._hitType;
        }
        else if (_type == CONDITIONTYPE_ACTARGET.ANGLE_INPUTDIR)
        {
            // Angle between the direction the player is steering and the direction to the
            // candidate.
            return Vector3.Angle(_owner.agtAI.agtKey._directionWanted, info._ac.ThisTransform.position - _owner.ThisTransform.position);
        }
        return 0.0f;
    }

    protected override bool CheckSuitable(ACInteractionInfo info)
    {
        // Applies only to the local player while a direction key is pressed and the wanted
        // direction is non-zero; otherwise the condition is skipped, so without directional input
        // it rejects no one.
        if (_type == CONDITIONTYPE_ACTARGET.ANGLE_INPUTDIR)
        {
            return (_owner.IsLocalPlayer &&
                    _owner.agtAI.agtKey.keyIsPress(EW_KEY_BIND.DIRECTION) &&
                    _owner.agtAI.agtKey._directionWanted != Vector3.zero);
        }
        return true;
    }
}

/// <summary>
/// Base preference that ranks entries one at a time by keeping a running best value.
/// </summary>
[Serializable]
public class ChoicePref
{
    /// <summary>
    /// Decides both how Clear seeds the running best and what counts as a win in CheckPref.
    /// </summary>
    public OPERATER_TYPE _operator;
    public float _defaultEqualValue = 0.0f;
    public int _priority;

    /// <summary>
    /// Running best since the last Clear; it carries over between CheckPref calls, so Clear must
    /// run before each ranking pass.
    /// </summary>
    protected float _curValue;

    protected ActionController _owner = null;

    protected virtual float _equalValue
    {
        get { return _defaultEqualValue; }
    }

    public void Init(ActionController owner)
    {
        this._owner = owner;
    }

    public void Clear()
    {
        // Seeding with the far end of the range lets the first candidate win; e.g. LESS starts at
        // float.MaxValue, so any distance beats it, while EQUAL is seeded with float.MinValue.
        if (_operator == OPERATER_TYPE.LESS || _operator == OPERATER_TYPE.LESSEQUAL)
        {
            _curValue = float.MaxValue;
        }
        else
        {
            _curValue = float.MinValue;
        }
    }
    
    /// <summary>
    /// Compares the candidate's value with the running best and stores it as the new best on a win,
    /// so later candidates must beat it; e.g. LESS on distances 8, 5, 6 gives wins for 8 and 5 and
    /// a loss for 6.
    /// </summary>
    public bool CheckPref(ACInteractionInfo info)
    {
        float curPrefValue = GetValue(info);
        bool prefWin = false;
        if (_operator == OPERATER_TYPE.GREATER)
        {
            prefWin = (curPrefValue > _curValue);
            _curValue = prefWin ? curPrefValue : _curValue;
        }
        if (_operator == OPERATER_TYPE.GREATEREQUAL)
        {
            prefWin = (curPrefValue >= _curValue);
            _curValue = prefWin ? curPrefValue : _curValue;
        }
        else if (_operator == OPERATER_TYPE.LESS)
        {
            prefWin = (curPrefValue < _curValue);
            _curValue = prefWin ? curPrefValue : _curValue;
        }
        else if (_operator == OPERATER_TYPE.LESSEQUAL)
        {
            prefWin = (curPrefValue <= _curValue);
            _curValue = prefWin ? curPrefValue : _curValue;
        }
        else if (_operator == OPERATER_TYPE.EQUAL)
        {
            // EQUAL has no ordering: the first candidate after Clear wins because the MinValue
            // seed is still in place, and afterwards only a value equal to _equalValue wins.
            prefWin = (_curValue == float.MinValue || curPrefValue == _equalValue);
            _curValue = prefWin ? curPrefValue : _curValue;
        }
        return prefWin;
    }

    protected virtual float GetValue(ACInteractionInfo info)
    {
        return 0.0f;
    }
}

[Serializable]
public class ChoicePrefACTarget : ChoicePref
{
    /// <summary>
    /// Picks the quantity GetValue measures; _hitType is read only as the EQUAL target when this is
    /// HITTYPE.
    /// </summary>
    public PREFTYPE_ACTARGET _type;

    public EW_HIT_TYPE _hitType;

    protected override float _equalValue
    {
        get
        {
            if (_type == PREFTYPE_ACTARGET.HITTYPE)
            {
                return (int)_hitType;
            }
            return _defaultEqualValue;
        }
    }

    protected override float GetValue(ACInteractionInfo info)
    {
        if (_type == PREFTYPE_ACTARGET.DISTANCE)
        {
            return Vector3.Distance(_owner.ThisTransform.position, info._ac.ThisTransform.position);
        }
        else if (_type == PREFTYPE_ACTARGET.ANGLE)
        {
            return Vector3.Angle(_owner.ThisTransform.forward, info._ac.ThisTransform.position - _owner.ThisTransform.position);
        }
        else if (_type == PREFTYPE_ACTARGET.HITTYPE)
        {
            return (int)info._resultInfo._hitType;
        }
        else if (_type == PREFTYPE_ACTARGET.TIME)
        {
            // The entry's stored time; e.g. GREATER on TIME favours the entry with the larger
            // _time.
            return info._time;
        }
        return 0.0f;
    }
}

/// <summary>
/// Holds two stages of conditions and preferences, one for choosing a fresh target and one for
/// deciding whether the remembered target stays.
/// </summary>
[Serializable]
public class TargetChoiceConfig : ObjectLog
{
    /// <summary>
    /// Shared logger under the AI.TargetChoice name, used by the Log helpers below.
    /// </summary>
    protected class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("AI.TargetChoice");
        }
    }

    public bool LogEnabled
    {
        // Output needs this config's own switch and an owner whose logging is also enabled.
        get { return _logEnabled && _owner != null && _owner.LogEnabled; }
    }

    public string LogName
    {
        get { return _owner.LogName; }
    }

    public bool _logEnabled = false;

    public CandidateACTargetConfig _candidateConfig;
    
    public List<ConditionConfigACTarget> _newTargetConditionList;
    public List<ChoicePrefACTarget> _newTargetPrefList;
    public List<ConditionConfigACTarget> _curTargetConditionList;
    public List<ChoicePrefACTarget> _curTargetPrefList;
    
    private bool _sorted = false;
    private ActionController _owner = null;
    /// <summary>
    /// Remembered between calls; it points at a pooled TargetAgent entry, so a later add can
    /// overwrite its fields in place.
    /// </summary>
    private ACInteractionInfo _curTargetInfo = null;
    /// <summary>
    /// Buffer filled by Log and flushed by PrintAndClearCurLog.
    /// </summary>
    private StringBuilder curLog = new StringBuilder();

    /// <summary>
    /// Computed by Init through CheckValid; TargetAgent checks it before using the agent-level
    /// config.
    /// </summary>
    public bool _valid = false;

    /// <summary>
    /// Reused result buffers; FilterValidCandidates returns validCandidates itself, so each call
    /// replaces the previous result.
    /// </summary>
    private List<ACInteractionInfo> validCandidates = new List<ACInteractionInfo>();
    private List<ACInteractionInfo> finalValidCandidateList = new List<ACInteractionInfo>();

    public void LogDebug(string format, params object[] args)
    {
        if (LogEnabled)
        {
            Logger.Debug(format, args);
        }
    }

    public void LogInfo(string format, params object[] args)
    {
        if (LogEnabled)
        {
            Logger.Info(format, args);
        }
    }

    public void LogWarn(string format, params object[] args)
    {
        if (LogEnabled)
        {
            Logger.Warn(format, args);
        }
    }

    public void LogError(string format, params object[] args)
    {
        if (LogEnabled)
        {
            Logger.Error(format, args);
        }
    }
    
    /// <summary>
    /// Only buffers the formatted line; nothing is emitted until PrintAndClearCurLog.
    /// </summary>
    public void Log(string format, params object[] args)
    {
        string log = string.Format(format, args);
        curLog.AppendLine(log);
    }

    public void PrintAndClearCurLog()
    {
        LogDebug(curLog.ToString());
        // Empties the buffer even when logging is off, so it does not keep growing.
        curLog.Remove(0, curLog.Length);
    }

    /// <summary>
    /// Valid needs a candidate type other than NONE plus at least one condition or preference for
    /// both the new-target and current-target stages; e.g. new-target conditions with nothing for
    /// current targets leaves it false.
    /// </summary>
    private void CheckValid()
    {
        bool candidateTypeValid = (_candidateConfig._type != CANDIDATETYPE_ACTARGET.NONE);
        bool newTargetInfoValid = ((_newTargetConditionList != null && _newTargetConditionList.Count > 0) ||
                                   (_newTargetPrefList != null && _newTargetPrefList.Count > 0));
        bool curTargetInfoValid = ((_curTargetConditionList != null && _curTargetConditionList.Count > 0) ||
                                   (_curTargetPrefList != null && _curTargetPrefList.Count > 0));
        _valid = (candidateTypeValid && newTargetInfoValid && curTargetInfoValid);
    }

    /// <summary>
    /// Must run before GetTargetInfo, because the candidate source, conditions and preferences all
    /// read the owner.
    /// </summary>
    public void Init(ActionController owner)
    {
        _owner = owner;
        _candidateConfig.Init(owner);
        
        InitCondition();
        InitPreference();
        // Sorting here sets _sorted, so GetTargetInfo does not sort again.
        SortPreferList();

        CheckValid();
    }

    private void InitCondition()
    {
        for (int i = 0; i < _newTargetConditionList.Count; ++i)
        {
            _newTargetConditionList[i].Init(_owner);
        }
        for (int i = 0; i < _curTargetConditionList.Count; ++i)
        {
            _curTargetConditionList[i].Init(_owner);
        }
    }

    private void InitPreference()
    {
        for (int i = 0; i < _newTargetPrefList.Count; ++i)
        {
            _newTargetPrefList[i].Init(_owner);
        }
        for (int i = 0; i < _curTargetPrefList.Count; ++i)
        {
            _curTargetPrefList[i].Init(_owner);
        }
    }

    /// <summary>
    /// Resets each preference's running best in both stages.
    /// </summary>
    public void ClearPreference()
    {
        for (int i = 0; i < _newTargetPrefList.Count; ++i)
        {
            _newTargetPrefList[i].Clear();
        }
        for (int i = 0; i < _curTargetPrefList.Count; ++i)
        {
            _curTargetPrefList[i].Clear();
        }
    }
    
    /// <summary>
    /// Orders by descending _priority, so higher priorities are tried first; e.g. priorities 1, 5,
    /// 3 sort to 5, 3, 1.
    /// </summary>
    private static int SortByPriority(ChoicePref a, ChoicePref b)
    {
        return (b._priority - a._priority);
    }

    private void SortPreferList()
    {
        if (null != _newTargetPrefList)
        {
            _newTargetPrefList.Sort(SortByPriority);
        }
        if (null != _curTargetPrefList)
        {
            _curTargetPrefList.Sort(SortByPriority);
        }
        _sorted = true;
    }

    /// <summary>
    /// Passes only when the entry is valid and every condition holds. A null or empty condition
    /// list makes every entry fail, so a stage with no conditions never accepts a target.
    /// </summary>
    private bool CheckTargetConditions(ACInteractionInfo info, List<ConditionConfigACTarget> conditions)
    {
        bool win = false;
        if (info != null &&
            info.valid &&
            conditions != null &&
            conditions.Count > 0)
        {
            win = true;
            for (int i = 0; i < conditions.Count; ++i)
            {
                ConditionConfigACTarget condition = conditions[i];
                bool conditionValid = condition.CheckValid(info);
                win &= conditionValid;
                // Stops at the first failing condition without evaluating the rest.
                if (!win)
                {
                    break;
                }
            }
        }
        return win;
    }

    /// <summary>
    /// Keeps candidate order, so the history's oldest-first order carries into ranking.
    /// </summary>
    private List<ACInteractionInfo> FilterValidCandidates(List<ACInteractionInfo> candidates, List<ConditionConfigACTarget> conditions)
    {
        validCandidates.Clear();
        for (int c = 0; c < candidates.Count; ++c)
        {
            ACInteractionInfo candidate = candidates[c];
            if (this.CheckTargetConditions(candidate, conditions))
            {
                validCandidates.Add(candidate);
            }
        }
        return validCandidates;
    }
    
    /// <summary>
    /// The first candidate becomes the pick and seeds every preference. Each later candidate replaces it
    /// when any preference, in priority order, reports a win; the first winning preference ends
    /// that candidate's check. Consecutive entries for the picked fighter are skipped. An empty
    /// list returns null.
    /// </summary>
    private ACInteractionInfo GetPreferedTarget(List<ACInteractionInfo> candidates, List<ChoicePrefACTarget> prefs)
    {
        ACInteractionInfo preferedTarget = null;
        for (int i = 0; i < candidates.Count; ++i)
        {
            ACInteractionInfo candidate = candidates[i];
            // An entry naming the same fighter as the current pick is skipped without touching any
            // running best.
            if (preferedTarget != null && preferedTarget._ac == candidate._ac)
            {
                continue;
            }
            if (preferedTarget == null)
            {
                preferedTarget = candidate;
                for (int j = 0; j < prefs.Count; ++j)
                {
                    prefs[j].CheckPref(candidate);
                }
            }
            else
            {
                for (int j = 0; j < prefs.Count; ++j)
                {
                    ChoicePrefACTarget pref = prefs[j];
                    // A preference's best changes only on a win, and the loop stops at the first
                    // win, so lower-priority preferences keep older values. E.g. with distance
                    // LESS first, a closer candidate wins there and never updates the second
                    // preference.
                    if (pref.CheckPref(candidate))
                    {
                        preferedTarget = candidate;
                        break;
                    }
                }
            }
        }
        return preferedTarget;
    }

    public ACInteractionInfo GetTargetInfo()
    {
        if (!_sorted)
        {
            SortPreferList();
        }

        // Fresh running bests each call; without this, values from the previous call would block
        // new winners.
        ClearPreference();

        List<ACInteractionInfo> candidates = _candidateConfig.GetCandidate();
        List<ACInteractionInfo> newTargetValidList = this.FilterValidCandidates(candidates, _newTargetConditionList);
        // Best new target among the candidates that pass the new-target conditions, or null if
        // none pass.
        ACInteractionInfo newTargetInfo = this.GetPreferedTarget(newTargetValidList, _newTargetPrefList);
        
        if (_curTargetInfo != null)
        {
            // The remembered target is kept only while its fighter is alive and it still meets the
            // current-target conditions.
            if (_curTargetInfo.valid)
            {
                bool curTargetConditionValid = this.CheckTargetConditions(_curTargetInfo, _curTargetConditionList);
                if (!curTargetConditionValid)
                {
                    _curTargetInfo = null;
                }
            }
            else
            {
                _curTargetInfo = null;
            }
        }

        // With no remembered target, the new pick is adopted directly without using the
        // current-target preferences.
        if (_curTargetInfo == null && newTargetInfo != null)
        {
            _curTargetInfo = newTargetInfo;
        }
        else if (_curTargetInfo != null && newTargetInfo != null)
        {
            // Ranks the remembered target against the new one with the current-target preferences.
            // The remembered entry goes first, so it seeds the preferences and the new one must
            // win one of them to replace it; if both name the same fighter, the remembered one
            // stays. E.g. distance LESS with the remembered target at 6 and the new one at 4 picks
            // the new one.
            finalValidCandidateList.Clear();
            finalValidCandidateList.Add(_curTargetInfo);
            finalValidCandidateList.Add(newTargetInfo);
            _curTargetInfo = this.GetPreferedTarget(finalValidCandidateList, _curTargetPrefList);
        }

        // Null when no target survives; otherwise the chosen entry is also remembered for the next
        // call.
        return _curTargetInfo;
    }
}
