using System.Collections.Generic;

/// <summary>
/// One VIP level row of JsonData/VIPData. VIPDataList fills the public fields by name and sets
/// _level from the row key; VIPManager fills _benefits and hasUnchangedBenefit.
/// </summary>
public class VIPItem
{
	/// <summary>
	/// One perk line of a level, built by VIPManager.GetBenefit.
	/// </summary>
	public class Benefit
	{
		public string name;
		public string iconPath;
		public string desc;
		public int order;
		/// <summary>Differs from the level below.</summary>
		public bool changed;
		/// <summary>Absent at the level below and present here.</summary>
		public bool isNew;
		public bool highlight;
	}

	public int _level;

	public string _iconPath;
	public string _effectPath;
	public int _hcCost;
	public int _maxInventory;
	public int _maxFriends;
	public int _maxBuyEnergy;
	public int _maxBuySC;
	public int _maxBuyBP;
	public int _dailyExp;
	public int _dailySC;
	public int _dailyMaterial;
	public int _dailyScroll;
	public int _dailyRune;
	public bool _starStone;
	public bool _unlockAutoCombat;
	public bool _unlockRandomRefresh;

	public List<Benefit> _benefits = new List<Benefit>();
	public bool hasUnchangedBenefit;

	/// <summary>
	/// Display order of the perk fields; perks are sorted by it.
	/// </summary>
	static readonly string[] attrOrder = new string[] {
		"_maxInventory", "_maxFriends", "_maxBuyEnergy", "_maxBuySC", "_maxBuyBP",
		"_dailyExp", "_dailySC", "_dailyMaterial", "_dailyScroll", "_dailyRune",
		"_starStone", "_unlockAutoCombat", "_unlockRandomRefresh",
	};

	/// <summary>
	/// Position of the field in the display order; an unknown name sorts last.
	/// </summary>
	public static int GetAttrOrder(string attrName)
	{
		int index = System.Array.IndexOf(attrOrder, attrName);
		return index < 0 ? attrOrder.Length : index;
	}
}
