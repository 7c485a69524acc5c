/// <summary>
/// Shadow camera coverage a level asks for in its LevelLightInfo (Battle by default).
/// </summary>
public enum ShadowLOD
{
    Battle = 0,
    Town,
    BossBattle,
    EpicBoss,
    Preview,
}
