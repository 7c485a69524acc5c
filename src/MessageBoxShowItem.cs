/*
 * Fills an item-display message box with one item's background, icon, socket sprite and stack
 * count, taken from the combined gear, material and crystal display data.
 */
using UnityEngine;

public class MessageBoxShowItem : MonoBehaviour {
    public UISprite bgSprite;          
    public UITexture iconTexture;      
    public UISprite extraSprite;     
    public UILabel countLabel;         

    public void UpdateItem(string itemId, int count)
    {
        ItemDisplayDataList gearItemsData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>(
                "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");

        ItemDisplayData itemdata = gearItemsData.GetItemDisplayData(itemId);
        // An unknown id leaves every widget as it was.
        if (itemdata == null)
            return;
        // A single item shows no count.
        countLabel.text = count > 1 ? count.ToString() : string.Empty;
        bgSprite.spriteName = UIUtils.GetItemBgSpriteName((itemdata.itemRareLevel));
        iconTexture.mainTexture = EWDataManager.Instance.LoadData(itemdata.GetIconPath()) as Texture2D;
        extraSprite.spriteName = itemdata.grooveIcon;
    }
}
