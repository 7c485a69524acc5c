using UnityEngine;

/// <summary>
/// Something that deals a hit (a weapon swing or a bullet): who it belongs to, what kind of
/// attacker that is and the effects over time it carries.
/// </summary>
public class AttackUnit : EWObject
{
	protected ActionController _ownerAC;
	protected Eot[] _eots;

	public virtual EW_OBJECT_TYPE GetObjType()
	{
		return ObjectID.getOnlyObjectType;
	}

	public virtual ActionController GetOwner()
	{
		return _ownerAC;
	}

	public virtual void SetOwner(ActionController owner)
	{
		_ownerAC = owner;
	}

	/// <summary>
	/// The type of the character behind the hit.
	/// </summary>
	public virtual EW_OBJECT_TYPE GetAttackerType()
	{
		return _ownerAC != null ? _ownerAC.ObjectID.getOnlyObjectType : GetObjType();
	}

	public virtual Eot[] GetEots()
	{
		return _eots;
	}
}
