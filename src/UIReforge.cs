/*
 * Runs the reforge screen for one inventory item, with the current stats on one board and a rolled
 * preview on the other. OpenNode stores the slot in a static field and opens the node, and
 * OnOpenNode loads the item's inventory config and display data to fill both boards. Reforging
 * sends a preview request, and its returned item is shown on the preview board and its power score
 * is kept in unsavedPs. Saving sends a save request and then resets the preview. Closing or
 * reforging again while the preview beats the current score asks whether to discard or save, and a
 * discard sends a cancel whenever a preview exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class UIReforge : UINodeDelegate
{
    public UIButton saveButton;
    public UIButton reforgeButton;
    public UILabel reforgePriceLabel;
    public UISprite costItemBGSprite;
    public UITexture costItemTexture;
    public UILabel costItemCountLabel;
    public UIReforgeStatsBoard currentStatBoard;
    public UIReforgeStatsBoard newStatBoard;

    /// <summary>
    /// Static so that OpenNode can record the slot before the node instance exists; OnOpenNode and
    /// every server request read it.
    /// </summary>
    private static int slot;

    private RoleInfo.InventoryItemConfig itemConfig;
    private ItemDisplayData idd;

    /// <summary>
    /// Power score of the latest preview not yet saved; 0 means no preview is pending. Compared
    /// with itemConfig.powerScore to decide on prompting, and checked against 0 before sending a
    /// cancel.
    /// </summary>
    private int unsavedPs = 0;

    public static void OpenNode(int slot)
    {
        // Must be set before OpenUINode, because OnOpenNode reads it as the node opens.
        UIReforge.slot = slot;
        UIManager.Instance.OpenUINode("UIReforge");
    }

    public override void OnOpenNode()
    {
        itemConfig = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetInventoryItemConfig(slot);
        // Returns early without filling the boards or resetting unsavedPs.
        if (itemConfig == null)
        {
            LoggerSingleton<AppLogger>.Error("UIReforge: No item found from inventory for slot: " + slot);
            return;
        }

        // The cache key joins the gear, material and crystal tables, so the ItemID can belong to
        // any of those item kinds.
        idd = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(itemConfig.ItemID);
        unsavedPs = 0;

        currentStatBoard.InitItem(idd);
        newStatBoard.InitItem(idd);

        // Fills the current side first, then puts the preview board into its initial state showing
        // the maximum power score.
        RefreshCurrentGearPart();
        RefreshPreviewPart();
    }

    public override void OnCloseNode()
    {
        // Clearing the textures drops the references to loaded icons, and resetting unsavedPs
        // means a reopened node starts with no pending preview.
        currentStatBoard.CloseNode();
        newStatBoard.CloseNode();

        unsavedPs = 0;
        itemConfig = null;
        idd = null;
        costItemTexture.mainTexture = null;
    }

    private void RefreshCurrentGearPart()
    {
        // The cost has two parts: a soft-currency amount shown in reforgePriceLabel and checked on
        // click, and a count of one cost item checked here.
        string currencyId = idd.reforgeCostItemId;
        reforgePriceLabel.text = idd.reforgeCostSc.ToString();

        int costCount = idd.reforgeCostItemCount;
        int curCount = 0;
        // Takes the count from the first inventory stack whose ItemID matches; with no match
        // curCount stays 0. Example: a cost of 3 against a stack of 2 shows "2/3" in red and
        // disables the button.
        foreach (KeyValuePair<int, RoleInfo.InventoryItemConfig> kvp in PlayerAccountManager.Instance.accountInfo.curRoleInfo.inventoryDict)
        {
            if (kvp.Value.ItemID == currencyId)
            {
                curCount = kvp.Value.ItemCount;
                break;
            }
        }

        ItemDisplayData currencyIdd = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(currencyId);
        costItemBGSprite.spriteName = UIUtils.GetItemBgSpriteName(currencyIdd.itemRareLevel);
        costItemTexture.mainTexture = EWDataManager.Instance.LoadData(currencyIdd.GetIconPath()) as Texture2D;
        costItemCountLabel.text = string.Format("{0}/{1}", curCount, costCount);

        // Only the cost-item count gates the button; the currency check waits for
        // Message_ReforgeButton.
        bool isCountEnough = curCount >= costCount;
        costItemCountLabel.color = isCountEnough ? UIUtils.normalTextColor : Color.red;
        reforgeButton.isEnabled = isCountEnough;

        UIUtils.AddItemIconTouchCallbak(costItemBGSprite.gameObject, currencyIdd.itemId);

        // Base stats of 0 or less are left out.
        List<KeyValuePair<string, float>> baseAttrs = new List<KeyValuePair<string, float>>();
        if (itemConfig.ItemBaseAttack > 0)
            baseAttrs.Add(new KeyValuePair<string, float>("Attack", itemConfig.ItemBaseAttack));
        if (itemConfig.ItemBaseDefence > 0)
            baseAttrs.Add(new KeyValuePair<string, float>("Defence", itemConfig.ItemBaseDefence));
        if (itemConfig.ItemBaseHp > 0)
            baseAttrs.Add(new KeyValuePair<string, float>("Hp", itemConfig.ItemBaseHp));

        List<KeyValuePair<string, float>> extraAttrs = new List<KeyValuePair<string, float>>();
        foreach(DictionaryEntry de in itemConfig._extraAtt)
        {
            // Unboxes to double first, since casting a boxed double straight to float would throw;
            // the table values must be doubles.
            float value = (float)(double)de.Value;
            if(value > 0)
                extraAttrs.Add(new KeyValuePair<string, float>(de.Key.ToString(), value));
        }

        currentStatBoard.UpdateContent(baseAttrs, extraAttrs, itemConfig.powerScore);
        // Gear with a set id only gets a hint text here; the button state comes from the count
        // check above.
        if (!string.IsNullOrEmpty(idd.setGearId))
        {
            string msg = Localization.instance.Get("IDS_NO_REFORGE_FOR_GEAR_SET");
            currentStatBoard.UpdateHintLabel(msg);
        }
        // Reaching or passing the item's maxPs marks the current stats as best.
        if(itemConfig.powerScore >= idd.maxPs)
        {
            currentStatBoard.ShowBestPsIcon();
        }
    }

    /// <summary>
    /// Puts the preview board into its initial state with idd.maxPs, hides Save and clears
    /// unsavedPs. Used on open and after a save.
    /// </summary>
    private void RefreshPreviewPart()
    {
        newStatBoard.UpdateContent(idd.maxPs);

        saveButton.gameObject.SetActive(false);
        unsavedPs = 0;
    }

    /// <summary>
    /// Fills the preview from the server item table keys "Attrs", "Extra_Attrs" and "ps". Nonzero
    /// values are kept, negatives included, and a missing table gives an empty list.
    /// </summary>
    private void RefreshPreviewPart(Hashtable itemData)
    {
        saveButton.gameObject.SetActive(true);

        List<KeyValuePair<string, float>> baseAttrs = new List<KeyValuePair<string, float>>();
        Hashtable attrs = itemData["Attrs"] as Hashtable;
        if (attrs != null)
        {
            foreach (DictionaryEntry de in attrs)
            {
                float value = (float)(double)de.Value;
                if (value != 0)
                    baseAttrs.Add(new KeyValuePair<string, float>(de.Key as string, value));
            }
        }

        Hashtable extraAttributesTable = itemData["Extra_Attrs"] as Hashtable;
        List<KeyValuePair<string, float>> extraAttrs = new List<KeyValuePair<string, float>>();
        if (extraAttributesTable != null)
        {
            foreach (DictionaryEntry de in extraAttributesTable)
            {
                float value = (float)(double)de.Value;
                if (value != 0)
                    extraAttrs.Add(new KeyValuePair<string, float>(de.Key as string, value));
            }
        }

        // Setting unsavedPs here is what makes close and reforge prompt later. Example: a current
        // score of 120 and a preview of 135 show +(15).
        unsavedPs = (int)(double)itemData["ps"];
        newStatBoard.UpdateContent(baseAttrs, extraAttrs, unsavedPs);
        newStatBoard.UpdatePSCompare(unsavedPs - itemConfig.powerScore);

        if (unsavedPs >= idd.maxPs)
        {
            newStatBoard.ShowBestPsIcon();
        }
    }

    private void Message_Close()
    {
        // Prompts only when the preview beats the current score; an equal or worse preview is
        // discarded without asking. OPTION1 is Discard and OPTION2 is Save, matching the order of
        // the labels passed.
        if(unsavedPs > itemConfig.powerScore)
        {
            string msg = Localization.instance.Get("IDS_NEW_STATS_UNSAVED_MSG");
            UIMessageBoxManager.Instance.ShowMessageBox(msg, null, "IDS_DISCARD", "IDS_SAVE", MB_TYPE.MB_OPTIONS, 
                delegate(ID_BUTTON buttonID){
                    if(buttonID == ID_BUTTON.ID_OPTION1)
                    {
                        DiscardAndCloseNode();
                    }
                    else if(buttonID == ID_BUTTON.ID_OPTION2)
                    {
                        SaveAndCloseNode();
                    }
                }
            , true);
        }
        else
        {
            DiscardAndCloseNode();
        }
    }

    private void SaveAndCloseNode()
    {
        // Closing waits for the save to succeed; on failure the error box shows and the node stays
        // open.
        DoSave(slot, delegate() {
            
            itemConfig.IsNew = false;
            this.Close();
            SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
            UIManager.Instance.OpenUINode("UIInventory");
                  
        }, null);
    }

    private void DiscardAndCloseNode()
    {
        // Sends a cancel only if a preview arrived, and closes without waiting for its response.
        if(unsavedPs > 0)
        {
            SydanoClient.Instance().SendBnMessage(CGSGenerator.ReforgeGear(slot, CGSGenerator.ReforgeType.cancel), null, false);
        }

        itemConfig.IsNew = false;
        this.Close();
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        UIManager.Instance.OpenUINode("UIInventory");
    }

    private void Message_ReforgeButton()
    {
        // Soft currency is checked on the client before any request; if it is short, OK opens the
        // exchange node on top.
        if(PlayerAccountManager.Instance.accountInfo.curRoleInfo.sc < idd.reforgeCostSc)
        {
            UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(false, delegate(ID_BUTTON buttonID){
                if(buttonID == ID_BUTTON.ID_OK)
                {
                    UIManager.Instance.OpenNodeOnTop("UIHCExchangeSC");
                }
            });
            return;
        }

        // The next preview would replace a better unsaved one, so the player either discards it
        // and reforges directly or saves first.
        if (unsavedPs > itemConfig.powerScore)
        {
            string msg = Localization.instance.Get("IDS_NEW_STATS_UNSAVED_MSG");
            UIMessageBoxManager.Instance.ShowMessageBox(msg, null, "IDS_DISCARD", "IDS_SAVE", MB_TYPE.MB_OPTIONS, 
                delegate(ID_BUTTON buttonID) {
                    if (buttonID == ID_BUTTON.ID_OPTION1)
                    {
                        DoReforge(slot, null, null);
                    }
                    else if (buttonID == ID_BUTTON.ID_OPTION2)
                    {
                        SaveAndReforge(slot);
                    }
                }
            , true);
        }
        else
        {
            DoReforge(slot, null, null);
        }
    }

    /// <summary>
    /// Chains the requests so that the preview is asked for only after the save succeeds.
    /// </summary>
    private void SaveAndReforge(int slot)
    {
        DoSave(slot, delegate()
        {
            DoReforge(slot, null, null);
        }, null);
    }

    private void DoReforge(int slot, Action succCallback, Action failCallback)
    {
        // On success the response updates role and inventory data before both boards redraw, so
        // the current side shows the spent cost.
        Hashtable previewRequest = CGSGenerator.ReforgeGear(slot, CGSGenerator.ReforgeType.preview);
        SydanoClient.Instance().SendBnMessage(previewRequest, delegate(BnMessage message)
            {
                if (message.IsMessageSuccess())
                {
                    Hashtable recvData = message.GetRecvReturnData();

                    PluginManager.Instance.TraceCurrencyEvents(recvData, "REFORCE", "REFORGE");

                    PluginManager.Instance.TraceItemSinkEvents(idd.itemId, "Reforge", 1);
                    PluginManager.Instance.TraceItemSinkEvents(idd.reforgeCostItemId, "Reforge.Cost", idd.reforgeCostItemCount);

                    // Reads the slot's item before the response is parsed into the inventory.
                    RoleInfo.InventoryItemConfig iic = PlayerAccountManager.Instance.accountInfo.curRoleInfo.GetInventoryItemConfig(slot);
                    PluginManager.Instance.TraceItemSourceEvents(iic.ItemID, "Reforge", iic.ItemCount);

                    // Parsing must come before RefreshCurrentGearPart, which reads the cost item's
                    // inventory count.
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(recvData);
                    List<int> newIndexes = new List<int>();
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(recvData, ref newIndexes);

                    // The rolled item sits under new_item.item and feeds the preview board.
                    Hashtable new_item = recvData["new_item"] as Hashtable;
                    Hashtable item = new_item["item"] as Hashtable;

                    RefreshCurrentGearPart();
                    RefreshPreviewPart(item);

                    if (succCallback != null)
                        succCallback();
                }
                else
                {
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
                    if (failCallback != null)
                        failCallback();
                }
            }
        , true);
    }

    private void Message_SaveButton()
    {
        DoSave(slot, null, null);
    }

    private void DoSave(int slot, Action succCallback, Action failCallback)
    {
        // On success parses the returned role and item data, redraws the current side and resets
        // the preview, which clears unsavedPs.
        Hashtable saveRequest = CGSGenerator.ReforgeGear(slot, CGSGenerator.ReforgeType.save);
        SydanoClient.Instance().SendBnMessage(saveRequest, delegate(BnMessage message)
            {
                if (message.IsMessageSuccess())
                {
                    Hashtable recvData = message.GetRecvReturnData();
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(recvData);
                    List<int> newIndexes = null;
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(recvData, ref newIndexes);

                    RefreshCurrentGearPart();
                    RefreshPreviewPart();

                    if (succCallback != null)
                        succCallback();
                }
                else
                {
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
                    if (failCallback != null)
                        failCallback();
                }
            }
        , true);
    }
}
