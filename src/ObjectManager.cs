using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of the EWObjects alive, by their ID (EWObject registers itself in Awake and leaves in
/// OnDestroy).
/// </summary>
public class ObjectManager : SingletonPtr<ObjectManager>
{
	private Dictionary<int, OBJECT_ID> _objects = new Dictionary<int, OBJECT_ID>();

	public void RegisterObject(OBJECT_ID id)
	{
		if (id != null)
		{
			_objects[id.ID] = id;
		}
	}

	public void DisRegisterObject(OBJECT_ID id)
	{
		if (id != null)
		{
			_objects.Remove(id.ID);
		}
	}

	/// <summary>
	/// The spawned actor of the local player; null when there is none (pool templates and previews
	/// are never spawned).
	/// </summary>
	public ActionController GetMyActionController()
	{
		foreach (OBJECT_ID id in _objects.Values)
		{
			ActionController ac = id.Owner as ActionController;
			if (ac != null && !ac.IsDestroyed && ac.IsSpawned && ac.IsLocalPlayer)
			{
				return ac;
			}
		}
		return null;
	}

	/// <summary>
	/// Forgets every object (the level is torn down).
	/// </summary>
	public void Clear()
	{
		_objects.Clear();
	}
}
