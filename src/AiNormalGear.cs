/*
 * Inert AI agent that switches to IDLE when activated; its idle and attack handlers do nothing.
 */
using UnityEngine;

public class AiNormalGear : AIAgent {
    public AiNormalGear() {
    }

    public override void ActiveAI() {
        base.ActiveAI();
        SetNextState(AIAgent.STATE.IDLE);
    }

    public override void IdleTaskChange(EWCommand.CMD cmd) {
        if (cmd == EWCommand.CMD.STATE_ENTER) {
        }
    }

    public override void AttackTaskChange(EWCommand.CMD cmd) {
    }
}
