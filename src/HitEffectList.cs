/*
 * Asset table pairing each quick effect ID with an array of effect IDs.
 */
using UnityEngine;

public class HitEffectList : ScriptableObject
{
	[System.Serializable]
	public class EffectList
	{
		public EW_EFFECT_ID[] _effectID;
		public EW_EFFECT_QUICK_ID _effectQuickID;
	}

	public EffectList[] _effectQuickIDTable;
}
