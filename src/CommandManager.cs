using UnityEngine;

/// <summary>
/// Hands commands (EWCommand) to the objects they are for. A fast command is handled at once.
/// </summary>
public class CommandManager : SingletonPtr<CommandManager>
{
	/// <summary>
	/// The target handles the command now; false when there is no target or it refused it.
	/// </summary>
	public bool SendFast(ref EWCommand cmd, CommandComponent target)
	{
		if (cmd == null || target == null)
		{
			return false;
		}
		cmd._fast = true;
		return target.HandleCommand(ref cmd);
	}
}
