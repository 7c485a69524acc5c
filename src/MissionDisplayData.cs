/*
 * A plain data holder for a mission's display and reward fields. Most string ids start empty,
 * while _introMenuBgPath, the kontagent strings and _lootList stay null until assigned.
 */
using System.Collections.Generic;

//任务数据，现在不用服务器数据
public class MissionDisplayData
{
    public string _id = string.Empty;
	public string _nameId = string.Empty;
	public string _mapNameId = string.Empty;
    public string _iconPath = string.Empty;
    public string _questId = string.Empty;
    
    public int _energyCost;
    public int _hc;
    public int _sc;
    public int _exp;
    public int _energy;
    public int _suggestPs;
    public int _requestPs;
    public string _introMenuBgPath;
    public int _kontangentId;
    public string _kontagentTier;
    public string _kontagentType;
    public List<ItemReward> _lootList;
    public string _descriptionIDS = string.Empty;
}
