/*
 * Runs the hurt state and hands the per-frame work to the owner's hurt agent. Hit effects start
 * after the hurt animation and stop after StateOut. The hurt task gets only ENTER and QUIT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/State/MeleeNormal/Hurt")]
public class EWStateHurt_meleeNormal : EWStateAgent
{
    /// <summary>
    /// Cached from the owner in Init and cleared in ResetState, so Init must run before the
    /// coroutine or PlayAnimation uses it.
    /// </summary>
    private EWHurtAgent _hurtAgent;

    public EWStateHurt_meleeNormal() { }

    public override void ResetState()
    {
        base.ResetState();
        _hurtAgent = null;
    }

    public override void Init(AIAgent owner)
    {
        base.Init(owner);
        _hurtAgent = _stateOwner.agtHurt;
    }

    public override void Run()
    {
        StartCoroutine(STATE());
    }

    void Awake()
    {
        _currentStateID = AIAgent.STATE.HURT;
    }
	
	IEnumerator STATE()
    {
        _inState = true;
        _lifeTime = 0f;
		
        _stateOwner.HurtTaskChange(EWCommand.CMD.STATE_ENTER);

        PlayAnimation();

        _stateOwner.agtHurt.PlayCurHitTypeFX();

        StateIn();

        while (_inState)
        {
            _hurtAgent.HurtUpdate();

            StateProcess();

            yield return null;
		}
        
        StateOut();

        _stateOwner.agtHurt.StopCurHitTypeFX();

        _stateOwner.HurtTaskChange(EWCommand.CMD.STATE_QUIT);

        _stateOwner.ChangeState();
	}

    public override void PlayAnimation()
    {
        // A petrify hit plays no hurt animation. Any other hit type plays the hurt animation the
        // agent chose, from its start.
        if (_hurtAgent.CurHitType != EW_HIT_TYPE.PETRIFY)
            _stateOwner.ACOwner.ACPlayAnimation(_hurtAgent.CurHurtAnimHash, 0f);
    }

}
