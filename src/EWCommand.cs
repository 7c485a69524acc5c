using UnityEngine;

/// <summary>
/// A command sent to an EWObject through CommandManager (or handed on inside an AIAgent). The
/// HURT_* values are 500 plus the EW_BODY_PART that was hit.
/// </summary>
public class EWCommand
{
	public enum CMD
	{
		STOP = 0,
		MOVE_TO_POINT,
		STOP_IS_ARRIVE_POINT,
		DIRECTION_FOLLOW_FORWARD,

		STATE_ENTER = 100,
		STATE_UPDATE,
		STATE_DONE,
		STATE_FINISH,
		STATE_QUIT,

		ATTACK_HIT_WALL = 200,
		ATTACK_HIT_GROUND,
		ATTACK_OUT_OF_RANGE,

		ACTION_CHANGEFORM = 300,
		ACTION_CHANGEFORM_START,
		ACTION_RESETFORM,
		ACTION_RESETFORM_START,
		ACTION_ORDERMINION_START,
		ACTION_ORDERMINION_END,
		ACTION_RESPONDBOSS_START,
		ACTION_RESPONDBOSS_END,

		HURT_HEAD = 501,
	}

	/// <summary>
	/// When the command is carried out.
	/// </summary>
	public enum STATE
	{
		RIGHTNOW = 0,
	}

	public CMD _cmd = CMD.STOP;
	public object _param1;
	public object _param2;
	public object _param3;
	public Vector3 _position;
	public STATE _state = STATE.RIGHTNOW;
	/// <summary>
	/// Fast commands are handled at once by SendFast instead of waiting in a queue.
	/// </summary>
	public bool _fast;

	public void Set(CMD cmd, object param1, STATE state, bool fast)
	{
		_cmd = cmd;
		_param1 = param1;
		_param2 = null;
		_param3 = null;
		_position = Vector3.zero;
		_state = state;
		_fast = fast;
	}
}
