/// <summary>
/// Upgrade mark of a skill, one byte each for passive and active skills; 0 means none.
/// </summary>
public enum UpgradableType
{
    NORMAL = 1,
    GREEN = 2,
}
