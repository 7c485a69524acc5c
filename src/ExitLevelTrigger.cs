/*
 * Builds a level-exit box trigger from an imported hashtable and finishes the level when the local
 * player enters it. Import reads the object's name, position, yaw, and box collider center and
 * size, using the static key strings. OnTriggerEnter calls LevelManager.FinishLevel and then
 * deactivates the object, so it does not fire again.
 */
using UnityEngine;
using System.Collections;

public class ExitLevelTrigger : MonoBehaviour
{
    #region Keys
    public static string TNameKey = "TName";
    public static string TPosKey = "TPos";
    public static string TRotKey = "TRot";
    public static string TBoxColliderCenterKey = "TBCCenter";
    public static string TBoxColliderSizeKey = "TBCSize";
    #endregion

    #region Methods
    public void Import(Hashtable importTable)
    {
        name = importTable[TNameKey] as string;

        this.transform.position = TriggerAnalyse.ArrayListToVector3(importTable[TPosKey] as ArrayList);
        // The yaw has to be stored as a boxed double, which is unboxed and then narrowed to float.
        // Only the Y angle is set; X and Z become zero.
        this.transform.eulerAngles = Vector3.up * (float)(double)importTable[TRotKey];

        // Requires a BoxCollider on the same GameObject.
        BoxCollider bCollider = this.gameObject.GetComponent<BoxCollider>();
        bCollider.center = TriggerAnalyse.ArrayListToVector3(importTable[TBoxColliderCenterKey] as ArrayList);
        bCollider.size = TriggerAnalyse.ArrayListToVector3(importTable[TBoxColliderSizeKey] as ArrayList);
    }

    private void OnTriggerEnter(Collider other)
    {
        ActionController ac = ActionControllerManager.Instance.GetACByCollider(other);

        if (ac != null)
        {
            if (ac.IsLocalPlayer)
            {
                LevelManager.Instance.FinishLevel();
                this.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
