using UnityEngine;

/// <summary>
/// What an AI does after it has used skills: once at least _skillCountMin skills (and at most
/// _skillCountMax, 0 for no limit) have been used, with the chance _chance, it goes to _stateToGo
/// after idling _idleTime seconds and wandering _wanderTime seconds (negative keeps the current
/// value).
/// </summary>
[System.Serializable]
public class StateToGoCondition
{
	public int _skillCountMin = 1;
	public int _skillCountMax = 0;
	public float _chance = 1f;
	public AIAgent.STATE _stateToGo = AIAgent.STATE.IDLE;
	public float _idleTime = -1f;
	public float _wanderTime = -1f;

	/// <summary>
	/// True when the condition holds for skillCount; it then sets the state and times.
	/// </summary>
	public bool GetStateToGo(int skillCount, ref AIAgent.STATE stateToGo, ref float idleTime, ref float wanderTime)
	{
		if (skillCount < _skillCountMin || (_skillCountMax > 0 && skillCount > _skillCountMax))
		{
			return false;
		}
		if (_chance < 1f && Random.Range(0f, 1f) >= _chance)
		{
			return false;
		}
		stateToGo = _stateToGo;
		if (_idleTime >= 0f)
		{
			idleTime = _idleTime;
		}
		if (_wanderTime >= 0f)
		{
			wanderTime = _wanderTime;
		}
		return true;
	}
}
