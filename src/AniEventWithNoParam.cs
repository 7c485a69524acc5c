/// <summary>
/// An animation event with no parameter (e.g. the animation finished a loop).
/// </summary>
public delegate void AniEventWithNoParam();
