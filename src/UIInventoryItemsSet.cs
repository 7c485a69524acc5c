/*
 * Holds one row of inventory cells within the wrap content. UpdateItems binds the row to a
 * setIndex. It hides the row by alpha when that index is at or past the row count; otherwise it
 * fills cells with consecutive items and deactivates cells past the end of the list. SelectItem
 * and UpdateEquippedItems act only on visible rows and active cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInventoryItemsSet : MonoBehaviour {

    public UIInventoryItem[] items;
    UIWidget widget;

    public static int itemsCountPerSet = 4;
    public static int setHeight = 100;
    public int curSetIndex { get; private set; }
    public bool visible { get; private set; }
    InventoryStorage storage;

    void Awake() {
        this.widget = GetComponent<UIWidget>();
        // The static setHeight is overwritten by each instance's widget height, so all rows are
        // taken to share one height.
        setHeight = GetComponent<UIWidget>().height;
    }

    public void CloseNode() {
        this.storage = null;
        curSetIndex = -1;
        visible = false;
        foreach (var itemUI in items) {
            itemUI.CleanUp();
        }
    }

    void SetVisibility(bool visible) {
        this.visible = visible;
        // Visibility is set through alpha; the GameObject stays active.
        widget.alpha = visible ? 1 : 0;
    }

    public void UpdateItems(InventoryStorage storage, List<InventoryItem> itemsList, int setIndex, int indexLimit, int selectedSlot) {

        this.storage = storage;
        curSetIndex = setIndex;
        // Renaming the object to the row index marks which row it currently shows.
        gameObject.name = curSetIndex.ToString();
        if (setIndex >= indexLimit) {
            SetVisibility(false);
            return;
        }
        
        SetVisibility(true);

        var start = setIndex * UIInventoryItemsSet.itemsCountPerSet;
        // Row 2 at 4 per row covers items 8 to 11, clipped to the list's last index. With 10
        // items, end is 9 and the last two cells are deactivated.
        var end = Mathf.Min(start + UIInventoryItemsSet.itemsCountPerSet - 1, itemsList.Count - 1);

        var index = start;
        foreach (var itemUI in items) {
            if (index > end) {
                itemUI.gameObject.SetActive(false);
            } else {
                itemUI.gameObject.SetActive(true);
                itemUI.UpdateContent(storage, itemsList[index], selectedSlot);
            }
            ++index;
        }
    }

    public void SelectItem(int slot) {

        if (!visible) {
            return;
        }

        foreach (var itemUI in items) {

            if (!itemUI.gameObject.activeSelf) {
                continue;
            }

            if (itemUI.curItemData != null && itemUI.curItemData.slot == slot) {

                itemUI.SetHighlightState(true);

                if (itemUI.curItemData.isNew) {
                    // Selecting clears the new flag on both the item and the stored config for its
                    // slot, then hides the marker.
                    itemUI.curItemData.isNew = false;
                    var itemConfig = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetInventoryItemConfig(slot);
                    itemConfig.IsNew = false;
                    itemUI.UpdateItemNewStatus(false);
                }

            } else {
                itemUI.SetHighlightState(false);
            }
        }
    }

    public void UpdateEquippedItems(InventoryItem oldEquippedItem, InventoryItem newEquippedItem) {

        if (!visible) {
            return;
        }

        foreach (var itemUI in items) {
            if (!itemUI.gameObject.activeSelf) {
                continue;
            }

            // Every active cell in a visible row re-reads its equip state from the stored storage.
            itemUI.RefreshGearPart(storage);
        }

    }
}
