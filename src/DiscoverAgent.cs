using UnityEngine;

/// <summary>
/// The sight of an actor: it finds the nearest live enemy within its sight radius (farther in front
/// than behind) and gives it to the AI as target.
/// </summary>
public class DiscoverAgent : MonoBehaviour, EWAgent
{
	public float _sightRaduisFront = 10f;
	public float _sightRaduisBack = 5f;
	/// <summary>
	/// Seconds between two searches.
	/// </summary>
	public float _searchInterval = 0.5f;

	protected ActionController _owner;
	protected bool _searching;
	protected float _timer;

	public void ResetAgent()
	{
		_searching = false;
		_timer = 0f;
	}

	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		ResetAgent();
	}

	/// <summary>
	/// Starts searching; force searches even while the AI has a live target.
	/// </summary>
	public void BeginToSearch(bool force)
	{
		_searching = true;
		_timer = 0f;
		if (force && _owner != null)
		{
			_owner.TargetAC = Search();
		}
	}

	/// <summary>
	/// The nearest live actor of another faction in sight; null when none.
	/// </summary>
	public ActionController Search()
	{
		if (_owner == null)
		{
			return null;
		}
		ActionController best = null;
		float bestDist = float.MaxValue;
		Transform self = _owner.ThisTransform;
		foreach (ActionController ac in ActionControllerManager.Instance.ACList)
		{
			if (ac == null || ac == _owner || !ac.IsAlive || ac.Faction == _owner.Faction || ac.IsAIInteractiveElement)
			{
				continue;
			}
			Vector3 d = ac.ThisTransform.position - self.position;
			d.y = 0f;
			float radius = Vector3.Dot(d, self.forward) >= 0f ? _sightRaduisFront : _sightRaduisBack;
			float dist = d.magnitude;
			if (dist <= radius && dist < bestDist)
			{
				best = ac;
				bestDist = dist;
			}
		}
		return best;
	}

	protected virtual void Update()
	{
		if (!_searching || _owner == null)
		{
			return;
		}
		_timer -= Time.deltaTime;
		if (_timer > 0f)
		{
			return;
		}
		_timer = _searchInterval;
		ActionController target = _owner.TargetAC;
		if (target == null || !target.IsAlive)
		{
			_owner.TargetAC = Search();
		}
	}
}
