/// <summary>
/// Plain record of a reward item: item id, count and class.
/// </summary>
public class LbRewardGuildData
{
    public string _itemId;
    public int _count;
    public string _class;
}
