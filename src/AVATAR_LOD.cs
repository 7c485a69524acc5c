/// <summary>
/// Level of detail of an actor's look. Up to LOD3 its textures are rebuilt at load.
/// </summary>
public enum AVATAR_LOD
{
    DEFAULT = 0,
    LOD3 = 3,
}
