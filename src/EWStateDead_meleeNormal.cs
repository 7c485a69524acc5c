/*
 * Runs the death state of a melee unit. The owner turns invincible, and the death animation plays
 * unless the delay-dead config uses an explode effect. The dead task gets UPDATE for
 * _deadStateDuration seconds, then DONE, after which the loop exits. With _explodeFX set, the loop
 * is skipped, so StateOut and STATE_QUIT follow in the same frame. The coroutine ends at
 * STATE_QUIT without calling ChangeState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/State/MeleeNormal/Dead")]
public class EWStateDead_meleeNormal : EWStateAgent
{
    public EWStateDead_meleeNormal() { }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.DEAD;
    }

	
	IEnumerator STATE()
    {
        _inState = true;

        _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_ENTER);
		
        _stateOwner.SetActionSwitchFlag( EW_ACTION_SWITCH_FLAG.INVINCIBLE);
        //播放死亡动作

        if (!_stateOwner._delayDeadConfig._explodeFX)
        {
            PlayAnimation();
        }
        
        StateIn();
 
        float timeLast = _stateOwner._delayDeadConfig._deadStateDuration;

        if (_stateOwner._delayDeadConfig._explodeFX)
        {
            _inState = false;
        }

        while (_inState)
        {
            // For example, a duration of 1.0 with 0.5 s frames sends UPDATE at 0.5 and at 0.0,
            // then DONE on the third frame.
            if (timeLast > 0f)
            {
                timeLast -= Time.deltaTime;

                _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_UPDATE);
             
            }
            else
            {
                _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_DONE);
                _inState = false;
            }

            StateProcess();

            yield return null;
		}
        
        StateOut();
		
        _stateOwner.DeadTaskChange(EWCommand.CMD.STATE_QUIT);
	}

    public override void PlayAnimation()
    {
        // When PlayDieAnim is false, no animation plays. Knockback takes priority over fall, and
        // the base animation is the fallback.
        if (_stateOwner.PlayDieAnim)
        {
            if (_stateOwner.DieWithKnockback)
            {
                _stateOwner.ACOwner.ACPlayAnimation(AnimHash.HURT_KNOCKBACK, 0f);
            }
            else if (_stateOwner.DieWithFall)
            {
                _stateOwner.ACOwner.ACPlayAnimation(AnimHash.HURT_FLYEND, 0f);
            }
            else
            {
                base.PlayAnimation();
            }
        }
    }
}
