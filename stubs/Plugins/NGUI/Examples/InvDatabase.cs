// Stand-in for NGUI's inventory example InvDatabase (small working replacement): a list of item
// templates; enabled databases are found by id. A full item id is databaseID << 16 | id16.
using System.Collections.Generic;
using UnityEngine;

public class InvDatabase : MonoBehaviour
{
	/// <summary>
	/// The enabled databases.
	/// </summary>
	public static List<InvDatabase> list = new List<InvDatabase>();

	public int databaseID = 0;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	InvBaseItem GetItem(int id16)
	{
		foreach (InvBaseItem item in items)
			if (item != null && item.id16 == id16) return item;
		return null;
	}

	/// <summary>
	/// The template with the full id, or null.
	/// </summary>
	public static InvBaseItem FindByID(int id32)
	{
		int dbID = (id32 >> 16);
		foreach (InvDatabase db in list)
			if (db != null && db.databaseID == dbID) return db.GetItem(id32 & 0xFFFF);
		return null;
	}
}
