/*
 * Crystal item with level, socket, compound and attribute fields, plus a helper that builds the
 * shine material path for a socket type.
 */
using UnityEngine;

public class InventoryItemCrystal : InventoryItem
{
    public int _level;
    public int _socketType;
    public int _compoundNum;
    public string _compoundResult;
    public string _attributeId;
    public float _attributeNum;

	public static string GetEffectMatPath (int socketType)
	{
		return "Assets/UI/Simple/Constellations/Crystals/Shine_" + socketType + ".mat";
	}
}
