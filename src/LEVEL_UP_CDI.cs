/// <summary>
/// Conditions for an epic boss to leave one AI level: up when HP falls to _hpUpValue or after
/// _timeUpValue seconds, down when HP rises above _hpDownValue or after _timeDownValue seconds
/// (times of 0 or less are off). A class, so TimeCounter keeps counting in the array entry.
/// </summary>
[System.Serializable]
public class LEVEL_UP_CDI
{
    public float _hpUpValue;
    public float _hpDownValue;
    public float _timeUpValue;
    public float _timeDownValue;
    /// <summary>
    /// Whether the level reached through this entry shows the looping hurt colour.
    /// </summary>
    public bool _needNewSkinColor;

    /// <summary>
    /// Seconds spent at this level; not serialized.
    /// </summary>
    public float TimeCounter { get; set; }
}
