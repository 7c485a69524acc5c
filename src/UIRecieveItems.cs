/*
 * Shows a popup for one received item. On each open it restarts the fade and scale tweens on Frame
 * and fills the icon, background, extra sprite and name/count label from
 * ReceiveItemsManager.curShowItem. Items that are not currency are looked up in the combined gear,
 * material and crystal display data, and currencies in the currency data.
 */
using UnityEngine;

public class UIRecieveItems : UINodeDelegate
{
    UISprite itemBg;
    UITexture itemIcon;
    UILabel itemNameCount;
    UISprite extraSprite;
    TweenAlpha frameContent;
    TweenScale frameScale;

    void Awake()
    {
        Init();
    }

    public override void OnOpenNode()
    {
        Refresh();
    }
    public override void OnCloseNode()
    {
    }

    void Init()
    {
        Transform parent = transform;
        itemBg = parent.FindChild("Frame/icon/bg").GetComponent<UISprite>();
        itemIcon = parent.FindChild("Frame/icon").GetComponent<UITexture>();
        extraSprite = parent.FindChild("Frame/icon/extra_sprite").GetComponent<UISprite>();
        itemNameCount = parent.FindChild("Frame/namecount").GetComponent<UILabel>();
        frameContent = parent.FindChild("Frame").GetComponent<TweenAlpha>();
        frameScale = parent.FindChild("Frame").GetComponent<TweenScale>();
    }

    void Refresh()
    {
        // The tweens are enabled and rewound so the entrance animation replays from the start on
        // every open.
        frameContent.enabled = true;
        frameScale.enabled = true;

        frameContent.ResetToBeginning();
        frameScale.ResetToBeginning();

        var item = ReceiveItemsManager.Instance.curShowItem;
		var itemDisplayDatas = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        if (item.IsCurrency == false) {
            var itemDisplayData = itemDisplayDatas.GetItemDisplayData(item.ItemId);
            // If no display data is found, the icon and labels keep what they showed for the
            // previous item.
            if (itemDisplayData != null) {
                itemIcon.mainTexture = EWDataManager.Instance.LoadData(itemDisplayData.GetIconPath()) as Texture2D;
                itemBg.spriteName = UIUtils.GetItemBgSpriteName(itemDisplayData.itemRareLevel);
                itemNameCount.text = string.Format("{0} X{1}", Localization.instance.Get(itemDisplayData.nameId), item.ItemCnt);
                extraSprite.spriteName = itemDisplayData.grooveIcon;
            }
        } else {
            extraSprite.spriteName = string.Empty;

            var currencyDisplayDataList = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
            var currencyDisplayData = currencyDisplayDataList.GetCurrencyData(item.ItemId);
            if (currencyDisplayData != null) {
                Texture2D texture = EWDataManager.Instance.LoadData(currencyDisplayData._icon) as Texture2D;
                itemIcon.mainTexture = texture;
                // The id "sc" gets the IDS_SC caption and any other currency id gets IDS_HC, with
                // no "X". For example, 500 of "sc" reads as the localized caption followed by "
                // 500".
                if (currencyDisplayData._id == "sc") {
                    itemNameCount.text = string.Format("{0} {1}", Localization.instance.Get("IDS_SC"), item.ItemCnt);
                } else {
                    itemNameCount.text = string.Format("{0} {1}", Localization.instance.Get("IDS_HC"), item.ItemCnt);
                }
                itemBg.spriteName = UIUtils.GetCurrencyBgSpriteName(currencyDisplayData._id);
            }
        }

    }

    /// <summary>
    /// Public hook that tells ReceiveItemsManager this item's popup has finished.
    /// </summary>
    public void OnDisappear()
    {
        ReceiveItemsManager.Instance.OnAnItemDisappear();
    }
}
