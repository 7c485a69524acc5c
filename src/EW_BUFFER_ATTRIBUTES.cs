/// <summary>
/// Attribute a buffer entry changes. No attribute is named by the code.
/// </summary>
public enum EW_BUFFER_ATTRIBUTES
{

}
