using UnityEngine;

/// <summary>
/// Watches the local player's fight for tampering: it counts the hits it tries to give and take and
/// flags the actor when its HP goes above its max.
/// </summary>
public class AntiCheatAgent : MonoBehaviour, EWAgent
{
	protected ActionController _owner;
	protected int _hitCount;
	protected int _hurtCount;
	protected bool _suspicious;

	public int HitCount { get { return _hitCount; } }
	public int HurtCount { get { return _hurtCount; } }
	public bool Suspicious { get { return _suspicious; } }

	public void ResetAgent()
	{
		_hitCount = 0;
		_hurtCount = 0;
		_suspicious = false;
	}

	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		ResetAgent();
	}

	public void OnTryToHit(ActionController ac)
	{
		_hitCount++;
		Check(ac);
	}

	public void OnTryToHurt(ActionController ac)
	{
		_hurtCount++;
		Check(ac);
	}

	protected void Check(ActionController ac)
	{
		if (ac != null && ac._attrHP != null && ac._attrHP.CurValue > ac._attrHP.CurMaxValue)
		{
			_suspicious = true;
		}
	}
}
