/*
 * Displays one part entry: its icon, a level or MAX label, and a green or red arrow showing
 * whether training is affordable. Selection enlarges the icon by centeredItemScale.
 */
using UnityEngine;

public class UITrainingItem : MonoBehaviour
{
    UISprite partSprite;
    UILabel label;
    UISprite green;

    static float centeredItemScale = 1.6f;
    bool isSelect;

    void Awake()
    {
        Transform tt = transform;
        partSprite = tt.FindChild("Texture").GetComponent<UISprite>();
        label = tt.FindChild("Label").GetComponent<UILabel>();
        green = tt.FindChild("Label/Green").GetComponent<UISprite>();
    }

    /// <summary>
    /// Also renames the GameObject to the part name, which UITraining.OnNewPartFocused relies on.
    /// At or above maxLevel it shows MAX and hides the arrow; otherwise it shows e.g. 4/10.
    /// </summary>
    public void UpdateContent(RoleInfo.EquipmentPartTypes part, int curLevel, int maxLevel, bool canTrain)
    {
        name = RoleInfo.GetEquipmentPartNameByType(part);
        partSprite.spriteName = "comm_icon_" + RoleInfo.GetEquipmentPartNameByType(part);

        if (curLevel >= maxLevel)
        {
            label.text = Localization.instance.Get("IDS_MAX");
            green.gameObject.SetActive(false);
        }
        else
        {
            string trainingLevel = string.Format("{0}/{1}", curLevel, maxLevel);
            label.text = trainingLevel;
            green.gameObject.SetActive(true);
            green.spriteName = canTrain ? "comm_btn_arrow_green" : "comm_btn_arrow_red";
        }
    }

    /// <summary>
    /// The isSelect guard makes repeated calls harmless and keeps scale and flag in step.
    /// </summary>
    public void Selected()
    {
        if (!isSelect)
        {
            isSelect = true;
            partSprite.transform.localScale = Vector3.one * centeredItemScale;
        }
    }

    public void UnSelect()
    {
        if (isSelect)
        {
            isSelect = false;
            partSprite.transform.localScale = Vector3.one;
        }
    }
}
