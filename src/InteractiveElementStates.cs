/// <summary>
/// State of an interactive element (trap, door, wall); Ready until first activated.
/// </summary>
public enum InteractiveElementStates
{
    Ready = 0,
    Active,
    Deactive,
}
