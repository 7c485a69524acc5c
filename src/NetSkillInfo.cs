/// <summary>
/// The attack a remote player's copy plays: skill, skill map level and hit of the combo, as received
/// over the network.
/// </summary>
public class NetSkillInfo
{
	public int _skillID = -1;
	public int _ailevel;
	public int _comboID;
}
