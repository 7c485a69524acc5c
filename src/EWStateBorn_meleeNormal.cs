/*
 * Runs the birth state of a melee unit. The unit is invincible for _timeGodForBorn seconds and may
 * turn to its target when that ends. A delayed birth takes a separate path: it plays a pre-birth
 * animation and, on a petrified material, fades the petrify effect over _animBornPlayTime. StateIn
 * caches the spawn and delay configs that the coroutine and PlayAnimation then read, so it must
 * run first. StateOut restores the default material when the spawn config asks for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/State/MeleeNormal/Born")]
public class EWStateBorn_meleeNormal : EWStateAgent 
{
    /// <summary>
    /// Decided on each entry: it takes the delay-born config's setting when the spawn is delayed,
    /// otherwise _faceTarget.
    /// </summary>
    protected bool _faceTargetThisTime;
	
    // the pic can face the target when it borns
    public bool _faceTarget = true;

    protected ACSpawnConfig _spawnConfig;
    protected AvatarController _agtAvatar;

    protected DelayBornConfig _delayBornConfig;

    /// <summary>
    /// Both are set in StateIn. While the flag is true, the timer counts down from
    /// _animBornPlayTime and drives the petrify fade.
    /// </summary>
    protected  bool _changePetrifyProgress;
    protected float _delayBornAnimTimer;
    #region framework functions

    public EWStateBorn_meleeNormal() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.BORN;
    }

    IEnumerator STATE()
    {
        _inState = true;

        float timeCount = _stateOwner._timeGodForBorn;

        _stateOwner.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
        _stateOwner.BornTaskChange(EWCommand.CMD.STATE_ENTER);

        // Must precede the _spawnConfig read below, because StateIn is what fills _spawnConfig and
        // _delayBornConfig.
        StateIn();

        if (_spawnConfig._delayBorn)
        {
            _faceTargetThisTime = _delayBornConfig._faceTargetWhenBorn;
        }
        else
            _faceTargetThisTime = _faceTarget;
        
        PlayAnimation();

        while (_inState)
        {

            if (_changePetrifyProgress && _delayBornAnimTimer > 0f)
            {
                _delayBornAnimTimer -= Time.deltaTime;
                
                // Passes the remaining fraction of the birth animation, falling toward 0. For
                // example, with _animBornPlayTime 2 and 0.5 s gone, it passes 1.5 / 2 = 0.75.
                _stateOwner.ACOwner.agtAvatar.PetrifyProgress(_delayBornAnimTimer/_delayBornConfig._animBornPlayTime);
            }

            if (timeCount > 0f)
            {
                timeCount -= Time.deltaTime;
                if (timeCount <= 0f)
                {
                    // Players never turn here, and the turn happens only once, on the frame
                    // invincibility ends.
                    if (_faceTargetThisTime && !_stateOwner.ACOwner.IsPlayer && _stateOwner.ACTarget != null)
                        _stateOwner.FaceToTarget(_stateOwner.ACTarget, true);


                    _stateOwner.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.INVINCIBLE);
                }
            }

            _stateOwner.BornTaskChange(EWCommand.CMD.STATE_UPDATE);

            StateProcess();

            yield return null;
        }

        StateOut();
        _stateOwner.BornTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
    }
    #endregion

    #region override functions

    public override void PlayAnimation()
    {
        if (_stateOwner.ACOwner.ACSpawnConfig._delayBorn)
        {
            // Hashes the configured pre-birth state name under the "Base." prefix and starts it at
            // _animNormalTime instead of 0.
            int animCode = Animator.StringToHash("Base." + _delayBornConfig._animBeforeBorn);
            _stateOwner.ACOwner.ACPlayAnimation(animCode, _delayBornConfig._animNormalTime);
        }
        else
            _stateOwner.ACOwner.ACPlayAnimation(_aniCode, 0f);
    }

    public override void StateIn()
    {
        base.StateIn();

        _spawnConfig = _stateOwner.ACOwner.ACSpawnConfig;

        _delayBornConfig = _stateOwner._delayBornConfig;

        _agtAvatar = _stateOwner.ACOwner.agtAvatar;

        if (_spawnConfig._hideIndicatorWhenBorn)
        {
            _mmEffectMap.StopEffect();
        }

        if (_spawnConfig._delayBorn && _agtAvatar.CurMatType == MAT_TYPE.DEFAULT_PETRIFY)
        {
            _changePetrifyProgress = true;
            _delayBornAnimTimer = _delayBornConfig._animBornPlayTime;
        }
        else
        {
            _changePetrifyProgress = false;
            _delayBornAnimTimer = 0f;
        }
    }

    public override void StateOut()
    {
        base.StateOut();

        // Runs only when the spawn config sets _resetMatAfterBorn; otherwise the avatar keeps its
        // current material after birth.
        if(_spawnConfig._resetMatAfterBorn)
            _stateOwner.ACOwner.agtAvatar.ResetDefaultMaterial();
    }

    #endregion

}
