/*
 * Renders one row of an attribute comparison list. ApplyData receives an
 * InventoryItem.InventoryItemPropertyCompare and either shows a bare divider sprite or writes a
 * formatted, colored line into the label. The line's layout depends on the target property's type.
 * Base values are truncated to int and compared with the original, or with zero when there is
 * none. Extra values may be shown as percentages and get a "+" prefix only when a comparison
 * string comes back. Set-gear rows are prefixed with a count in parentheses, and set-gear title
 * rows fill a localized template with both properties' counts.
 */
using UnityEngine;

public class UIInventoryAttributeItem : UIListItemBase {
    UILabel _attributeLabel;
    GameObject _lineSp;

    private void Awake() {
        // Child names are resolved once here, so a missing "AttributeLabel" or "Sprite" child
        // fails at Awake rather than in ApplyData.
        _attributeLabel = this.transform.FindChild("AttributeLabel").GetComponent<UILabel>();
        _lineSp = this.transform.FindChild("Sprite").gameObject;
    }

    public override void ApplyData(object dataObject) {
        // The as-cast yields null for any other type, and data is dereferenced right away, so
        // callers must pass this compare type.
        InventoryItem.InventoryItemPropertyCompare data = dataObject as InventoryItem.InventoryItemPropertyCompare;
        
        var orgProperty = data.orgItemProperty;
        var targetProperty = data.targetItemProperty;

        // Divider rows only toggle the line sprite and clear the text. The label color from the
        // row's previous use is left as it was.
        if (data.showLine) {
            _lineSp.SetActive(true);
            _attributeLabel.text = string.Empty;
        } else {
            _lineSp.SetActive(false);
            // This is the default color; the set-gear branches below overwrite it.
            _attributeLabel.color = data.highlightColor ? UIUtils.extraAttrTextColor : UIUtils.baseAttrTextColor;

            string attrWithTitle = string.Empty;
            string compare = string.Empty;
            if (targetProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeBase) {
                // The cast truncates toward zero, so a base value of 12.9 is shown as 12.
                int target = (int)targetProperty.baseValue;
                // With no original property the comparison runs against 0, so a target of 25 is
                // compared as 0 against 25.
                int org = 0;
                if (orgProperty != null) {
                    org = (int)orgProperty.baseValue;
                }
                attrWithTitle = UIUtils.GetAttributeWithTitle(targetProperty.propertyName, target.ToString());
                // When comparison is off, compare stays empty and the formatted text ends in a
                // trailing space.
                if (data.showCompare) {
                    compare = UIUtils.GetCompareString(org, target);
                }

                _attributeLabel.text = string.Format("{0} {1}", attrWithTitle, compare);
            } else if (targetProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeExtra) {

                if (targetProperty.IsPercentage) {
                    string percentageString = UIUtils.GetPercentageString(targetProperty.extralValue);
                    attrWithTitle = UIUtils.GetAttributeWithTitle(targetProperty.propertyName, percentageString);
                } else {
                    attrWithTitle = UIUtils.GetAttributeWithTitle(targetProperty.propertyName, targetProperty.extralValue.ToString());
                }

                // Plain text is set first and is replaced by the "+"-prefixed comparison form only
                // when a non-empty comparison string comes back.
                _attributeLabel.text = attrWithTitle;

                if (orgProperty != null && data.showCompare) {
                    float org = orgProperty.extralValue;
                    float target = targetProperty.extralValue;
                    // The percentage flag is passed so the difference is formatted the same way as
                    // the value.
                    compare = UIUtils.GetCompareString(org, target, targetProperty.IsPercentage);
                    if (!string.IsNullOrEmpty(compare)) {
                        _attributeLabel.text = string.Format("+ {0} {1}", attrWithTitle, compare);
                    }
                }

            } else if (targetProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeSetGear) {
                // A count of 3 gives "(3)", so the label reads "(3) +" followed by the titled
                // value.
                string countStr = string.Format("({0})", targetProperty.count);
                if (targetProperty.IsPercentage) {
                    string percentageString = UIUtils.GetPercentageString(targetProperty.setGearValue);
                    attrWithTitle = UIUtils.GetAttributeWithTitle(targetProperty.propertyName, percentageString);
                } else {
                    attrWithTitle = UIUtils.GetAttributeWithTitle(targetProperty.propertyName, targetProperty.setGearValue.ToString());
                }
                _attributeLabel.text = string.Format("{0} +{1}", countStr, attrWithTitle);
                _attributeLabel.color = data.highlightColor ? UIUtils.setGearAttrHighlightColor : UIUtils.setGearAttrNormalColor;
                
            } else if (targetProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeSetGearTitle) {
                // orgProperty is dereferenced without a null check, so title rows need both
                // properties set. The original's count fills {0} and the target's count fills {1}.
                string title = string.Format(Localization.instance.Get("IDS_SETGEAR_ATTRIBUTE"), orgProperty.count, targetProperty.count);
                _attributeLabel.text = title;
                _attributeLabel.color = UIUtils.normalTextColor;
            }

        }

        
    }
}
