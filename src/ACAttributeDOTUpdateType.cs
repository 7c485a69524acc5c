/// <summary>
/// How a change over time of an attribute is applied. No kind is named by the code.
/// </summary>
public enum ACAttributeDOTUpdateType
{

}
