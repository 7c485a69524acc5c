/*
 * Base brain component whose reset and init do nothing and whose two state queries both return
 * AIAgent.STATE.MAX unless a subclass overrides them.
 */
using UnityEngine;

[AddComponentMenu("EW3/Logic/EWObject/PlayAndEnemy/Agent/AI/BrainAgent")]
public class BrainAgent : MonoBehaviour, EWAgent
{
    public BrainAgent()
	{
	}
    public void ResetAgent()
	{
	}
	
	public virtual void InitAgent(EWObject owner)
	{
	}

    public virtual AIAgent.STATE GetNextStateByRun(bool findedTarget, bool inFinding = false)
	{
		return AIAgent.STATE.MAX;
	}
	
	public virtual AIAgent.STATE GetNextStateByBorn()
	{
		return AIAgent.STATE.MAX;
	}
}
