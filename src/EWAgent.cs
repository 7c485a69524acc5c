/// <summary>
/// A part of an EWObject (animation, AI brain, avatar, jump...). The owner calls InitAgent once it
/// is set up and ResetAgent when it is reused from the pool.
/// </summary>
public interface EWAgent
{
	void ResetAgent();

	void InitAgent(EWObject owner);
}
