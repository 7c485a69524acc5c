using UnityEngine;

/// <summary>
/// A weapon equipment.
/// </summary>
public class EWWeapon : EWEquipmentsBase, AttackUnit
{
	/// <summary>
	/// Which weapon hits an event is about; ALL means any of them.
	/// </summary>
	public enum WEAPON_HIT_TYPE
	{
		ALL,
	}

	public EW_W_TYPE _weaponType;

	protected ActionController _ownerAC;

	public override void SetOwner(EWObject owner)
	{
		_ownerAC = owner as ActionController;
	}

	public EW_OBJECT_TYPE GetObjType()
	{
		return ObjectID.getOnlyObjectType;
	}

	public ActionController GetOwner()
	{
		return _ownerAC;
	}

	public EW_OBJECT_TYPE GetAttackerType()
	{
		return EW_OBJECT_TYPE.OBJ_NORMAL;
	}

	/// <summary>
	/// A weapon carries no effects over time.
	/// </summary>
	public Eot[] GetEots()
	{
		return null;
	}

	/// <summary>
	/// A receiver of the weapon hit a body (a HURT_* command, _param1 the actor, _param2 the
	/// receiver, _param3 the collider): the owner resolves it as a hit of its current attack.
	/// </summary>
	public override bool HandleCommand(ref EWCommand ewd)
	{
		if ((int)ewd._cmd > 500 && _ownerAC != null && _ownerAC.agtAI != null)
		{
			_ownerAC.agtAI.WeaponHitTarget(this, ewd._param1 as ActionController, ewd._param2 as MessageReciever, ewd._param3 as Collider, ewd._cmd);
		}
		return true;
	}
}
