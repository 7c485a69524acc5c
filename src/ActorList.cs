/*
 * Stores actor entries in an asset and looks one up by ID, ignoring case, returning null when
 * nothing matches.
 */
using UnityEngine;

[System.Serializable]
public class ActorInfo
{
	public string _actorID;
	public ACDataConfig _acConfig;
}

public class ActorList : ScriptableObject
{
	public ActorInfo[] _actors;
	
	public ActorInfo GetActorInfo(string actorId)
	{
		foreach (ActorInfo inf in _actors)
		{
			if (actorId.ToLower() == inf._actorID.ToLower())
			{
				return inf;
			}
		}
		return null;
	}
}
