/*
 * Fills one row of a character attribute list from a RoleInfo.RoleDisplayProperty. A row is either
 * a group heading drawn on a background sprite or a localized name/value pair. Child widgets are
 * looked up once in Awake, so ApplyData relies on Awake having run first.
 */
using UnityEngine;

public class UICharacterAttributeItem : UIListItemBase 
{	
	private UILabel attrNameLabel;
	private UILabel attrValueLabel;	
	private UISprite bgSprite;
	private UILabel groupTitleLabel;
	
	#region implemented abstract members of UIListItemBase
	
	void Awake ()
	{
		attrNameLabel = transform.FindChild("NameLabel").GetComponent<UILabel>();
		attrValueLabel = transform.FindChild("ValueLabel").GetComponent<UILabel>();
		bgSprite = transform.FindChild("BGSprite").GetComponent<UISprite>();
		groupTitleLabel = bgSprite.GetComponentInChildren<UILabel>();
	}
	
	public override void ApplyData (object dataObject)
	{
		RoleInfo.RoleDisplayProperty property = (RoleInfo.RoleDisplayProperty)dataObject;
		
		// The background sprite carries the heading label, so showing it marks a heading row. Name
		// and value are blanked so no earlier text stays on the row.
		bgSprite.gameObject.SetActive(property.isGroupTitle);
		
		if (property.isGroupTitle)
		{
			groupTitleLabel.text = Localization.instance.Get(UIUtils.GetAttributeString(property.propertyName));
			attrNameLabel.text = string.Empty;
			attrValueLabel.text = string.Empty;
		}
		else 
		{
			attrNameLabel.text = Localization.instance.Get(UIUtils.GetAttributeString(property.propertyName)) + ":";
			
			if (property.IsPercentage)
			{
				attrValueLabel.text = UIUtils.GetPercentageString(property.propertyValue);
			}
			else 
			{
				attrValueLabel.text = property.propertyValue.ToString();
			}
			
			// Zero or negative values show gray on both labels, and only positive values get the
			// normal color.
			Color color = property.propertyValue > 0 ? UIUtils.normalTextColor : UIUtils.grayTextColor;
			attrNameLabel.color = color;
			attrValueLabel.color = color;
		}
	}
	#endregion
}
