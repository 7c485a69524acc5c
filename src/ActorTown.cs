/*
 * Sends "OpenNpcBar" messages for one town NPC, carrying its transform, its nav agent height and
 * its action string. ATSpawn sends the message with false. After that, the local player's collider
 * entering or leaving the NPC's trigger resends it with true or false.
 */
using UnityEngine;

public class ActorTown : MonoBehaviour
{
	private Collider _collider;
	private NavMeshAgent _navAgent;
	private string _action; 
	private Transform _transform;

	private void Awake()
	{
		_collider = GetComponent<Collider>();
		// The collider stays off until ATSpawn, so no trigger message is sent before _action has
		// been set.
		_collider.enabled = false;
		
		_navAgent = GetComponent<NavMeshAgent> ();
		
		_transform = this.transform; 
	}
	
	public void ATSpawn (string npcType, string action)
	{
		_collider.enabled = true;
		_navAgent.enabled = true;
		_action = action;
		ManagerEventDispatcher.SendCommonMsg ("OpenNpcBar", _transform, _navAgent.height, _action, false);
	}
	
	private void OnTriggerEnter (Collider other)
	{
		// Colliders with no ActionController, and every player other than the local one, are
		// ignored.
		ActionController ac = ActionControllerManager.Instance.GetACByCollider (other);
		if (ac != null) {
			if (ac.IsLocalPlayer) {
				ManagerEventDispatcher.SendCommonMsg ("OpenNpcBar", _transform, _navAgent.height, _action, true);
			}
		}
	}

	private void OnTriggerExit (Collider other)
	{
		ActionController ac = ActionControllerManager.Instance.GetACByCollider (other);
		if (ac != null) {
			if (ac.IsLocalPlayer) {
				ManagerEventDispatcher.SendCommonMsg ("OpenNpcBar", _transform, _navAgent.height, _action, false);
			}
		}
	}
	
}
