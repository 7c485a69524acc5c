using UnityEngine;

/// <summary>
/// Put on an actor model whose hits are taken by several colliders (set in the prefab) instead of
/// its main collider.
/// </summary>
public class ActorCollisionData : MonoBehaviour
{
	public ActorCollisionInfo[] _collisionInfo = new ActorCollisionInfo[0];
}
