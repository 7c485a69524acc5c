using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Details of one gear of another player, inside UIPlayerGearsPanel: name in its rarity colour,
/// power score, then the attribute list (base stats, a line, extra stats in the order of
/// UIAttributeOrderList, and the set bonuses for the pieces of the set that player wears). There
/// is nothing to compare with, since the gear is not the viewer's. It slides out from under the
/// gears list, to the left by its own width.
/// </summary>
public class UIPlayerGearDetailPanel : UIPlayerBaseAnimPanel {
    private UILabel nameLabel;
    private UILabel psLabel;
    private UIListContainer descList;

    /// <summary>
    /// Base stats in the row order of the inventory detail.
    /// </summary>
    private static readonly string[] baseAttrNames = new string[] { "Attack", "Defence", "Hp" };

    protected override void Awake() {
        base.Awake();

        Transform trans = transform;
        nameLabel = trans.FindChild("Container/NameLabel").GetComponent<UILabel>();
        psLabel = trans.FindChild("Container/PSLabel").GetComponent<UILabel>();
        descList = trans.FindChild("Container/DescList").GetComponent<UIListContainer>();

        hiddenPos = shownPos + new Vector3(container.width, 0f, 0f);
    }

    void Start() {
        RemoveContainerAnchor();
    }

    public void UpdateContent(PlayerRoleData.Gear gear, int setGearCount) {
        ItemDisplayDataList itemDisplayData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        ItemDisplayData data = itemDisplayData.GetItemDisplayData(gear.id);

        nameLabel.color = UIUtils.GetColorForRareLevel(data.itemRareLevel);
        nameLabel.text = UIGeneralTips._showID ? gear.id : Localization.instance.Get(data.nameId);
        psLabel.text = gear.ps.ToString();

        ArrayList rows = new ArrayList();

        // Base stats: one row for each present above zero.
        foreach (string attrName in baseAttrNames) {
            float value = GetAttrValue(gear.attr, attrName);
            if (value > 0f) {
                InventoryItem.InventoryItemDisplayProperty property = new InventoryItem.InventoryItemDisplayProperty();
                property.propertyName = attrName;
                property.baseValue = value;
                property.type = InventoryItem.ItemPropertyType.ItemPropertyTypeBase;

                InventoryItem.InventoryItemPropertyCompare row = new InventoryItem.InventoryItemPropertyCompare();
                row.targetItemProperty = property;
                rows.Add(row);
            }
        }

        // Extra stats: zero values get no row.
        UIAttributeOrderList attributeOrderList = EWDataManager.Instance.GetObjFromCache<UIAttributeOrderList>("Assets/UI/ScriptObjects/UIAttributeOrderList.asset");
        List<InventoryItem.InventoryItemPropertyCompare> extraRows = new List<InventoryItem.InventoryItemPropertyCompare>();
        if (gear.extraAttr != null) {
            foreach (DictionaryEntry de in gear.extraAttr) {
                float value = float.Parse(de.Value.ToString());
                if (value == 0f) {
                    continue;
                }
                InventoryItem.InventoryItemDisplayProperty property = new InventoryItem.InventoryItemDisplayProperty();
                property.propertyName = de.Key.ToString();
                property.extralValue = value;
                property.type = InventoryItem.ItemPropertyType.ItemPropertyTypeExtra;
                property.order = attributeOrderList.GetAttributeOrder(property.propertyName);

                InventoryItem.InventoryItemPropertyCompare row = new InventoryItem.InventoryItemPropertyCompare();
                row.targetItemProperty = property;
                row.highlightColor = true;
                extraRows.Add(row);
            }
        }
        if (extraRows.Count > 0) {
            InventoryItem.InventoryItemPropertyCompare line = new InventoryItem.InventoryItemPropertyCompare();
            line.showLine = true;
            rows.Add(line);

            extraRows.Sort((x, y) => x.targetItemProperty.order.CompareTo(y.targetItemProperty.order));
            rows.AddRange(extraRows);
        }

        if (!string.IsNullOrEmpty(gear.setGearId)) {
            rows.AddRange(UIUtils.GenerateSetGearProperties(gear.setGearId, setGearCount));
        }

        descList.InitList(rows, true);
    }

    /// <summary>
    /// 0 when the table or the key is missing.
    /// </summary>
    private static float GetAttrValue(Hashtable attrs, string attrName) {
        if (attrs == null || !attrs.ContainsKey(attrName)) {
            return 0f;
        }
        return float.Parse(attrs[attrName].ToString());
    }
}
