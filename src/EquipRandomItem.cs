using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simple example showing the code required to produce a random item in your scene.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Picks only from the first database's items and does nothing if that list is empty.
		List<InvBaseItem> bis = InvDatabase.list[0].items;
		if (bis.Count == 0) return;

		int maxQua = (int)InvGameItem.Quality._LastDoNotUse;
		// Integer Random.Range excludes bis.Count, so index stays within the list.
		int index = Random.Range(0, bis.Count);
		InvBaseItem bi = bis[index];
		InvGameItem item = new InvGameItem(index, bi);
		item.quality = (InvGameItem.Quality)Random.Range(0, maxQua);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(item);
	}
}
