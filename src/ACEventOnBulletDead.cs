/// <summary>
/// A bullet of the character died.
/// </summary>
public delegate void ACEventOnBulletDead(EWBullet bullet);
