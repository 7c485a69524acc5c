using UnityEngine;

/// <summary>
/// One collider of an actor that counts as the actor: it is registered for the actor and takes the
/// actor's faction as its layer.
/// </summary>
[System.Serializable]
public class ActorCollisionInfo
{
	public Collider _collision;
}
