using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The effects over time on an actor (poison, burning...): each one hurts it at every interval until
/// its time is over. A paused type waits.
/// </summary>
public class EotAgent : MonoBehaviour, EWAgent
{
	protected class EotRunning
	{
		public Eot _eot;
		public float _timeLeft;
		public float _tickTimer;
	}

	protected ActionController _owner;
	protected List<EotRunning> _eots = new List<EotRunning>();
	protected HashSet<Eot.EOT_TYPE> _paused = new HashSet<Eot.EOT_TYPE>();

	public void ResetAgent()
	{
		ClearEot();
		_paused.Clear();
	}

	/// <summary>
	/// owner is the actor or its AI.
	/// </summary>
	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		if (_owner == null && owner is AIAgent)
		{
			_owner = (owner as AIAgent).ACOwner;
		}
		ResetAgent();
	}

	/// <summary>
	/// Starts the effects (an effect of a type already running starts again) and returns the damage
	/// they do at once.
	/// </summary>
	public int AddEot(Eot[] eots)
	{
		int damage = 0;
		if (eots == null)
		{
			return 0;
		}
		foreach (Eot eot in eots)
		{
			if (eot == null)
			{
				continue;
			}
			_eots.RemoveAll(r => r._eot._type == eot._type);
			EotRunning running = new EotRunning();
			running._eot = eot;
			running._timeLeft = eot._lastTime;
			running._tickTimer = eot._interval;
			_eots.Add(running);
			damage += eot._damageOnAdd;
		}
		return damage;
	}

	public void ClearEot()
	{
		_eots.Clear();
	}

	public void PauseEffect(Eot.EOT_TYPE type, bool pause)
	{
		if (pause)
		{
			_paused.Add(type);
		}
		else
		{
			_paused.Remove(type);
		}
	}

	protected virtual void Update()
	{
		if (_owner == null || _eots.Count == 0)
		{
			return;
		}
		float dt = Time.deltaTime;
		for (int i = _eots.Count - 1; i >= 0; i--)
		{
			EotRunning r = _eots[i];
			if (_paused.Contains(r._eot._type))
			{
				continue;
			}
			r._timeLeft -= dt;
			r._tickTimer -= dt;
			if (r._tickTimer <= 0f)
			{
				r._tickTimer += Mathf.Max(r._eot._interval, 0.01f);
				if (_owner.IsAlive)
				{
					_owner.ACReduceHP(r._eot._damage, true, false, true);
				}
			}
			if (r._timeLeft <= 0f)
			{
				_eots.RemoveAt(i);
			}
		}
	}
}
