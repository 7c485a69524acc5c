/// <summary>
/// How a visual ghost (after-image) is spawned: on a timer or on an animation event.
/// </summary>
public enum GHOST_TYPE
{
    DELAY = 0,
    ANIMEVENT,
}
