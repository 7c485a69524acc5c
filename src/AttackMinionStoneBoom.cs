/*
 * Forwards the stone-boom animation event to the owning AI.
 */
using UnityEngine;

public class AttackMinionStoneBoom : AttackNormal {
    public override void AnimEventStoneBoom()
    {
        _owner.AnimEventStoneBoom();
    }
}
