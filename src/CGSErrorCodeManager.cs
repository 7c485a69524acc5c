/// <summary>
/// Maps a numeric error code to localized text using a code table loaded from the data cache into a
/// static field on first use. Unknown codes are formatted into the generic unknown-error text, and
/// the string overload runs int.Parse first.
/// </summary>
public class CGSErrorCodeManager : Singleton<CGSErrorCodeManager>
{
    private static CGSErrorCodeDataList ecList = EWDataManager.Instance.GetDataFromCache<CGSErrorCodeDataList>("JsonData/ErrorCodeData");
    public static string GetString(string errorCode)
    {
        int ec = int.Parse(errorCode);
        return GetString(ec);
    }
    public static string GetString(int errorCode)
    {
        string str = null;

        CGSErrorCodeData ecData = ecList.GetData(errorCode);
        if (ecData != null)
        {
            str = Localization.instance.Get(ecData.nameIds);
        }
        else
        {
            str = string.Format(Localization.instance.Get("IDS_CGS_ERROR_UNKNOWN"), errorCode);
        }

        return str;
    }
}
