/*
 * Plain record of one currency: its id, item type, rarity and icon paths.
 */
using UnityEngine;

public class CurrencyData
{
	public string _id;
	
	public RoleInfo.ItemTypes _type;

	public int _rareLevel;
	
	public string _icon;

	public string _hudIcon;
}
