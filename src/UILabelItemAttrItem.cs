/*
 * List row that shows one item attribute bonus as a localized line prefixed with "+", using the
 * target property of the compare object passed in.
 */
using UnityEngine;

public class UILabelItemAttrItem : UIListItemBase
{
    UILabel _attributeLabel;

	string GetIdsString(string propName)
	{
		return Localization.instance.Get(UIUtils.GetAttributeString(propName));
	}

	void Awake()
	{
		_attributeLabel = this.transform.FindChild("AttributeLabel").GetComponent<UILabel>();
	}

	public override void ApplyData(object dataObject)
	{
		InventoryItem.InventoryItemPropertyCompare propDiff = dataObject as InventoryItem.InventoryItemPropertyCompare;

		InventoryItem.InventoryItemDisplayProperty displayPro = propDiff.targetItemProperty;

		string valueText = string.Empty;
		// Only custom-type properties set the text; other types leave the label as it was.
		if(displayPro.type == InventoryItem.ItemPropertyType.ItemPropertyTypeCustom)
		{
			valueText = string.Empty;

			if(displayPro.IsPercentage)
			{
				valueText = UIUtils.GetPercentageString(displayPro.extralValue);
			}
			else
			{
				valueText = displayPro.extralValue.ToString();
			}
			if(displayPro.containsFormat)
			{
				// Format keys receive the value cast to int, so 12.7 shows as 12. Other keys get
				// "+Name:value" with the percentage or plain value text.
				_attributeLabel.text = "+" + string.Format(Localization.instance.Get(displayPro.propertyName), (int)displayPro.extralValue);
			}
			else
			{
				_attributeLabel.text = "+" + Localization.instance.Get(displayPro.propertyName) + ":" + valueText;
			}

		}
	}

}
