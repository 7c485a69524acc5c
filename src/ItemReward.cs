/// <summary>
/// One reward entry. The caller sets _itemID, and UpdateInfo fills the display fields by looking it
/// up first in the currency table and then in the item table. UpdateInfo also derives _roleType
/// from _charactor.
/// </summary>
public class ItemReward {
    public bool _isCurrency;//if currency then nameId means nothing
    public int _rareLvl;
    public string _charactor;
    public int _itemCount;
    public RoleInfo.ItemTypes _itemType;
    public bool _isReward;
    public EW_CONST.ROLETYPE _roleType;
    public int _itemSlotIndex;
    
    //Second, these field contains value depending on first field

    /*------------
     *itemid
     *if currency: currencyid
     *else :itemID
     -----------------*/
    public string _itemID = string.Empty;

    public string _iconPath = string.Empty;
    public string _grooveName = string.Empty;

    //----------------------------------
    //if currency then its nothing
    //----------------------------------
    public string _nameID = string.Empty;

    public ItemReward() {

    }

    public void UpdateInfo() {
        CurrencyDisplayDataList currencyDataList = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
        ItemDisplayDataList itemdataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        _isCurrency = false;
        // The currency table is checked first, so an id present in both tables is treated as
        // currency. An id found in neither leaves the display fields unchanged and _isCurrency
        // false.
        if (currencyDataList.GetCurrencyData(_itemID) != null) {
            //first is currency
            _isCurrency = true;
            _nameID = string.Empty;
            _iconPath = currencyDataList.GetCurrencyData(_itemID)._icon;
            _itemType = currencyDataList.GetCurrencyData(_itemID)._type;
        } else if (itemdataList.GetItemDisplayData(_itemID) != null) {
            ItemDisplayData itemdata = itemdataList.GetItemDisplayData(_itemID);
            _nameID = itemdata.nameId;
            _itemType = itemdata.itemType;
            _iconPath = itemdata.GetIconPath();//connect icon's prefix
            _grooveName = itemdata.grooveIcon;
            _rareLvl = itemdata.itemRareLevel;
        }

        // COUNT is used when _charactor is null; otherwise the name is lower-cased, so the
        // converter always receives lower-case text.
        if (_charactor == null) {
            //not role reward
            _roleType = EW_CONST.ROLETYPE.COUNT;
        } else {
            _roleType = RoleInfo.ConvertRoleTypeFromStrToEnum(_charactor.ToLower());
        }
    }
}
