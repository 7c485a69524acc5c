using UnityEngine;

/// <summary>
/// Serializable, so Unity stores these fields in prefabs and scenes and shows them in the
/// inspector.
/// </summary>
[System.Serializable]
public class BulletHitInfo {
    
    public string _name;//實際沒用

	public float _shotSpeed;
	public float _finalSpeed;
	public float _accelerate;

    public float _lifeTime;//子彈存活時間(秒)
    
    //hit charactor behaviour
	public bool _canPenetrate;

        //伺服器專用，最多可以命中次數
    public int _maxHitPerTime = 0;//每一次射擊可以命中幾次
    public int _maxHitTotal = 0;//每一物件綜發射可以命中幾次的設定

    public EW_HIT_TYPE _hitType;//0=Non, 1=Fire, 2=Water, 3=Earth, 4=Light, 5=Dark, 6=Slash, 7=Stab, 8=Strike, 9=Arrow

    /// <summary>
    /// Null unless assigned in the inspector or by code.
    /// </summary>
    public Collider _physicalCollider = null;//判定會不會超出射擊範圍

    public Eot[] _eots;

    public bool _petrify = false;

    //移動速度修正
    public float _moveSpeedDelta = 0;
    //動畫速度修正
    public float _animPlaySpeedDelta = 0;

    //是否啟用 追蹤者攻擊
    public bool _enableDamageAfterFire = true;
}
