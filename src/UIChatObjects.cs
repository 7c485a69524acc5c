/// <summary>
/// Declares a class with no members or behavior.
/// </summary>
public class UIChatObjects
{

}
