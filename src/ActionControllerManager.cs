using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the spawned actors and the colliders that belong to them, so that a trigger can find the
/// actor it touched, and answers questions about them (the local player, minions near a boss).
/// </summary>
public class ActionControllerManager
{
	private static ActionControllerManager _instance;

	/// <summary>
	/// Declared here (not inherited) so it is found by reflection (StoryTrigger).
	/// </summary>
	public static ActionControllerManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ActionControllerManager();
			}
			return _instance;
		}
	}

	private List<ActionController> _acList = new List<ActionController>();
	private Dictionary<Collider, ActionController> _colliderDict = new Dictionary<Collider, ActionController>();
	private int _curNavLayerMask = -1;

	/// <summary>
	/// The nav mesh layers actors may walk on; set, it applies to every actor.
	/// </summary>
	public int CurNavLayerMask
	{
		get { return _curNavLayerMask; }
		set
		{
			_curNavLayerMask = value;
			SetAllACWalkLayer(value);
		}
	}

	public List<ActionController> ACList
	{
		get { return _acList; }
	}

	public void RegisterAC(ActionController ac)
	{
		if (ac == null || _acList.Contains(ac))
		{
			return;
		}
		_acList.Add(ac);
		foreach (Collider c in ac.GetComponentsInChildren<Collider>(true))
		{
			RegisterACByCollider(ac, c);
		}
	}

	public void UnRegisterAC(ActionController ac)
	{
		_acList.Remove(ac);
		List<Collider> keys = new List<Collider>();
		foreach (KeyValuePair<Collider, ActionController> pair in _colliderDict)
		{
			if (pair.Value == ac || pair.Key == null)
			{
				keys.Add(pair.Key);
			}
		}
		foreach (Collider c in keys)
		{
			_colliderDict.Remove(c);
		}
	}

	public void RegisterACByCollider(ActionController ac, Collider collider)
	{
		if (ac == null || collider == null)
		{
			return;
		}
		_colliderDict[collider] = ac;
	}

	/// <summary>
	/// The actor a collider belongs to: a registered one, else the actor above it; null for none.
	/// </summary>
	public ActionController GetACByCollider(Collider collider)
	{
		if (collider == null)
		{
			return null;
		}
		ActionController ac;
		if (_colliderDict.TryGetValue(collider, out ac) && ac != null)
		{
			return ac;
		}
		ac = collider.GetComponentInParent<ActionController>();
		if (ac != null && _acList.Contains(ac))
		{
			_colliderDict[collider] = ac;
			return ac;
		}
		return null;
	}

	/// <summary>
	/// The local player of the battle or town; null before it spawned.
	/// </summary>
	public ActionController GetSelfPlayer()
	{
		for (int i = 0; i < _acList.Count; i++)
		{
			ActionController ac = _acList[i];
			if (ac != null && ac.IsLocalPlayer)
			{
				return ac;
			}
		}
		return null;
	}

	/// <summary>
	/// Up to countMax live actors of faction (not boss itself) within range of boss, nearest first.
	/// </summary>
	public List<ActionController> GetTargetCentaurMinion(ActionController boss, EW_AC_FACTIOH_TYPE faction, float range, int countMax)
	{
		List<ActionController> result = new List<ActionController>();
		Vector3 center = boss.ThisTransform.position;
		foreach (ActionController ac in _acList)
		{
			if (ac == null || ac == boss || !ac.IsAlive || ac.Faction != faction)
			{
				continue;
			}
			if (Vector3.Distance(ac.ThisTransform.position, center) <= range)
			{
				result.Add(ac);
			}
		}
		result.Sort((a, b) => Vector3.Distance(a.ThisTransform.position, center).CompareTo(Vector3.Distance(b.ThisTransform.position, center)));
		if (countMax >= 0 && result.Count > countMax)
		{
			result.RemoveRange(countMax, result.Count - countMax);
		}
		return result;
	}

	public void SetAllACWalkLayer(int walkableMask)
	{
		foreach (ActionController ac in _acList)
		{
			if (ac != null)
			{
				ac.ACSetWalkLayer(walkableMask);
			}
		}
	}

	/// <summary>
	/// A player died: it leaves the live actors and the level is told.
	/// </summary>
	public void PlayerIsDead(ActionController ac)
	{
		UnRegisterAC(ac);
		ManagerEventDispatcher.SendCommonMsg("ON_PLAYER_DEAD", ac);
	}

	/// <summary>
	/// Lets every actor held in the air by a levitate hit come down: gravity is switched off and the
	/// actors stop where they are.
	/// </summary>
	public void ClearLevitate()
	{
		foreach (ActionController ac in _acList)
		{
			if (ac != null && ac.agtMove != null)
			{
				ac.agtMove.Gravity = 0f;
				ac.ACStop(false);
			}
		}
	}
}
