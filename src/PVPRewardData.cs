/// <summary>
/// A plain record of one PVP reward: item id, count and class.
/// </summary>
public class PVPRewardData
{
	public string _itemId;
	public int _count;
	public string _class;
}
