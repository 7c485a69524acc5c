/*
 * Base component that keeps the passive skill config handed to Init, then runs the OnInit hook
 * that subclasses override.
 */
using UnityEngine;

/// <summary>
/// 被动技能组件基类，所有子类都需要挂到agentoot对象下
/// </summary>
public class PassiveSkillBase : MonoBehaviour
{
    protected EWPassiveSkillConfig _ownerConfig;
    /// <summary>
    /// 技能名
    /// </summary>
    public string _skillName = string.Empty;

    public void Init(EWPassiveSkillConfig eps)
    {
        _ownerConfig = eps;
        OnInit();
    }

    protected virtual void OnInit()
    {
    }
}
