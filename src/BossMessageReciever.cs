/*
 * Applies a gravity effect to every living ActionController whose collider stays inside this
 * trigger, but only while _beActive is set and the parent controller is enabled.
 */
using UnityEngine;

public class BossMessageReciever : MonoBehaviour {
	public ActionController _parent;

	public bool _beActive = false;

	//指令
	protected EWCommand _fastCommand = null;

	void Awake()
	{ 
		_fastCommand = new EWCommand();
		_fastCommand.Set(EWCommand.CMD.STOP, null, EWCommand.STATE.RIGHTNOW, true);
	}

	void OnTriggerStay(Collider collisionInfo)
	{
		// If the parent is not assigned, it is looked up on this object the first time something
		// stays in the trigger.
		if (_parent == null)
			_parent = gameObject.GetComponent<ActionController> ();

		if(_parent.enabled && _beActive)
		{
			ActionController ac = ActionControllerManager.Instance.GetACByCollider (collisionInfo);
			if(ac!=null)
			{
					
				if(ac.IsAlive)
				{
					ac.ACEffectByGravity(-10, transform,Vector3.up,.01f,true);
				}
			}
		}
	}	
}
