/*
 * Holds the outcome of one hit, filled by DamageCounter.CalculateDamageFormula and reusable
 * through Reset.
 */
using UnityEngine;

public class AttackResultInfo
{
	public DMG_RESULT_TYPE _resultType;

	public bool IsCritical { get { return _resultType == DMG_RESULT_TYPE.CRITICAL; } }
	/// <summary>
	/// The formula sets this to at least 1 and then copies it into _finalDamage.
	/// </summary>
	public int _formulaDamage;

	// 傷害類別
	public EW_HIT_TYPE _hitType;

	// 抵擋減免後的最終傷害
	// 從 可能被抵擋免除後的 AttackResultInfo 代入
	public int _finalDamage;
    //被破壞的霸體條等級
    public int _brokenSALv;
    //打中的部位
    public EW_BODY_PART _hitBodyPart;
    //打中的位置
    public Vector3 _hitPos;


	
	/// <summary>
	/// Clears every field, including the hit position, so a reused instance carries nothing over
	/// from the previous hit.
	/// </summary>
	public void Reset()
	{
		_resultType = DMG_RESULT_TYPE.NONE;
		_formulaDamage = 0;
		_hitType = EW_HIT_TYPE.NONE;
		_finalDamage = 0;
        _brokenSALv = 0;
        _hitBodyPart = EW_BODY_PART.none;
        _hitPos = Vector3.zero;
	}
}
