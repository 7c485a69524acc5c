// Stand-in for NGUI's inventory example InvGameItem (small working replacement): one item made from
// an InvBaseItem, with its own quality and level.
using UnityEngine;

[System.Serializable]
public class InvGameItem
{
	public enum Quality
	{
		Broken,
		Worn,
		Sturdy,
		Superior,
		Epic,
		Legendary,
		_LastDoNotUse,
	}

	[SerializeField] int mBaseItemID = 0;
	InvBaseItem mBaseItem;

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItemID = id;
		mBaseItem = bi;
	}

	public InvBaseItem baseItem
	{
		get
		{
			if (mBaseItem == null) mBaseItem = InvDatabase.FindByID(mBaseItemID);
			return mBaseItem;
		}
	}

	public string name
	{
		get
		{
			InvBaseItem bi = baseItem;
			return bi != null ? quality + " " + bi.name : null;
		}
	}
}
