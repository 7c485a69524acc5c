/// <summary>
/// A bullet of the character hit target.
/// </summary>
public delegate void ACEventOnBulletHit(EWBullet bullet, ActionController target);
