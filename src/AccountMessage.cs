/*
 * Holds the settings for one account request: its target URL, its auth type and the WWW handle of
 * the request in flight. All three are plain get/set properties with no checks or side effects.
 */
using UnityEngine;

public class AccountMessage
{
	#region Members
	private string _url = string.Empty;
	private SydanoConfigs.AuthType _authType;

	private WWW _requestHandle;
	#endregion

	#region populated properties
	public string URL
	{
		get{
			return _url;
		}set{
			_url = value;
		}
	}

	public SydanoConfigs.AuthType CurAuthType
	{
		get {
			return _authType;
		}set {
			_authType = value;
		}
	}

    public WWW RequestHandle 
    {
        get
        {
            return _requestHandle;
        }
        set
        {
            _requestHandle = value;
        }
    }
	#endregion
}
