/*
 * Shows the detail pane for the selected inventory item, branching on IsGear. Gear gets a
 * rarity-colored name and its power score compared with whatever is equipped in the same part, or
 * with 0. It shows a requirement line only when a class or level check fails. Its list is built
 * from base-property comparisons, a divider row, the non-zero extra properties sorted by the
 * configured attribute order, and set-gear rows when the item belongs to a set. Non-gear items
 * clear that list and show a description label instead; crystals get a level title and their
 * attribute placed above the text. When UIGeneralTips._showID is set, either path replaces the
 * name with the item ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInventoryItemDetailPanel : MonoBehaviour {
    UILabel gearDetailNameLabel;
    UILabel gearDetailCurrentGSLabel;
    GameObject gearDetailCurrentGSIcon;
    UILabel gearDetailRequiresLevelLabel;
    UILabel gearDetailDesLabel;
    UIListContainer gearDetailDescList;
    
    void Awake() {
        var trans = this.transform;

        gearDetailNameLabel = trans.FindChild("Name").GetComponent<UILabel>();
        gearDetailCurrentGSLabel = trans.FindChild("SignGS/CurrentGS").GetComponent<UILabel>();
        gearDetailCurrentGSIcon = trans.FindChild("SignGS").gameObject;
        gearDetailRequiresLevelLabel = trans.FindChild("RequiresLevelContainer/RequiresLevel").GetComponent<UILabel>();
        gearDetailDescList = trans.FindChild("DescListGroup/DescList").GetComponent<UIListContainer>();
        gearDetailDesLabel = trans.FindChild("DesLabel").GetComponent<UILabel>();
    }

    public void UpdateItemDetail(InventoryStorage storage, InventoryItem item) {
        if (item.IsGear()) {
            this.UpdateGearItemDetail(storage, item);
        } else {
            this.UpdateNonGearItemDetail(storage, item);
        }
    }

    private void UpdateGearItemDetail(InventoryStorage storage, InventoryItem item) {
        // The description label belongs to the non-gear layout; it is hidden here and re-enabled
        // in UpdateNonGearItemDetail.
        gearDetailDesLabel.enabled = false;

        gearDetailCurrentGSIcon.SetActive(true);

        var gearItem = item as InventoryItemGear;
        gearDetailNameLabel.color = UIUtils.GetColorForRareLevel(gearItem.rareLevel);
        gearDetailNameLabel.text = Localization.instance.Get(gearItem.name);
        if (UIGeneralTips._showID) {
            // This overrides the localized name set just above.
            gearDetailNameLabel.text = gearItem.itemID;
        }

        gearDetailCurrentGSLabel.enabled = true;
        
        string gsStr = string.Empty;
        string compareStr = string.Empty;
        // The gear equipped in the same part serves both the score comparison and, below, the
        // per-attribute originals.
        var equippedItem = storage.GetEqiupedItem(gearItem.itemPart);
        if (equippedItem != null) {                        
            gsStr = gearItem.PowerScore.ToString();
            compareStr = UIUtils.GetCompareString(equippedItem.PowerScore, gearItem.PowerScore);
            gearDetailCurrentGSLabel.text = gsStr +" " + compareStr;
        } else {
            gsStr = gearItem.PowerScore.ToString();
            compareStr = UIUtils.GetCompareString(0f, gearItem.PowerScore);
            gearDetailCurrentGSLabel.text = gsStr + " " + compareStr;
        }

        // The requirement container is shown up front and hidden again below if no requirement
        // applies.
        gearDetailRequiresLevelLabel.transform.parent.gameObject.SetActive(true);
        string requiresStr = string.Empty;
        // Class is checked before level, so only one requirement is shown: an item of the wrong
        // class never shows its level requirement.
        if (!gearItem.IsClassOK()) {
            var classStr = UIUtils.GetClassString(gearItem.itemClass);
            requiresStr = UIUtils.GetRedString(string.Format(Localization.instance.Get("IDS_ITEM_CLASS_WARN"), Localization.instance.Get(classStr)));
        } else if (!gearItem.IsLevelOK()) {
            requiresStr = Localization.instance.Get("IDS_REQUIRE_LEVEL") + gearItem.requireLevel;
            // IsLevelOK is passed as a method group so GetStringWithColor picks the color. In this
            // branch IsLevelOK has already returned false.
            requiresStr = UIUtils.GetStringWithColor(requiresStr, gearItem.IsLevelOK);
        }

        // An empty string means both checks passed, so the whole requirement container is hidden.
        if (requiresStr == string.Empty) {
            gearDetailRequiresLevelLabel.transform.parent.gameObject.SetActive(false);
        } else {
            gearDetailRequiresLevelLabel.text = requiresStr;
        }

        // compare and list

        var allPrList = UIUtils.GenerateGearItemBasePropertyCompare(storage, gearItem);

        // The divider row is added whenever the gear has any extra properties, even if all of them
        // are zero and skipped below.
        var gCount = gearItem._propertyList.Count;

        // Add a item to indicate the start of extra Attributes
        if (gCount > 0) {
            var pr = new InventoryItem.InventoryItemPropertyCompare();
            pr.showLine = true;
            allPrList.Add(pr);
        }
        
        var attributeOrderList = EWDataManager.Instance.GetObjFromCache<UIAttributeOrderList>("Assets/UI/ScriptObjects/UIAttributeOrderList.asset");

        var unorderPrList = new List<InventoryItem.InventoryItemPropertyCompare>();
        foreach (var gearPr in gearItem._propertyList) {
            // Zero-valued properties are left out of the list. The test is exact equality on the
            // value.
            if (gearPr.propertyValue == 0) {
                continue;
            }
            InventoryItem.InventoryItemProperty orgPr = null;
            if (equippedItem != null) {
                // The equipped item's value for the same name becomes the original. When there is
                // none, orgItemProperty stays null and the attribute row shows no comparison.
                orgPr = equippedItem.GetInventoryItemProperty(gearPr.propertyName);
            }
            var prCompare = new InventoryItem.InventoryItemPropertyCompare();
            if (orgPr != null) {
                var orgExPr = new InventoryItem.InventoryItemDisplayProperty();
                orgExPr.propertyName = orgPr.propertyName;
                orgExPr.extralValue = orgPr.propertyValue;
                orgExPr.type = InventoryItem.ItemPropertyType.ItemPropertyTypeExtra;
                prCompare.orgItemProperty = orgExPr;
            }

            var exPr = new InventoryItem.InventoryItemDisplayProperty();
            exPr.propertyName = gearPr.propertyName;
            exPr.extralValue = gearPr.propertyValue;
            exPr.type = InventoryItem.ItemPropertyType.ItemPropertyTypeExtra;
            // Only the target property gets an order value, and the sort below reads only that.
            exPr.order = attributeOrderList.GetAttributeOrder(gearPr.propertyName);
            prCompare.targetItemProperty = exPr;
            prCompare.highlightColor = true;
            unorderPrList.Add(prCompare);
            
        }

        // List.Sort is not stable, so attributes with the same order may appear in either relative
        // order.
        unorderPrList.Sort((InventoryItem.InventoryItemPropertyCompare x, InventoryItem.InventoryItemPropertyCompare y) => {
            return x.targetItemProperty.order.CompareTo(y.targetItemProperty.order);
        });

        allPrList.AddRange(unorderPrList);

        if (gearItem.IsSetGear) {
            // Set rows are generated from how many pieces of this set are currently equipped.
            var setGearProperties = UIUtils.GenerateSetGearProperties(gearItem.setGearId, storage.GetEquippedSetGearTypeCount(gearItem.setGearId));
            allPrList.AddRange(setGearProperties);
        }

        gearDetailDescList.InitList(allPrList, true);
    }

    private void UpdateNonGearItemDetail(InventoryStorage storage, InventoryItem item) {
        // Clearing removes gear rows left over from a previous selection.
        gearDetailDescList.ClearList();
        gearDetailCurrentGSIcon.SetActive(false);

        gearDetailNameLabel.color = UIUtils.GetColorForRareLevel(item.rareLevel);
        gearDetailNameLabel.text = Localization.instance.Get(item.name);
        var descStr = Localization.instance.Get(item.descID);
        if (item.itemType == RoleInfo.ItemTypes.Crystal) {
            var crystalItem = item as InventoryItemCrystal;
            gearDetailNameLabel.text = UIUtils.GetCrystalTitleString(crystalItem.name, crystalItem._level);
            // The crystal's attribute line is placed above the description, with one blank line
            // between them.
            descStr = string.Format("{0}\n\n{1}", UIUtils.GetAttributeWithId(crystalItem._attributeId, crystalItem._attributeNum), descStr);
        }

        if (UIGeneralTips._showID) {
            gearDetailNameLabel.text = item.itemID;
        }

        gearDetailDesLabel.enabled = true;
        gearDetailDesLabel.text = descStr;

        // Non-gear items never show a requirement line.
        gearDetailRequiresLevelLabel.transform.parent.gameObject.SetActive(false);
    }
}
