/*
 * Serializable wrapper holding an array of EW_CHARACTER_EFFECT values.
 */
using System;
[Serializable]
public class ChargeEffect
{
	public EW_CHARACTER_EFFECT[] _chargeEffect;
}
