/// <summary>
/// Gives the shared interaction record an attacker-named accessor, and lets a pooled entry be
/// blanked or overwritten field by field from another entry.
/// </summary>
public class RecentInflictorInfo : ACInteractionInfo
{
    public ActionController _inflictorAC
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

    public void CopyFrom(RecentInflictorInfo sourceInfo)
    {
        _ac = sourceInfo._ac;
        _resultInfo = sourceInfo._resultInfo;
        _time = sourceInfo._time;
    }
}
