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

	protected EW_EQUIPMENTS_TYPE _weaponEquipType = EW_EQUIPMENTS_TYPE.MAX;
	protected EnumEquipSlot _defaultSlot = EnumEquipSlot.MAX;
	protected Transform _defaultSlotNode;

	/// <summary>
	/// Kind of weapon (heavy or light), from the slot it was first assembled in.
	/// </summary>
	public EW_EQUIPMENTS_TYPE WeaponEquipType
	{
		get { return _weaponEquipType; }
	}

	public EnumEquipSlot DefaultSlot
	{
		get { return _defaultSlot; }
	}

	/// <summary>
	/// The node the weapon's model hangs on when it is not moved elsewhere (its first slot).
	/// </summary>
	public Transform DefaultSlotNode
	{
		get { return _defaultSlotNode; }
	}

	public override void OnAssembled(EnumEquipSlot slot, GameObject go, EW_EQUIPMENTS_TYPE equipmentType)
	{
		base.OnAssembled(slot, go, equipmentType);
		if (_defaultSlotNode == null && go != null)
		{
			_weaponEquipType = equipmentType;
			_defaultSlot = slot;
			_defaultSlotNode = go.transform.parent;
		}
	}
}
