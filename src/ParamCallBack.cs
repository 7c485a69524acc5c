/// <summary>
/// Marks an object that can be handed as the parameter of a delayed call (FunctionManager), such
/// as the owner of a delayed MMediaEffect play.
/// </summary>
public interface ParamCallBack
{
}
