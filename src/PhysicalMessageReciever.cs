/*
 * Turns trigger contacts of a bullet object into fast commands through one reused command built in
 * Awake. Contact with layer 26 sends ATTACK_HIT_WALL, and contact with layer 28 sends
 * ATTACK_HIT_GROUND.
 */
using UnityEngine;

public class PhysicalMessageReciever : MonoBehaviour
{
    public EWObject _parent;	
    protected EWCommand _fastCommand;
	void Awake()
	{
		_fastCommand = new EWCommand();
		_fastCommand.Set( EWCommand.CMD.STOP, null, EWCommand.STATE.RIGHTNOW, true );
	}

	void OnTriggerEnter(Collider other)
	{
		// Contacts are ignored while the parent component is disabled or the parent is not a
		// bullet.
		if( _parent.enabled )
		{
			if( other.gameObject.layer == 26 && _parent.ObjectID.getOnlyObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
			{
				_fastCommand._cmd = EWCommand.CMD.ATTACK_HIT_WALL;
				CommandManager.Instance.SendFast( ref _fastCommand, _parent );
			}
			else if( other.gameObject.layer == 28 && _parent.ObjectID.getOnlyObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
			{
				_fastCommand._cmd = EWCommand.CMD.ATTACK_HIT_GROUND;
				CommandManager.Instance.SendFast( ref _fastCommand, _parent );
			}
		}
	}
}
