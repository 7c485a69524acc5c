/*
 * Shows the constellation crystal shop for one socket type and handles purchases. OpenNodeForType
 * stores the type in a static field before opening the node, and Refresh reads it to pick the
 * title and the shop rows. Row widgets are pooled from the table children found in Awake, and more
 * are cloned from the first one when needed. A purchase click passes the row's GameObject, whose
 * name UICrystalShopItem.UpdateContent sets to the crystal id. The purchase is then checked
 * against inventory space, VIP level and hard currency before the server request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICrystalShop : UINodeDelegate
{
    UILabel titleLabel;
    UIScrollView scrollView;
    UITable table;
    int wideGap = 15;
    int narrowGap = 5;
    List<UICrystalShopItem> uiShopItems = new List<UICrystalShopItem>();

    /// <summary>
    /// Static, so it is shared across instances and kept between opens; it is -1 until
    /// OpenNodeForType is called.
    /// </summary>
    static int openedSocketType = -1;

    public static void OpenNodeForType(int socketType)
    {
        openedSocketType = socketType;
        UIManager.Instance.OpenUINode("UICrystalShop");
    }
    
    void Awake()
    {
        Transform trans = transform;
        titleLabel = trans.FindChild("TitleLabel").GetComponent<UILabel>();
        scrollView = trans.FindChild("ScrollView").GetComponent<UIScrollView>();
        table = trans.FindChild("ScrollView/ItemsTable").GetComponent<UITable>();
        
        foreach (Transform child in table.transform)
        {
            UICrystalShopItem shopItem = child.GetComponent<UICrystalShopItem>();
            if (shopItem != null)
            {
                uiShopItems.Add(shopItem);
            }
        }
    }

    public override void OnOpenNode()
    {
        base.OnOpenNode();
        
        Refresh();
    }

    public override void OnCloseNode()
    {
        base.OnCloseNode();
    }

    void Message_Close()
    {
        Close();
        // Closing returns to the constellation screen.
        UIManager.Instance.OpenUINode("UIConstellation");
    }

    void Refresh()
    {
        titleLabel.text = Localization.instance.Get("IDS_CRYSTAL_" + openedSocketType.ToString());
        
        List<CrystalShopData> shopDataList = EWDataManager.Instance.GetDataFromCache<CrystalShopDataList>("JsonData/ConstellationShopData").GetShopDataForType(openedSocketType);
        
        // Rows beyond the pool are cloned from uiShopItems[0], so the table needs at least one
        // UICrystalShopItem child whenever there is data. Surplus pooled rows are hidden
        // afterwards.
        for (int i = 0; i < shopDataList.Count; i++)
        {
            UICrystalShopItem uiShopItem = null;
            if (i < uiShopItems.Count)
            {
                uiShopItem = uiShopItems[i];
            }
            else
            {
                GameObject go = NGUITools.AddChild(table.gameObject, uiShopItems[0].gameObject);
                uiShopItem = go.GetComponent<UICrystalShopItem>();
                uiShopItems.Add(uiShopItem);
            }

            uiShopItem.gameObject.SetActive(true);
            uiShopItem.UpdateContent(shopDataList[i]);
        }

        for (int i = shopDataList.Count; i < uiShopItems.Count; i++)
        {
            uiShopItems[i].gameObject.SetActive(false);
        }

        // Scrolling and the narrow padding of 5 apply only with more than three rows; with three
        // or fewer the view is fixed and the padding is 15.
        scrollView.enabled = shopDataList.Count > 3;
        int newGap = (shopDataList.Count > 3) ? narrowGap : wideGap;
        table.padding.x = newGap;
        table.Reposition();
    }

    public void PurchaseButtonClicked(GameObject crystalItem)
    {
        // The checks run in this order, and each one that fails shows its own box and stops the
        // purchase.
        if (PlayerAccountManager.Instance.accountInfo.IsInventoryExceedHardLimit())
        {
            UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox(null, MB_TYPE.MB_OKCANCEL);
            return;
        }

        string crystalId = crystalItem.name;
        CrystalShopData shopData = EWDataManager.Instance.GetDataFromCache<CrystalShopDataList>("JsonData/ConstellationShopData").GetShopData(crystalId);
        int requiredVIPLevel = shopData.requiredVIPLevel;
        if (requiredVIPLevel > PlayerAccountManager.Instance.accountInfo.vip)
        {
            string content = string.Format(Localization.instance.Get("IDS_LEVEL_UP_VIP_BUY_CRYSTAL"), requiredVIPLevel);
            // Choosing OK on this prompt opens the VIP screen at the required level.
            UIMessageBoxManager.Instance.ShowMessageBox(content, null, MB_TYPE.MB_OKCANCEL, (ID_BUTTON buttonID) => 
            {
                if (buttonID == ID_BUTTON.ID_OK)
                {
                    UIVIP.OpenNodeToLevel(requiredVIPLevel);
                }
            }, true);
            return;
        }

        int price = shopData.hcPrice;
        if (price > PlayerAccountManager.Instance.accountInfo.HCCount)
        {
            UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, (ID_BUTTON buttonID) => 
            {
                if (buttonID == ID_BUTTON.ID_OK)
                {
                    UIManager.Instance.OpenNodeOnTop("UIIAP");
                }
            });
            return;
        }

        SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyCrystal(crystalId), 
                                                delegate(BnMessage bnMessage)
        {
            Hashtable results = bnMessage.GetRecvReturnData();
            if (results != null)
            {
                //plugin
                PluginManager.Instance.TraceItemSourceEvents(shopData.crystalId, "CRYSTAL", 1);
                PluginManager.Instance.TraceCurrencyEvents(results, string.Empty, string.Empty, "StarCrystal", "MATERIAL");
                
                // On success, the account, role and item data are updated from the reply before
                // Refresh, so the owned counts shown in the rows include the purchase.
                PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(results);

                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(results);
                List<int> removedIndex = null;
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(results, ref removedIndex);

                Refresh();

                ReceiveItemsManager.PushItem(crystalId, 1, false);
            }
            else
            {
                int errorCode = bnMessage.ErrorCode;
                UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
            }
        }, true);
    }
}
