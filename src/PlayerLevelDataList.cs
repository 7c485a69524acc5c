using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row per level: the XP needed to level up, the revive cost and base combat stats.
/// </summary>
public class PLevelData
{
	public int _level;
	public int _xp;//XP required to level up
	public int _reviveHc;//Cost to revive
	public float _pvpMinDamage;
	public int _hp;
	public int _attack;
	public int _defense;
	public float _critDamage;
	public float _critRate;
}

public class PlayerLevelDataList : ScriptableObject
{
	public List<PLevelData> _dataList = new List<PLevelData>();
}
