/*
 * Data describing one attack: hit type, damage scale, push, petrify and speed modifiers, and
 * element; DamageCounter reads its damage scale and element type.
 */
using UnityEngine;

public class AttackInfo
{
	public EW_HIT_TYPE _hitType;
	public float _effectTime;
	/// <summary>
	/// DamageCounter uses this value directly as the skill factor, so the default of 1 leaves
	/// damage unchanged.
	/// </summary>
	public float _damageScale = 1f; //傷害倍率
	public string _skillName = string.Empty; //技能名稱
	public bool _isFromSkill; //標記是否為技能
	//推力相關
	public int _pushStrength;
	public float _pushTime;
	public float _pushAngle;
	public bool _pushByPoint;

	//定屬性
	public bool _petrify = false;

	//移動速度修正
	public float _moveSpeedDelta = 0;
	//動畫速度修正
	public float _animPlaySpeedDelta = 0;

    public float _superArmorDestroyScale = 1f; //怪物專用,失去霸體條增加倍率

    //增加CFP使用
    public float _CFPScale = 1f; //增加CFP的倍數
    //舊檔無此欄位, 因次需要加上這個欄表示為之前都只有打物理
    public ELEMENT_TYPE _elemType;

    public bool _alwaysPhysics = false;
}
