/*
 * Shows the items produced by breaking down gear, reusing the grid's existing child rows as a
 * pool. Awake collects those rows once. Open turns on one row per incoming entry, cloning the
 * first row when more rows are needed, then hides leftover rows and re-lays out the grid.
 * UpdateItemContent fills each row from its hashtable entry and the cached item display data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class UIGearBreakDownPanel : MonoBehaviour {

    // Fields
    public UIGrid itemsGrid;

    /// <summary>
    /// Rows under itemsGrid, in child order; row i shows entry i of the latest Open call, and rows
    /// past the entry count stay pooled but hidden.
    /// </summary>
    private List<Transform> itemsPool;

    // Methods
	private void Awake() {
        itemsPool = new List<Transform>();
		Transform gridTrans = itemsGrid.transform;
		itemsPool.Capacity = gridTrans.childCount;
        for (int i = 0; i < gridTrans.childCount; ++i) {
            itemsPool.Add(gridTrans.GetChild(i));
        }
    }

    /// <summary>
    /// Each entry is read as a Hashtable with "item_id" and "count" keys; a null list counts as
    /// empty, which hides every pooled row.
    /// </summary>
    public void Open(ArrayList items) {
        if (items == null) { items = new ArrayList(); }

        gameObject.SetActive(true);
        for (int i = 0; i < items.Count; ++i) {
            Transform targetItemTrans = null;
            if (i < itemsPool.Count) {
                targetItemTrans = itemsPool[i];
            } else {
                // Extra rows are cloned from the first pooled row and kept in the pool, so later
                // calls reuse them instead of cloning again.
                targetItemTrans = NGUITools.AddChild(itemsGrid.gameObject, itemsPool[0].gameObject).transform;

                itemsPool.Add(targetItemTrans);
            }
            targetItemTrans.gameObject.SetActive(true);
            UpdateItemContent(targetItemTrans, items[i] as Hashtable);
        }

        // Rows from items.Count onward show nothing this time; e.g. 2 entries with 5 pooled rows
        // hides rows 2 to 4.
        for (int i = items.Count; i < itemsPool.Count; ++i) {
            itemsPool[i].gameObject.SetActive(false);
        }

        itemsGrid.Reposition();
    }

    private void UpdateItemContent(Transform itemTrans, Hashtable data) {
        UISprite bgSprite = itemTrans.GetComponent<UISprite>();
        UITexture iconTexture = itemTrans.FindChild("Texture").GetComponent<UITexture>();
        UISprite iconSprite = itemTrans.FindChild("Texture/Sprite").GetComponent<UISprite>();
        UILabel itemNameLable = itemTrans.FindChild("ItemNameLabel").GetComponent<UILabel>();
        UILabel itemCountLabel = itemTrans.FindChild("ItemCountLabel").GetComponent<UILabel>();

        string itemId = data["item_id"] as string;
        // The count is parsed as a double and then truncated, so a value of 3.7 becomes 3.
        int itemCount = (int)Double.Parse(data["count"].ToString());

		PluginManager.Instance.TraceItemSourceEvents(itemId, "BREAKDOWN", itemCount);
        ItemDisplayDataList itemsData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData itemDisplayData = itemsData.GetItemDisplayData(itemId);

        bgSprite.spriteName = UIUtils.GetItemBgSpriteName(itemDisplayData.itemRareLevel);
        iconTexture.mainTexture = EWDataManager.Instance.LoadData(itemDisplayData.GetIconPath()) as Texture2D;
        iconSprite.spriteName = itemDisplayData.grooveIcon;
        itemNameLable.text = Localization.instance.Get(itemDisplayData.nameId);
        // A count of one or less shows no number.
        itemCountLabel.text = itemCount > 1 ? itemCount.ToString() : string.Empty;
    }

    public void Close() {
        gameObject.SetActive(false);
    }

}
