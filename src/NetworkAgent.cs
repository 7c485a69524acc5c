using UnityEngine;

/// <summary>
/// Part of a player's logic prefab that keeps a remote player where the server last saw it: a
/// position it is given is handed to the move agent.
/// </summary>
public class NetworkAgent : MonoBehaviour, EWAgent
{
	protected ActionController _owner;

	public void ResetAgent()
	{
	}

	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
	}

	public void OnPositionSync(Vector3 position)
	{
		if (enabled && _owner != null && _owner.IsRemotePlayer && _owner.agtMove != null)
		{
			_owner.agtMove.SyncPosition(position);
		}
	}
}
