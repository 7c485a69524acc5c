/// <summary>
/// The network layer's name for the JSON coder: the same jsonDecode/jsonEncode as
/// Zenmetor.Utils.UtilsJson.
/// </summary>
public class SydanoJson : Zenmetor.Utils.UtilsJson
{
}
