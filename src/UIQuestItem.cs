/*
 * Fills a quest reward slot: it looks up the item's display data by ID, writes the name ID and
 * icon path back into the ItemReward, then sets the rarity background, count text, icon and groove
 * sprite on the named children.
 */
using UnityEngine;

public class UIQuestItem : MonoBehaviour {
	public void Init(ItemReward ir){
		ItemDisplayDataList itemDisplayList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>( "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData" );
		ItemDisplayData itemDisplayData = itemDisplayList.GetItemDisplayData(ir._itemID);
		ir._nameID = itemDisplayData.nameId;
		ir._iconPath = itemDisplayData.GetIconPath();

		string reward = string.Empty;
		// The name label gets only the count, such as " x3". For a single item it stays empty.
		if (ir._itemCount > 1)
		{
			reward = reward + " x" + ir._itemCount;
		}
		
		base.gameObject.GetComponent<UISprite>().spriteName = UIUtils.GetItemBgSpriteName(ir._rareLvl);
		this.transform.FindChild("name").GetComponent<UILabel>().text = reward;
		this.transform.FindChild("icon").GetComponent<UITexture>().mainTexture = EWDataManager.Instance.LoadData(ir._iconPath) as Texture2D;
		this.transform.FindChild("sprite").GetComponent<UISprite>().spriteName = itemDisplayData.grooveIcon;
	}
}
