/*
 * Shows a popup that tells the player which VIP level raises the bag size. Open stores the level
 * and fills the text, the check button opens the VIP screen at that level, and Close resets the
 * level to -1 and hides the panel.
 */
using UnityEngine;

public class UICheckVIPPanel : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel contentLabel;
    public UILabel buttonLabel;

    private int checkingLevel = -1;

    public void Open(int checkingLevel, int nextBagSize)
    {
        this.checkingLevel = checkingLevel;

        gameObject.SetActive(true);
        UpdateContent(nextBagSize);
    }

    void UpdateContent(int nextBagSize)
    {
        titleLabel.text = string.Format("Level up your VIP to increase your bag size!");
        string originalContent = Localization.instance.Get("IDS_VIP_MAX_INVENTORY");
        string content = string.Format(originalContent, nextBagSize);
        // For level 3 this reads "VIP3: " followed by IDS_VIP_MAX_INVENTORY formatted with
        // nextBagSize.
        contentLabel.text = string.Format("VIP{0}: {1}", checkingLevel, content);
    }

    public void CheckButtonClicked()
    {
        UIVIP.OpenNodeToLevel(checkingLevel);

        Close();
    }

    public void Close()
    {
        checkingLevel = -1;
        gameObject.SetActive(false);
    }
}
