/// <summary>
/// The character stopped at the point it was moving to.
/// </summary>
public delegate void ACEventIsStopAtPoint();
