/*
 * Renders one crystal shop row. Awake caches the child labels and sprites by path, and
 * UpdateContent fills them from a CrystalShopData entry, the crystal's item display data and the
 * player's crystal inventory. It also renames the GameObject to the crystal id, which
 * UICrystalShop.PurchaseButtonClicked reads back to know what was bought.
 */
using UnityEngine;

public class UICrystalShopItem : MonoBehaviour
{
    UILabel levelLabel;
    UILabel attributeLabel;
    UILabel ownedCountLabel;

    UISprite bgSprite;
    UITexture texture;
    UISprite extraSprite;

    UISprite vipSprite;
    UILabel vipLevelLabel;

    UILabel priceLabel;

    void Awake()
    {
        Transform trans = transform;
        levelLabel = trans.FindChild("LevelLabel").GetComponent<UILabel>();
        attributeLabel = trans.FindChild("AttributeLabel").GetComponent<UILabel>();
        ownedCountLabel = trans.FindChild("OwnedCountLabel").GetComponent<UILabel>();
        
        bgSprite = trans.FindChild("CrystalBG").GetComponent<UISprite>();
        texture = bgSprite.GetComponentInChildren<UITexture>();
        extraSprite = trans.FindChild("CrystalBG/ExtraSprite").GetComponent<UISprite>();
        
        vipSprite = trans.FindChild("VIPSprite").GetComponent<UISprite>();
        vipLevelLabel = trans.FindChild("VIPLevelLabel").GetComponent<UILabel>();

        priceLabel = trans.FindChild("PurchaseButton/PriceLabel").GetComponent<UILabel>();
    }

    public void UpdateContent(CrystalShopData shopData)
    {
        gameObject.name = shopData.crystalId;

        // A storage view over the crystal item type, created anew on every update.
        InventoryStorage crystalStorage = new InventoryStorage(RoleInfo.ItemTypes.Crystal);

        ItemDisplayData data = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData")
                                .GetItemDisplayData(shopData.crystalId);

        levelLabel.text = string.Format(Localization.instance.Get("IDS_LEVEL"), data.level);
        attributeLabel.text = UIUtils.GetAttributeWithId(data.attributeId, data.attributeNum);
        // The owned count is 0 when the player holds none of this crystal.
        int ownedCount = crystalStorage.GetCrystal(shopData.crystalId) != null ? crystalStorage.GetCrystal(shopData.crystalId).count : 0;
        ownedCountLabel.text = string.Format(Localization.instance.Get("IDS_OWNED_COUNT"), ownedCount);

        bgSprite.spriteName = UIUtils.GetItemBgSpriteName(data.itemRareLevel);

        texture.mainTexture = EWDataManager.Instance.LoadData(data.GetIconPath()) as Texture2D;

        extraSprite.spriteName = data.grooveIcon;

        // The VIP icon and text appear only when a VIP level above 0 is required; otherwise the
        // label is empty.
        vipSprite.enabled = shopData.requiredVIPLevel > 0;
        vipLevelLabel.text = shopData.requiredVIPLevel > 0 ? string.Format(Localization.instance.Get("IDS_REQUIRE_VIP_TO_BUY_CRYSTAL"), shopData.requiredVIPLevel) : string.Empty;

        priceLabel.text = shopData.hcPrice.ToString();

        // Touching the crystal background runs the item-icon callback for this crystal id.
        UIUtils.AddItemIconTouchCallbak(bgSprite.gameObject, shopData.crystalId, null);
    }
}
