/*
 * Initializes in-app purchases, then opens character selection or, after fetching role info, the
 * continue screen.
 */
using UnityEngine;

public class SelectChar : MonoBehaviour
{
    public static bool NeedShowSelectChar = false;

    void Start()
    {
        IAPManager.Instance.Init();

        // Selection opens when the static flag forces it or when the account has no role yet.
        if( NeedShowSelectChar || PlayerAccountManager.Instance.accountInfo.curRoleType == EW_CONST.ROLETYPE.NONE )
        {
            UIManager.Instance.OpenUINode( "SelectChar" );
        }
        else
        {
            // The callback is registered before the request so that a reply arriving during
            // RequestRoleInfo is still caught. Roleupdated deregisters itself, so it runs only
            // once.
            PlayerAccountManager.Instance.RegisterCallbackOnRoleUpdated(Roleupdated);
            PlayerAccountManager.Instance.RequestRoleInfo();
        }
    }

    private void Roleupdated()
    {
        PlayerAccountManager.Instance.DeregisterCallbackOnRoleUpdated(Roleupdated);
        GachaManager.Instance.WriteDataFromRecord();
        UIManager.Instance.OpenUINode("ContinueChar");
    }
}
