/*
 * Plain data record for an in-app purchase sale, with no behaviour.
 */
#region sales
public class IAPSalesData
{
    public string _id;
    public string _liveOpId;
    public string _iapId;
    public int _newHcCount;
    public bool _isVisable;

    public string _promtionTextKey;
}
#endregion
