/// <summary>
/// Anything that CommandManager can hand an EWCommand to.
/// </summary>
public interface CommandComponent
{
	bool HandleCommand(ref EWCommand ewd);
}
