using UnityEngine;

/// <summary>
/// A weapon equipment.
/// </summary>
public class EWWeapon : EWEquipmentsBase
{
	/// <summary>
	/// Which weapon hits an event is about; ALL means any of them.
	/// </summary>
	public enum WEAPON_HIT_TYPE
	{
		ALL,
	}

	public EW_W_TYPE _weaponType;
}
