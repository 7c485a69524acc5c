/*
 * Checks that a data-mod version was supplied and reports the result through a callback without
 * downloading anything. The MD5 property also writes its value to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;


public class DataModUtil
{
    public delegate void FUNC_VOID( bool success );
    float _timeRequest;

    static string _modMD5 = string.Empty;
    public static string ModMD5
    {
        get { return _modMD5; }
        set
        {
            _modMD5 = value;
            // The setter writes "mod_md5" and saves immediately, but the getter reads only the
            // static field, which starts empty each run.
            PlayerPrefs.SetString( "mod_md5", value );
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// A null or empty version reports false. With a non-empty version the coroutine never yields,
    /// so the callback fires inside the StartCoroutine call.
    /// </summary>
    public IEnumerator RequestDataMod( string dataModVer, FUNC_VOID onRequestFinished )
    {
        if( string.IsNullOrEmpty( dataModVer) == true )
        {
            if( onRequestFinished != null )
            {
                onRequestFinished.Invoke( false);
            }
            yield break;
        }

        LoggerSingleton< AppLogger >.Info( "datamod done" );

        if( onRequestFinished != null )
        {
            onRequestFinished.Invoke( true );
        }
    }
}
