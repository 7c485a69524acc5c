/*
 * Drives one inventory grid cell. UpdateContent binds an InventoryItem to the icon, groove,
 * background, new-marker and highlight sprites, then calls RefreshGearPart. For gear,
 * RefreshGearPart sets the equip status and power-score comparison; for other items it sets the
 * stack count. UpdateContent returns early for the same item reference, so CleanUp clears
 * curItemData to make the next bind redraw.
 */
using UnityEngine;

public class UIInventoryItem : MonoBehaviour {

    public InventoryItem curItemData { get; private set; }

    [SerializeField]
    UITexture iconTexture;
    [SerializeField]
    UISprite extraSprite;
    [SerializeField]
    UISprite bgSprite;
    [SerializeField]
    UISprite gearStatusSprite;
    [SerializeField]
    UISprite newSprite;
    [SerializeField]
    UILabel gsCompareLabel;
    [SerializeField]
    UILabel itemCountLabel;
    [SerializeField]
    UISprite highlightSprite;

    static string equippedSpriteName = "comm_icon_green_light";
    static string lockedSpriteName = "comm_icon_red_light";    

    public void UpdateContent(InventoryStorage storage, InventoryItem itemData, int selectedSlot) {
        // This is a reference check: rebinding the same object skips everything, including
        // highlight and gear refresh. Changes to an unchanged item need SetHighlightState or
        // RefreshGearPart called directly.
        if (this.curItemData == itemData) {
            return;
        }
        this.curItemData = itemData;        
        iconTexture.mainTexture = EWDataManager.Instance.LoadData(itemData.iconName) as Texture2D;
        
        extraSprite.spriteName = itemData.grooveIconName;

        bgSprite.spriteName = UIUtils.GetItemBgSpriteName(itemData.rareLevel);

        UpdateItemNewStatus(itemData.isNew);

        SetHighlightState(selectedSlot == itemData.slot);

        RefreshGearPart(storage);
    }

    public void RefreshGearPart(InventoryStorage storage) {
        if (curItemData.itemType == RoleInfo.ItemTypes.Gear) {
            var gearData = this.curItemData as InventoryItemGear;
            var isEquipped = storage.IsEquipped(gearData);
            gsCompareLabel.enabled = true;
            if (!isEquipped) {
                // Unequipped gear shows no status sprite when it can be equipped and the red light
                // when it cannot.
                gearStatusSprite.spriteName = gearData.CanEquip() ? string.Empty : lockedSpriteName;
                var equippedItem = storage.GetEqiupedItem(gearData.itemPart);
                if (equippedItem != null) {
                    // The comparison runs from the score of the gear equipped in the same part to
                    // this item's score.
                    gsCompareLabel.text = UIUtils.GetCompareString(equippedItem.PowerScore, gearData.PowerScore);
                } else {
                    // With nothing equipped in that part the comparison starts from 0, so the
                    // item's whole score counts as the difference.
                    gsCompareLabel.text = UIUtils.GetCompareString(0.0f, gearData.PowerScore);
                }
            } else {
                // Equipped gear shows the green light and hides the comparison label.
                gearStatusSprite.spriteName = equippedSpriteName;
                gsCompareLabel.enabled = false;
            }
            itemCountLabel.enabled = false;
        } else {
            // items
            gearStatusSprite.spriteName = string.Empty;
            // Non-gear cells show their stack count and neither status light nor comparison.
            itemCountLabel.enabled = true;
            itemCountLabel.text = curItemData.count.ToString();
            gsCompareLabel.enabled = false;
        }
    }

    public void SetHighlightState(bool highligheted) {        
        highlightSprite.enabled = highligheted;
    }

    public void UpdateItemNewStatus(bool isNew) {
        newSprite.enabled = isNew;
    }

    public void CleanUp() {
        // Dropping the texture and the item reference means the next UpdateContent never takes the
        // same-item shortcut.
        iconTexture.mainTexture = null;
        curItemData = null;
    }
}
