/*
 * Hit handling for epic bosses, overriding three steps of HurtAgentNormal. A hit picks the
 * super-armor part for the command, and that part reduces damage and reports a broken level. The
 * state step then moves the boss to dead or to an armor-broken state. The collider step computes a
 * hit position on the receiving part, with a fallback point ahead of the receiver.
 */
using EW;
using UnityEngine;

public class HurtAgentEpic : HurtAgentNormal {
    /// <summary>
    /// Reads the base _ownerAI as AiEpicBoss and writes straight back to that field.
    /// </summary>
    protected AiEpicBoss _ownerAIEpic { get { return _ownerAI as AiEpicBoss; } set { _ownerAI = value; }}
    protected SuperArmor _curHitSA;
    
    protected override void HandleHitSuperArmor(AttackUnit attackUnit, AttackInfo attackInfo, ActionController attackAC, AttackResultInfo resultInfo, EWCommand.CMD cmd) {
        resultInfo._hitType = attackInfo._hitType;
        _curHitSA = _ownerAIEpic.GetSuperArmorPart(cmd);
        // TryToHit may lower _finalDamage through the ref argument and returns the broken level
        // that HandleHitState checks.
        resultInfo._brokenSALv = _curHitSA.TryToHit(resultInfo._hitType, ref resultInfo._finalDamage, attackInfo._superArmorDestroyScale);
    }
    
    protected override void HandleHitState(AttackInfo attackInfo, AttackResultInfo resultInfo, EWCommand.CMD cmd) {
        if(!_ownerAC.IsAlive) {
            _ownerAIEpic.GotoDead();
        } else if(resultInfo._brokenSALv > 0) {
            // head can be destroyed when the second sa be destroyed
            if(_ownerAIEpic.BrokenPart == EW_BODY_PART.head && 
                _ownerAIEpic.AIStateAgent.CurrentStateID == AIAgent.STATE.ARMOR1_BROKEN) {
                _ownerAIEpic.SetNextState(AIAgent.STATE.ARMOR2_BROKEN, true);
                return;
            }
            _ownerAIEpic.SuperArmor = _curHitSA;                
            // The body part is the command value minus 500; for example, command value 503 gives
            // body part value 3.
            resultInfo._hitBodyPart = (EW_BODY_PART)((int)cmd-500);
            _ownerAIEpic.SetNextState(AIAgent.STATE.ARMOR1_BROKEN, true);
        }
    } 

    protected override void HandleHitCollider(MessageReciever msgReceiver, Collider collider, AttackResultInfo resultInfo) {
        Vector3 hitPos = Vector3.zero;
        Ray ray = new Ray(msgReceiver.ThisTransform.position, collider.transform.position-msgReceiver.ThisTransform.position);
        RaycastHit hit;
        // The ray runs from the receiver toward the collider's transform and counts hits up to 20
        // units.
        if(collider.Raycast(ray, out hit, 20.0f)) {
            hitPos = hit.point;
            // Compares squared lengths to skip a square root. A hit farther than the receiver's
            // bounds depth is replaced by a point two-thirds of that depth along its forward; for
            // a depth of 3, any hit past 3 units becomes the point 2 units ahead.
            if((hitPos-msgReceiver.ThisTransform.position).sqrMagnitude > 
                msgReceiver.ThisCollider.bounds.size.z*msgReceiver.ThisCollider.bounds.size.z) {
                hitPos = msgReceiver.ThisTransform.position + 
                    msgReceiver.ThisTransform.forward*msgReceiver.ThisCollider.bounds.size.z*2/3;                
            }
        } else {
            hitPos = msgReceiver.ThisTransform.position + 
                msgReceiver.ThisTransform.forward*msgReceiver.ThisCollider.bounds.size.z*2/3;
        }
        resultInfo._hitPos = hitPos;
    }
}
