/*
 * Renders one row of the tips attribute list from an InventoryItemPropertyCompare. The row is
 * either a separator line or a label/value pair whose layout depends on the type of
 * targetItemProperty: base, extra, custom, set-gear bonus or set-gear title. orgItemProperty, when
 * present, is the baseline that base and extra rows can be compared against.
 */
using UnityEngine;

public class UIGeneralTipsAttrItem : UIListItemBase
{
    UILabel _attributeLabel;
    UILabel _attributeVal;
    GameObject _lineSp;
    
    /// <summary>
    /// Property names are mapped to string ids by UIUtils before localization.
    /// </summary>
    string GetIdsString(string propName)
    {
        return Localization.instance.Get(UIUtils.GetAttributeString(propName));
    }

    #region UIListItemBase Implements
    
    void Awake()
    {
        // The value label is a child of the attribute label, and "Sprite" is the separator line.
        _attributeLabel = transform.FindChild("AttributeLabel").GetComponent<UILabel>();
        _attributeVal = transform.FindChild("AttributeLabel/AttributeVal").GetComponent<UILabel>();
        _lineSp = transform.FindChild("Sprite").gameObject;
    }
    
    public override void ApplyData(object dataObject)
    {
        // The data object is assumed to be an InventoryItemPropertyCompare; anything else gives
        // null here and the next line throws.
        InventoryItem.InventoryItemPropertyCompare compareProperty = dataObject as InventoryItem.InventoryItemPropertyCompare;
        InventoryItem.InventoryItemDisplayProperty orgProperty = compareProperty.orgItemProperty;
        InventoryItem.InventoryItemDisplayProperty displayProperty = compareProperty.targetItemProperty;

        // Separator rows clear both labels so no text from an earlier ApplyData stays on this
        // object.
        if (compareProperty.showLine)
        {
            _lineSp.SetActive(true);
            _attributeLabel.text = string.Empty;
            _attributeVal.text = string.Empty;
            return;
        }
            
        _lineSp.SetActive(false);
       // Colours are set before the type branches; the set-gear branches overwrite the label
       // colour afterwards.
       _attributeLabel.color = compareProperty.highlightColor? UIUtils.extraAttrTextColor : UIUtils.baseAttrTextColor;
        _attributeVal.color = compareProperty.highlightColor ? UIUtils.extraAttrTextColor: UIUtils.baseAttrTextColor;

        string propText = string.Empty;
        string valText = string.Empty;
        string compareText = string.Empty;
        if (displayProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeBase)
        {
            // Base values are truncated to int; without a baseline orgVal stays 0, so a comparison
            // would be against zero.
            int val = (int)displayProperty.baseValue;
            
            int orgVal = 0;
            if(orgProperty != null)
                orgVal = (int)orgProperty.baseValue;

            // name handle
            propText = GetIdsString(displayProperty.propertyName) + ":";
            _attributeLabel.text = propText;
            
            valText = val.ToString();
            if(compareProperty.showCompare)
            {
                compareText = UIUtils.GetCompareString(orgVal,val);
            }
            
            // The space is added even when compareText is empty.
            valText = valText + " " + compareText;
            _attributeVal.text = valText;
            
        }
        else if (displayProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeExtra)
        {           
            _attributeLabel.text = GetIdsString(displayProperty.propertyName) + ":";
            valText = string.Empty;
            if(displayProperty.IsPercentage)
            {
                valText = UIUtils.GetPercentageString(displayProperty.extralValue);
            }
            else
            {
                valText = displayProperty.extralValue.ToString();
            }
            
            // A comparison is shown only when a baseline exists and showCompare is set.
            if(orgProperty != null)
            {
                float orgValue = orgProperty.extralValue;
                float compareValue = displayProperty.extralValue;
                if(compareProperty.showCompare)
                {
                    compareText = UIUtils.GetCompareString(orgValue,compareValue,displayProperty.IsPercentage);
                    valText = valText+" "+compareText;
                }
            }
            _attributeVal.text = valText;
        }
        else if (displayProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeCustom)
        {
            valText = string.Empty;
            if(displayProperty.IsPercentage)
            {
                valText = UIUtils.GetPercentageString(displayProperty.extralValue);
            }
            else
            {
                valText = displayProperty.extralValue.ToString();
            }

            if(displayProperty.containsFormat)
            {
                // The localized text is used as a format string with the value truncated to int,
                // e.g. 2.0 gives 2, and the value column is left empty.
                _attributeLabel.text = "+"+string.Format(Localization.instance.Get(displayProperty.propertyName),(int)displayProperty.extralValue);
                _attributeVal.text = string.Empty;
            }
            else
            {
                _attributeLabel.text = "+"+Localization.instance.Get(displayProperty.propertyName) + ":";
                _attributeVal.text = valText;
            }
        }
        else if (displayProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeSetGear)
        {
            // The piece count goes in parentheses, e.g. count 2 gives "(2) +name: ".
            string cntString = string.Format("({0})",displayProperty.count);
            _attributeLabel.text = string.Format("{0} +{1}: ",cntString ,Localization.instance.Get(displayProperty.propertyName));
            // 高亮
            _attributeLabel.color = compareProperty.highlightColor? UIUtils.setGearAttrHighlightColor : UIUtils.setGearAttrNormalColor;
            if(displayProperty.IsPercentage)
            {
                _attributeVal.text = UIUtils.GetPercentageString(displayProperty.setGearValue);
            }
            else
            {
                _attributeVal.text = displayProperty.setGearValue.ToString();
            }
        }
        else if (displayProperty.type == InventoryItem.ItemPropertyType.ItemPropertyTypeSetGearTitle)
        {
            // The title row needs orgItemProperty; its count and the target's count are the two
            // format arguments.
            string title =  string.Format(Localization.instance.Get("IDS_SETGEAR_ATTRIBUTE"),orgProperty.count,displayProperty.count);
            
            _attributeLabel.text = title;
            _attributeLabel.color = UIUtils.normalTextColor;
            _attributeVal.text = string.Empty;
        }
    }    
    #endregion
}
