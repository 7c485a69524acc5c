/// <summary>
/// Kind of an interactive element. Level data names them as text ("_type": "Trap").
/// </summary>
public enum InteractiveElementTypes
{
    Trap = 0,
    Door,
    Wall,
}
