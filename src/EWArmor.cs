/*
 * Armor equipment that adds a normal texture path and a custom color.
 */
using UnityEngine;

public class EWArmor : EWEquipmentsBase {

	public string _normalTexturePath;
	public Color _customColor;
}
