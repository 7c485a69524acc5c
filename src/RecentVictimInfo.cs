/// <summary>
/// Records one interaction with a fighter: its controller, the attack result and a time value. An
/// entry counts as valid only while the controller is set and alive. The victim subclass adds the
/// same reset and field-copy helpers used to recycle pooled history entries.
/// </summary>
public class ACInteractionInfo
{
    public ActionController _ac;
    public AttackResultInfo _resultInfo;
    public float _time;

    public bool valid
    {
        get
        {
            return (_ac != null && _ac.IsAlive);
        }
    }
}

public class RecentVictimInfo : ACInteractionInfo
{
    public ActionController _victimAC
    {
        get { return _ac; }
        set { _ac = value; }
    }

    public void Reset()
    {
        _ac = null;
        _resultInfo = null;
        _time = 0.0f;
    }
    public void CopyFrom(RecentVictimInfo sourceInfo)
    {
        _ac = sourceInfo._ac;
        _resultInfo = sourceInfo._resultInfo;
        _time = sourceInfo._time;
    }
}
