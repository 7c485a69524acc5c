using UnityEngine;

/// <summary>
/// The input of the local player's actor: which keys are held (from the pad: INPUT_ATTACK,
/// INPUT_DIRECTION, INPUT_DIRECTION_STOP), the last attack key pressed and the direction wanted.
/// </summary>
public class KeyAgent : MonoBehaviour, EWAgent
{
	/// <summary>
	/// The direction the joystick asks for, on the ground.
	/// </summary>
	public Vector3 _directionWanted = Vector3.zero;

	protected ActionController _owner;
	protected bool[] _keyPress = new bool[EW_CONST.EW_KEY_MAX];
	protected EW_KEY_BIND _activeKey = EW_KEY_BIND.DIRECTION;
	protected bool _registered;

	/// <summary>
	/// The attack key pressed last and not used yet; DIRECTION (0) when there is none.
	/// </summary>
	public EW_KEY_BIND ActiveKey
	{
		get { return _activeKey; }
	}

	public void ResetAgent()
	{
		ClearKeyPress(-1);
		_directionWanted = Vector3.zero;
	}

	/// <summary>
	/// owner is the actor or its AI. Only the local player listens to the pad.
	/// </summary>
	public void InitAgent(EWObject owner)
	{
		_owner = owner as ActionController;
		if (_owner == null && owner is AIAgent)
		{
			_owner = (owner as AIAgent).ACOwner;
		}
		ResetAgent();
		if (_owner != null && _owner.IsLocalPlayer && !_registered)
		{
			ManagerEventDispatcher.RegCommon("INPUT_ATTACK", OnInputAttack);
			ManagerEventDispatcher.RegCommon("INPUT_DIRECTION", OnInputDirection);
			ManagerEventDispatcher.RegCommon("INPUT_DIRECTION_STOP", OnInputDirectionStop);
			_registered = true;
		}
	}

	protected virtual void OnDestroy()
	{
		if (_registered)
		{
			ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", OnInputAttack);
			ManagerEventDispatcher.UnRegCommon("INPUT_DIRECTION", OnInputDirection);
			ManagerEventDispatcher.UnRegCommon("INPUT_DIRECTION_STOP", OnInputDirectionStop);
			_registered = false;
		}
	}

	public bool keyIsPress(EW_KEY_BIND key)
	{
		int k = (int)key;
		return k >= 0 && k < _keyPress.Length && _keyPress[k];
	}

	/// <summary>
	/// Sets a key held or let go. A pressed attack key becomes the active key.
	/// </summary>
	public void SetKeyPress(EW_KEY_BIND key, bool press)
	{
		int k = (int)key;
		if (k < 0 || k >= _keyPress.Length)
		{
			return;
		}
		_keyPress[k] = press;
		if (press && key != EW_KEY_BIND.DIRECTION)
		{
			_activeKey = key;
		}
	}

	/// <summary>
	/// Lets go of key (-1: of every key, and forgets the active key).
	/// </summary>
	public void ClearKeyPress(int key)
	{
		if (key < 0)
		{
			for (int i = 0; i < _keyPress.Length; i++)
			{
				_keyPress[i] = false;
			}
			_activeKey = EW_KEY_BIND.DIRECTION;
		}
		else if (key < _keyPress.Length)
		{
			_keyPress[key] = false;
			if ((int)_activeKey == key)
			{
				_activeKey = EW_KEY_BIND.DIRECTION;
			}
		}
	}

	/// <summary>
	/// The active key was taken by an attack: with used it is forgotten unless it is still held, so a
	/// tap starts one attack.
	/// </summary>
	public void UpdateKeyState(bool used)
	{
		if (used && _activeKey != EW_KEY_BIND.DIRECTION && !keyIsPress(_activeKey))
		{
			_activeKey = EW_KEY_BIND.DIRECTION;
		}
	}

	/// <summary>
	/// The skill ID (index in the current skill map) bound to the active key; -1 for none.
	/// </summary>
	public int GetNextAttackID()
	{
		if (_activeKey == EW_KEY_BIND.DIRECTION || _owner == null || _owner.agtAttack == null)
		{
			return -1;
		}
		int level = (_owner.agtAI != null && _owner.agtAI.agtAttackCount != null) ? _owner.agtAI.agtAttackCount.AttackLevel : 0;
		EWSkillConfig[] configs = _owner.agtAttack.GetSkillConfigs(level);
		for (int i = 0; i < configs.Length; i++)
		{
			if (configs[i]._keyBind == _activeKey)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// options: the button index (0 is the first attack key) and whether it is held.
	/// </summary>
	protected object[] OnInputAttack(params object[] options)
	{
		if (options.Length < 2 || !enabled)
		{
			return null;
		}
		EW_KEY_BIND key = (EW_KEY_BIND)((int)options[0] + EW_CONST.EW_KEY_ATTACK_1);
		bool press = (bool)options[1];
		if (press)
		{
			SetKeyPress(key, true);
			HandOn(key);
		}
		else
		{
			int k = (int)key;
			if (k >= 0 && k < _keyPress.Length)
			{
				_keyPress[k] = false;
			}
		}
		return null;
	}

	/// <summary>
	/// options: the joystick direction (x right, y forward).
	/// </summary>
	protected object[] OnInputDirection(params object[] options)
	{
		if (options.Length < 1 || !enabled)
		{
			return null;
		}
		Vector2 dir = (Vector2)options[0];
		_directionWanted = new Vector3(dir.x, 0f, dir.y).normalized;
		_keyPress[(int)EW_KEY_BIND.DIRECTION] = _directionWanted != Vector3.zero;
		if (_directionWanted != Vector3.zero)
		{
			HandOn(EW_KEY_BIND.DIRECTION);
		}
		return null;
	}

	/// <summary>
	/// A key pressed (the direction: each frame it is held) goes to the AI, which runs or attacks.
	/// </summary>
	protected void HandOn(EW_KEY_BIND key)
	{
		if (_owner != null && _owner.agtAI != null && _owner.IsSpawned)
		{
			_owner.agtAI.HandleKeyPress((int)key, _directionWanted);
		}
	}

	protected object[] OnInputDirectionStop(params object[] options)
	{
		_keyPress[(int)EW_KEY_BIND.DIRECTION] = false;
		return null;
	}
}
