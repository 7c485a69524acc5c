/*
 * Keeps two fixed-length rolling histories per fighter, one of recent victims and one of recent
 * attackers, and picks an auto-correct target for the player's attacks. Awake fills both lists
 * with reusable entries, and the add methods recycle the oldest entry so each list keeps its
 * length in oldest-to-newest order. Candidate configs in TargetChoiceConfig read these lists
 * through the public properties. InitAgent must run before GetTargetForPlayerCorrect, because
 * target choice reads the owner's AI and controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetAgent : MonoBehaviour, EWAgent
{
    /// <summary>
    /// These maximums set how many entries Awake creates; changing them after Awake does not resize
    /// the lists.
    /// </summary>
    public int _recentVictimInfoListCountMax = 10;
    public int _recentInflictorInfoListCountMax = 10;

    protected AIAgent _ownerAI = null;

    // EC recent victim 最近打到谁，谁进入受击状态了 20150702
    protected List<RecentVictimInfo> _recentVictimInfoList;

    // 战斗进行时记录，能打到我的玩家有谁
    protected List<RecentInflictorInfo> _recentInflictorInfoList;

    /////////////////////////////////////////////////////////////////////////////////////////

    // AD attack automatic correct
    public TargetChoiceConfig _targetChoiceConfigPlayerCorrect;

    protected ActionController _playerCorrectTarget;

    protected ActionController _ownerAC
    {
        get { return _ownerAI.ACOwner; }
    }

    public List<RecentVictimInfo> RecentVictimInfoList
    {
        get { return _recentVictimInfoList; }
    }

    public List<RecentInflictorInfo> RecentInflictorInfoList
    {
        get { return _recentInflictorInfoList; }
    }

    public ActionController PlayerCorrectTarget
    {
        get { return _playerCorrectTarget; }
    }

    /// <summary>
    /// Blanks every pooled entry in place rather than clearing the lists, so the add methods can
    /// still take index 0 as the oldest slot.
    /// </summary>
    public void ResetAgent()
    {
        for (int i = 0; i < _recentVictimInfoList.Count; ++i)
        {
            _recentVictimInfoList[i].Reset();
        }

        for (int i = 0; i < _recentInflictorInfoList.Count; ++i)
        {
            _recentInflictorInfoList[i].Reset();
        }
    }

    /// <summary>
    /// Preallocates the pools before any InitAgent or add call; with a maximum of 10, each list
    /// holds 10 blank entries that stay invalid until filled.
    /// </summary>
    private void Awake()
    {
        _recentVictimInfoList = new List<RecentVictimInfo>();
        _recentInflictorInfoList = new List<RecentInflictorInfo>();
        for (int i = 0; i < _recentVictimInfoListCountMax; ++i)
        {
            RecentVictimInfo victimInfo = new RecentVictimInfo();
            _recentVictimInfoList.Add(victimInfo);
        }
        for (int i = 0; i < _recentInflictorInfoListCountMax; ++i)
        {
            RecentInflictorInfo inflictor = new RecentInflictorInfo();
            _recentInflictorInfoList.Add(inflictor);
        }
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        this.UpdateRecentInflictorInfo();
        this.UpdateRecentVictimInfo();
    }

    public void InitAgent(EWObject owner)
    {
        // The as-cast gives null when the owner is not an AIAgent, and _ownerAC on the next line
        // reads through this reference.
        _ownerAI = owner as AIAgent;
        _targetChoiceConfigPlayerCorrect.Init(_ownerAC);
    }

    public void AddRecentVictimInfo(RecentVictimInfo info)
    {
        // An entry with no controller, or with a dead one, is dropped, so the history only gains
        // live fighters.
        if (!info.valid)
        {
            return;
        }

        // remove oldest info
        RecentVictimInfo oldestInfo = _recentVictimInfoList[0];
        // Index 0 is always the oldest slot; taking it out and re-adding it at the end rotates the
        // list, e.g. slots A..J become B..J followed by A holding the new data.
        _recentVictimInfoList.RemoveAt(0);
        // add new info
        oldestInfo.CopyFrom(info);
        // The caller's object is copied, not stored, so the caller may reuse it after this
        // returns.
        _recentVictimInfoList.Add(oldestInfo);
    }

    public void RemoveRecentVictimInfo(RecentVictimInfo info)
    {
        _recentVictimInfoList.Remove(info);
    }

    private void UpdateRecentVictimInfo()
    {
    }

    /// <summary>
    /// Same recycling as AddRecentVictimInfo, applied to the attacker history.
    /// </summary>
    public void AddRecentInflictorInfo(RecentInflictorInfo info)
    {
        if (!info.valid)
        {
            return;
        }
        // remove oldest info
        RecentInflictorInfo oldestInfo = _recentInflictorInfoList[0];
        _recentInflictorInfoList.RemoveAt(0);
        // add new info
        oldestInfo.CopyFrom(info);
        _recentInflictorInfoList.Add(oldestInfo);
    }

    /// <summary>
    /// Unlike the add methods, this shortens the list by one when the entry is found.
    /// </summary>
    public void RemoveRecentInflictorInfo(RecentInflictorInfo victim)
    {
        _recentInflictorInfoList.Remove(victim);
    }

    private void UpdateRecentInflictorInfo()
    {
    }

    /***************************************/
    /*        AD attack automatic correct  */
    /***************************************/

    public ActionController GetTargetForPlayerCorrect()
    {
        // Cleared first so a failed lookup does not return the previous call's target.
        _playerCorrectTarget = null;
        // An active attack with its own valid target config takes precedence. The agent-level
        // config is used only when there is no current attack or its config is not valid, so a
        // null result from the attack's config leaves the target null without trying the
        // agent-level config.
        if (_ownerAI.CurAttack != null && _ownerAI.CurAttack.TargetChoiceConfigValid)
        {
            ACInteractionInfo newTarget = _ownerAI.CurAttack._targetChoiceConfig.GetTargetInfo();
            if (newTarget != null)
            {
                _playerCorrectTarget = newTarget._ac;
            }
        }
        else if (_targetChoiceConfigPlayerCorrect != null && _targetChoiceConfigPlayerCorrect._valid)
        {
            ACInteractionInfo newTarget = _targetChoiceConfigPlayerCorrect.GetTargetInfo();
            if (newTarget != null)
            {
                _playerCorrectTarget = newTarget._ac;
            }
        }

        return _playerCorrectTarget;
    }
}
