/// <summary>
/// Groups the callback signatures used by the core, each named by its return and parameter types;
/// for example void_delegate_BnMessage is the type of OnPreprocessMessage, which UpdateSentMessage
/// calls for each completed message.
/// </summary>
public class SydanoDelegateType
{
	public delegate void void_delegate_void();
	public delegate void void_delegate_int(int intValue);
	public delegate void void_delegate_bool_string_int(bool boolValue, string stringValue, int intValue);
	public delegate void void_delegate_bool_string(bool boolValue, string stringValue);
	public delegate void void_delegate_BnMessage(BnMessage customValue);
	public delegate void void_delegate_SydanoState(SydanoCore.SydanoStates customValue);
	public delegate void void_delegate_SydanoState_SydanoState(SydanoCore.SydanoStates customValue1, SydanoCore.SydanoStates customValue2);
	public delegate void void_delegate_string(string stringValue);
}
