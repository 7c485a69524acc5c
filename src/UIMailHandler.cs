/*
 * Shared base for the mail screens. HandleMailCallback is the response handler passed with each
 * mail request: non-null return data routes to SuccessfulMailHandleCallback, and otherwise the
 * message's error code goes to FailedMailHandleCallback, which shows an OK-only error box.
 */
using System.Collections;
using UnityEngine;

public class UIMailHandler : UINodeDelegate
{
    #region Mail Handle Callback

    protected virtual void HandleMailCallback(BnMessage bnMessage)
    {
        Hashtable recvData = bnMessage.GetRecvReturnData();
        if (recvData != null)
        {
            SuccessfulMailHandleCallback();
        }
        else
        {
            int returnCode = bnMessage.ErrorCode;
            FailedMailHandleCallback(returnCode);
        }
    }

    protected virtual void SuccessfulMailHandleCallback()
    {
    }

    protected virtual void FailedMailHandleCallback(int returnCode)
    {
        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(returnCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
    }
    #endregion
}
