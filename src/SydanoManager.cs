/*
 * Starts the client in Start, advances it every frame, and logs in again on resume unless an
 * in-app purchase transaction is still running.
 */
using UnityEngine;
using System.Collections;

public class SydanoManager : MonoBehaviour
{
    public SydanoManager()
    {
        
    }

    #region events

    #endregion

    #region mono interface
    private void Start()
    {
        SydanoClient.Instance().InitSydano();
    }

    private void Update()
    {
        SydanoClient.Instance().Update();
    }
    #endregion


    private IEnumerator OnApplicationPause(bool pause)
    {
        if (pause == false )
        {
            if (IAPManager.Instance.IsInTransctionActive == false)
            {
                SydanoClient.Instance().Relogin();
            }
        }
        yield return null;
    }
}
