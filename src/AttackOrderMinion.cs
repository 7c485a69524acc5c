/*
 * Attack step whose command-time animation event makes the owner start ordering its minions.
 */
using UnityEngine;

public class AttackOrderMinion : AttackNormal
{
    public override void AttackEnter()
    {
        base.AttackEnter();
    }

    public override void AnimEventCommandTime()
    {
        _owner.HandleInnerCmd(EWCommand.CMD.ACTION_ORDERMINION_START, null);
    }
}
