/*
 * Builds and updates the scrolling row of equipment part items. InitViewer reuses pooled
 * UITrainingItem objects and loads the prefab only when the pool is too small. It maps each part
 * to an item, hides leftover items, fills them through UpdateItems, then repositions and centers
 * on the first grid child. Centering calls OnCenterChange, which moves the selection and forwards
 * the object to the owner's callback. OnClose drops the callback and map but keeps the pool for
 * the next InitViewer.
 */
using System.Collections.Generic;

using UnityEngine;

public class UITrainingFlowViewer : MonoBehaviour
{
    UIScrollView _scrollView;
    UIGrid _grid;
    UICenterOnChild _centerChild;

    GameObject centeredItem;
    UICenterOnChild.OnCenterCallback callback;
    /// <summary>
    /// Part-to-item map for the current session; cleared by InitViewer and OnClose, while itemsPool
    /// persists.
    /// </summary>
    Dictionary<RoleInfo.EquipmentPartTypes, UITrainingItem> itemsMap = new Dictionary<RoleInfo.EquipmentPartTypes, UITrainingItem>();
    List<UITrainingItem> itemsPool = new List<UITrainingItem>();
    /// <summary>
    /// Path of the item prefab, loaded at most once per InitViewer call.
    /// </summary>
    string sourceSpritePath = "Assets/UI/UINodes/UITrainingItem.prefab";

    void Awake()
    {
        _scrollView = transform.FindChild("EquipmentParts/ItemCenter").GetComponent<UIScrollView>();
        _grid = transform.FindChild("EquipmentParts/ItemCenter/Grid").GetComponent<UIGrid>();
        _centerChild = _grid.GetComponent<UICenterOnChild>();
    }

    public void InitViewer(InventoryStorage _myCache, RoleInfo.EquipmentPartTypes[] parts, UICenterOnChild.OnCenterCallback callback)
    {
        this.callback = callback;

        itemsMap.Clear();

        GameObject prefab = null;
        int i = 0;
        // i is declared outside so the next loop continues from the first unused pooled item.
        for (; i < parts.Length; i++)
        {
            UITrainingItem uiTrainingItem = null;
            if (i < itemsPool.Count)
            {
                uiTrainingItem = itemsPool[i];
            }
            else
            {
                if (prefab == null)
                {
                    prefab = EWDataManager.Instance.LoadData(sourceSpritePath) as GameObject;
                }

                GameObject itemObj = NGUITools.AddChild(_grid.gameObject, prefab);
                uiTrainingItem = itemObj.GetComponent<UITrainingItem>();
                itemsPool.Add(uiTrainingItem);
            }

            uiTrainingItem.gameObject.SetActive(true);

            // A click only centers the item; selection and the owner callback follow from
            // OnCenterChange.
            UIEventListener.Get(uiTrainingItem.gameObject).onClick = OnClickTrainingItem;

            itemsMap[parts[i]] = uiTrainingItem;
        }
        for (; i < itemsPool.Count; i++)
        {
            itemsPool[i].gameObject.SetActive(false);
        }

        UpdateItems(_myCache);

        _grid.Reposition();
        _scrollView.ResetPosition();

        _centerChild.onCenter = OnCenterChange;
        _centerChild.Recenter();
        // Centers on the grid's first child after Reposition, which triggers the initial focus.
        _centerChild.CenterOn(_grid.GetChild(0));
    }

    public void UpdateItems(InventoryStorage _myCache)
    {
        int level = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level;
        TrainingCostDataList costDataList = EWDataManager.Instance.GetDataFromCache<TrainingCostDataList>("JsonData/TrainingCostData");
        // A part is trainable when SC covers the cost and every required item count is met, e.g.
        // needing 3 with 2 owned gives false.
        foreach (var item in itemsMap)
        {
            int curLevel = PlayerAccountManager.Instance.accountInfo.curRoleInfo.trainingLevel[item.Key];
            TrainingCostData costData = costDataList.GetTrainingCostData(curLevel);
            bool canTrain = true;
            // When SC is short the item counts are not checked.
            if (costData._costSc > PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc)
            {
                canTrain = false;
            }
            else
            {
                List<TrainingCostData.TrainingItemInfo> itemInfoList = costData._trainingItemInfo;
                for (int i = 0; i < itemInfoList.Count; i++)
                {
                    InventoryItemMaterial itemInCache = _myCache.GetMat(itemInfoList[i]._itemId);
                    int itemCount = (itemInCache == null ? 0 : itemInCache.count);
                    if (itemCount < itemInfoList[i]._itemCount)
                    {
                        canTrain = false;
                        break;
                    }
                }
            }

            item.Value.UpdateContent(
                item.Key,
                curLevel,
                level,
                canTrain);
        }
    }

    /// <summary>
    /// Unselects the previous item before selecting the new one, so at most one item is enlarged.
    /// </summary>
    void OnCenterChange(GameObject go)
    {
        if (centeredItem != null)
        {
            UITrainingItem iTrainingItem = centeredItem.GetComponent<UITrainingItem>();
            iTrainingItem.UnSelect();
        }
        centeredItem = go;
        if (centeredItem != null)
        {
            UITrainingItem iTrainingItem = centeredItem.GetComponent<UITrainingItem>();
            iTrainingItem.Selected();
        }

        if (callback != null)
        {
            callback(go);
        }
    }

    void OnClickTrainingItem(GameObject go)
    {
        _centerChild.CenterOn(go.transform);
    }

    /// <summary>
    /// Stops centering events from reaching the closed screen; pooled items stay under the grid.
    /// </summary>
    public void OnClose()
    {
        callback = null;
        _centerChild.onCenter = null;

        itemsMap.Clear();
    }
}
