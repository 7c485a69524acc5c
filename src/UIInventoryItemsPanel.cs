/*
 * Manages the scrolling inventory grid through a recycling UIWrapContent. Each wrapped child is a
 * UIInventoryItemsSet showing one row of items. The panel maps child objects to their sets so
 * OnInitializeItem can refill whichever row is recycled. UpdateItemsList fetches the filtered
 * items, computes the row count, and sets the wrap range and the lowest scroll limit. It then
 * either resets to the top or refreshes the rows in place. Row indices run negative in the wrap
 * content and are negated before reaching the sets. After a drag, RestrictContentWithinPanel
 * springs the view back when it has passed the top or bottom limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInventoryItemsPanel : MonoBehaviour
{           
    public UIScrollView scrollView;        
    public SpringPanel springPanel;
    public UIWrapContent wrapContent;


    Dictionary<GameObject, UIInventoryItemsSet> itemsSetMap;
    Vector3 topPosition;
    Vector3 bottomPosition;
    InventoryStorage storage;
    [HideInInspector]
    public int curSelectedSlot = -1;
    List<InventoryItem> curItems;    

    void Awake() {
        itemsSetMap = new Dictionary<GameObject, UIInventoryItemsSet>();
        // Only direct children carrying a UIInventoryItemsSet are tracked. The map is built once,
        // so rows added later are not known to the panel.
        foreach (Transform child in wrapContent.transform) {
            var inventoryItemsSet = child.GetComponent<UIInventoryItemsSet>();
            if (inventoryItemsSet != null) {
                itemsSetMap[inventoryItemsSet.gameObject] = inventoryItemsSet;
            }
        }
        // The starting local position becomes the top scroll limit.
        topPosition = scrollView.transform.localPosition;
        wrapContent.maxIndex = 0;
    }

    void OnEnable() {
        // Callbacks are hooked only while the panel is enabled and are cleared in OnDisable.
        wrapContent.onInitializeItem = OnInitializeItem;
        scrollView.onDragFinished = RestrictContentWithinPanel;
    }

    void OnDisable() {
        wrapContent.onInitializeItem = null;
        scrollView.onDragFinished = null;
    }

    void OnInitializeItem(GameObject go, int wrapIndex, int realIndex) {
        var inventoryItemsSet = itemsSetMap[go];
        // realIndex runs from 0 downward, so negating it gives the row number: realIndex -2
        // becomes row 2. The limit -minIndex equals the row count.
        inventoryItemsSet.UpdateItems(storage, curItems, -realIndex, -wrapContent.minIndex, this.curSelectedSlot);
    }

    void SetWrapContentParams(int setCount) {
        if (setCount == 0) {
            wrapContent.gameObject.SetActive(false);
        } else {
            wrapContent.gameObject.SetActive(true);
            // Real indices span -setCount to 0. With 3 rows that is four slots, -3 to 0. The slot
            // that maps to row 3 meets the limit of 3, so UpdateItems hides it.
            wrapContent.minIndex = -setCount;
        }
    }

    void SetScrollBottomPosition(int setCount) {
        var region = scrollView.panel.baseClipRegion;
        // This is the number of whole rows that fit in the clip region's height.
        var showSetCount = Mathf.FloorToInt(region.w / UIInventoryItemsSet.setHeight);
        
        bottomPosition = topPosition;
        
        if (setCount > showSetCount) {
            // With region y 0, height 400 and 6 rows of 100, the bottom y is 0 - 400 + 600 = 200.
            // When all rows fit, bottom stays equal to top.
            bottomPosition.y = region.y - region.w + setCount * UIInventoryItemsSet.setHeight;
        }        
    }

    void ScrollToTop() {
        SpringPanel.Begin(scrollView.gameObject, topPosition, springPanel.strength);
    }

    void ScrollToBottom() {
        SpringPanel.Begin(scrollView.gameObject, bottomPosition, springPanel.strength);
    }

    void RestrictContentWithinPanel() {
        var position = scrollView.transform.localPosition;        

        // Only positions below the top's y or above the bottom's y trigger a spring; anything
        // between is left alone.
        if (position.y < topPosition.y) {
            ScrollToTop();
        } else if (position.y > bottomPosition.y) {
            ScrollToBottom();
        }
    }

    int GetItemsSetCount(int itemCount) {
        var itemsCountPerSet = UIInventoryItemsSet.itemsCountPerSet;
        // This is ceiling division: 9 items at 4 per set gives 2 + 1 = 3 rows.
        return itemCount / itemsCountPerSet + ((itemCount % itemsCountPerSet) > 0 ? 1 : 0);
    }

    public void CloseNode() {
        curSelectedSlot = -1;
        foreach (var kv in itemsSetMap) {
            kv.Value.CloseNode();
        }
    }

    /// <summary>
    /// Sets every cell's collider to enable, except the cell showing curItems[excludeIndex], which
    /// gets the opposite state. That cell's transform is returned, or null when the index is out of
    /// range or no cell shows that item.
    /// </summary>
    public Transform SetItemCollidersEnableState(bool enable, int excludeIndex = -1) {
        Transform collideItem = null;

        InventoryItem excludeItem = null;
        if (excludeIndex >= 0 && excludeIndex < curItems.Count) {
            excludeItem = curItems[excludeIndex];
        }

        foreach (var inventoryItemSet in itemsSetMap.Values) {
            foreach (var itemUI in inventoryItemSet.items) {
                if (excludeItem != null && excludeItem == itemUI.curItemData) {
                    itemUI.collider.enabled = !enable;
                    collideItem = itemUI.transform;
                } else {
                    itemUI.collider.enabled = enable;
                }                
            }
        }
        return collideItem;
    }

    public InventoryItem UpdateItemsList(InventoryStorage storage, RoleInfo.ItemFilters selectedFilter, bool resetPosition) {

        this.storage = storage;
        this.curSelectedSlot = -1;
        this.curItems = storage.GetAllItemsByFilter(selectedFilter);

        var setCount = this.GetItemsSetCount(this.curItems.Count);
        this.SetScrollBottomPosition(setCount);
        this.SetWrapContentParams(setCount);
        if (setCount == 0) {
            return null;
        } else {
            if (resetPosition) {
                // The children are re-sorted and re-wrapped so rows are reassigned from the start
                // before springing to the top.
                wrapContent.SortBasedOnScrollMovement();

                wrapContent.WrapContent();

                ScrollToTop();
            } else {                
                foreach (var itemsSet in itemsSetMap.Values) {
                    // Each set keeps its current row index, so the view stays in place while
                    // showing the new data.
                    itemsSet.UpdateItems(storage, this.curItems, itemsSet.curSetIndex, -wrapContent.minIndex, curSelectedSlot);
                }

                // The new item list may be shorter, so the current position is pulled back inside
                // the new limits.
                RestrictContentWithinPanel();
            }      
        }            
        // Returns the first filtered item; the empty case has already returned null above.
        return this.curItems[0];
    }

    public void UpdateSelectedSlot(int slot) {
        this.curSelectedSlot = slot;
        foreach (var kv in itemsSetMap) {
            kv.Value.SelectItem(slot);
        }
    }

    public void UpdateEquippedItems(InventoryItem oldEquippedItem, InventoryItem newEquippedItem) {
        foreach (var kv in itemsSetMap) {
            kv.Value.UpdateEquippedItems(oldEquippedItem, newEquippedItem);
        }
    }
}
