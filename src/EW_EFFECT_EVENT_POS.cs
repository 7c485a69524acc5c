/// <summary>
/// When an MMediaEffect group plays: at the start, when a bullet fires (matched by fire port),
/// on a camera event (camera groups only) or on a particle event (sight groups only).
/// </summary>
public enum EW_EFFECT_EVENT_POS
{
    AT_BEGIN = 0,
    AT_FIREBULLET,
    AT_CAMERA_EVENT,
    AT_PARTICLE_EVENT,
}
