/*
 * On trigger exit, maps the leaving collider to an ActionController and sends ATTACK_OUT_OF_RANGE
 * with it as parameter, reusing the inherited fast command.
 */
using UnityEngine;

[AddComponentMenu("EW3/Utils/ForAttacker/PlayerMessageReciever")]
public class PlayerMessageReceiver : MessageReciever
{
	void OnTriggerExit(Collider other)
	{
		if( _parent != null && _parent.enabled )
		{
			ActionController ac = ActionControllerManager.Instance.GetACByCollider(other);
			if (ac != null)
			{
				_fastCommand._param1 = ac;
				_fastCommand._cmd = EWCommand.CMD.ATTACK_OUT_OF_RANGE;
				CommandManager.Instance.SendFast(ref _fastCommand, _parent );
			}
		}
	}
}
