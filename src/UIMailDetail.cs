/*
 * Shows the mail stored in UIMailBox.SelectedMail. Opening marks it as opened through MailManager,
 * hides the currency bar and fills the view. UpdateContent first resets the shared labels, hides
 * every gift slot and every button, then lets the mail type re-enable its own buttons, gift slots
 * and content height. Each button sends a mail request with HandleMailCallback; on success the
 * type-specific effects run, and the view closes itself and reopens UIMailBox. Closing clears the
 * gift textures and removes the icon touch callbacks added for item gifts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMailDetail : UIMailHandler
{
    /// <summary>
    /// Bottom anchor offsets for the content panel: gift mails use 160 and all other types 120, so
    /// the gift layout gets 40 more.
    /// </summary>
    private static int giftTypeBottomPadding = 160;
    private static int normalTypeBottomPadding = 120;

    // True when the pending invitation request was an accept.
    private bool invitationAccepted = false;

    #region NGUI
    private UIPanel contentPanel;
    private UISprite contentBG;

    private UIButton closeButton;
    private UIButton okButton;
    private UIButton claimButton;
    private UIButton deleteButton;
    private UIButton rejectButton;
    private UIButton acceptButton;

    private UILabel titleLabel;
    private UILabel senderLabel;
    private UILabel sentDateLabel;
    private UILabel expireLabel;
    private UILabel contentLabel;

    /// <summary>
    /// Filled once in Awake from the children of Frame/Gifts in hierarchy order; each slot needs a
    /// UILabel, a UITexture with a UISprite under it, and a UISprite on itself.
    /// </summary>
    private List<GameObject> giftObjs = new List<GameObject>();
    #endregion

    private void Awake()
    {
        contentPanel = transform.FindChild("Frame/ContentPanel").GetComponent<UIPanel>();
        contentBG = transform.FindChild("Frame/ContentBG").GetComponent<UISprite>();

        closeButton = transform.FindChild("Frame/CloseButton").GetComponent<UIButton>();
        okButton = transform.FindChild("Frame/OKButton").GetComponent<UIButton>();
        claimButton = transform.FindChild("Frame/ClaimButton").GetComponent<UIButton>();
        deleteButton = transform.FindChild("Frame/DeleteButton").GetComponent<UIButton>();
        rejectButton = transform.FindChild("Frame/RejectButton").GetComponent<UIButton>();
        acceptButton = transform.FindChild("Frame/AcceptButton").GetComponent<UIButton>();

        titleLabel = transform.FindChild("Frame/TitleLabel").GetComponent<UILabel>();
        senderLabel = transform.FindChild("Frame/SenderLabel").GetComponent<UILabel>();
        sentDateLabel = transform.FindChild("Frame/SentDateLabel").GetComponent<UILabel>();
        contentLabel = transform.FindChild("Frame/ContentPanel/ContentLabel").GetComponent<UILabel>();

        expireLabel = transform.FindChild("Frame/DecorationPanel/ExpireLabel").GetComponent<UILabel>();
        foreach (Transform child in transform.FindChild("Frame/Gifts"))
        {
            giftObjs.Add(child.gameObject);
        }
    }

    public override void OnOpenNode()
    {
        base.OnOpenNode();

        // The currency bar is hidden while this node is open and reopened in OnCloseNode.
        UIManager.Instance.CloseCurrencyBar();

        // SelectedMail must have been set by UIMailBox before this node opens.
        Singleton<MailManager>.Instance.OpenMail(UIMailBox.SelectedMail._id);
        
        UpdateContent();
    }

    public override void OnCloseNode()
    {
        UIManager.Instance.OpenCurrencyBar();

        for(int i=0; i<giftObjs.Count; i++)
        {
            UITexture itemIcon = giftObjs[i].GetComponentInChildren<UITexture>();
            if(itemIcon != null)
            {
                // Clears the icon textures set by UpdateContentForGift.
                itemIcon.mainTexture = null;
            }
        }

        // Removes the touch callbacks registered with this node as owner for item gifts.
        UIUtils.RemoveIconTouchCallbacks(this);

        base.OnCloseNode();
    }

    

    private void UpdateContent()
    {
        UpdateBaseContent();
        // Buttons are hidden first so each type branch turns on only its own; a type not in the
        // switch leaves all buttons hidden.
        HideAllButtons();

        switch (UIMailBox.SelectedMail._type)
        {
            case MailBase.MailType.Gift:
                {
                    UpdateContentForGift();
                    break;
                }
            case MailBase.MailType.News:
                {
                    UpdateContentForNews();
                    break;
                }
            case MailBase.MailType.Notice:
                {
                    UpdateContentForNotice();
                    break;
                }
            case MailBase.MailType.FriendInvitation:
            case MailBase.MailType.GuildInvitation:
                {
                    UpdateContentForInvitation();
                    break;
                }
        }
    }

    private void UpdateBaseContent()
    {
        MailBase mail = UIMailBox.SelectedMail;
        titleLabel.text = mail._subject;
        senderLabel.text = mail._from;
        sentDateLabel.text = mail.GetSentDateString();
        contentLabel.text = mail._content;

        // The expiry warning appears only when the remaining value is at or below
        // MailBase.expireWarnDate, formatted into the localized expire text.
        if (mail.ExpireRemainDate() <= MailBase.expireWarnDate)
        {
            expireLabel.text = string.Format(Localization.instance.Get("IDS_MAIL_EXPIRE_DATE"), mail.ExpireRemainDate());
        }
        else
        {
            expireLabel.text = string.Empty;
        }

        // All gift slots start hidden; only the gift branch re-enables the ones it fills.
        for(int i=0; i<giftObjs.Count; i++)
        {
            giftObjs[i].SetActive(false);
        }
    }

    private void UpdateContentForGift()
    {
        closeButton.gameObject.SetActive(true);
        claimButton.gameObject.SetActive(true);

        MailGift gift = UIMailBox.SelectedMail as MailGift;
        List<MailGift.MailGiftItem> giftItems = gift._mailGiftItemList;

        ItemDisplayDataList idd = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        CurrencyDisplayDataList cdd = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
        // Only as many slots as both lists allow are filled: 5 gift items with 4 slots show the
        // first 4.
        for (int i = 0; i < Mathf.Min(giftItems.Count, giftObjs.Count); i++)
        {
            giftObjs[i].SetActive(true);
            giftObjs[i].GetComponentInChildren<UILabel>().text = string.Format("x{0}", giftItems[i]._count);

            UITexture itemTexture = giftObjs[i].GetComponentInChildren<UITexture>();
            UISprite itemSprite = itemTexture.GetComponentInChildren<UISprite>();
            // Cleared each time so a groove icon left from an earlier mail does not stay on a
            // currency slot; only item gifts set it again.
            itemSprite.spriteName = string.Empty;

            if (giftItems[i]._isCurrency)
            {
                // Currency gifts get their icon and a background chosen by currency id, with no
                // touch callback.
                CurrencyData cd = cdd.GetCurrencyData(giftItems[i]._itemId);
                itemTexture.mainTexture = EWDataManager.Instance.LoadData(cd._icon) as Texture2D;
                giftObjs[i].GetComponent<UISprite>().spriteName = UIUtils.GetCurrencyBgSpriteName(cd._id);
            }
            else
            {
                ItemDisplayData itd = idd.GetItemDisplayData(giftItems[i]._itemId);
                itemTexture.mainTexture = EWDataManager.Instance.LoadData(itd.GetIconPath()) as Texture2D;
                itemSprite.spriteName = itd.grooveIcon;
                giftObjs[i].GetComponent<UISprite>().spriteName = UIUtils.GetItemBgSpriteName(itd.itemRareLevel);
                // Item gifts also get the groove sprite, a background chosen by rarity and a touch
                // callback on the slot for the item id.
                UIUtils.AddItemIconTouchCallbak(giftObjs[i], itd.itemId, this, -1, 0f);
            }
        }

        UpdateContentPanelHeight(true);
    }

    private void UpdateContentForNews()
    {
        closeButton.gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(true);

        UpdateContentPanelHeight(false);
    }

    private void UpdateContentForNotice()
    {
        okButton.gameObject.SetActive(true);

        UpdateContentPanelHeight(false);
    }

    private void UpdateContentForInvitation()
    {
        closeButton.gameObject.SetActive(true);
        rejectButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);

        UpdateContentPanelHeight(false);
    }

    private void HideAllButtons()
    {
        closeButton.gameObject.SetActive(false);
        okButton.gameObject.SetActive(false);
        claimButton.gameObject.SetActive(false);
        deleteButton.gameObject.SetActive(false);
        rejectButton.gameObject.SetActive(false);
        acceptButton.gameObject.SetActive(false);
    }

    private void UpdateContentPanelHeight(bool forGift)
    {
        // Sets the panel's bottom offset, then refreshes its anchors, marks it dirty and resets
        // its scroll so the content starts at the top; the background re-anchors last so it
        // follows the resized panel.
        contentPanel.bottomAnchor.absolute = forGift ? giftTypeBottomPadding : normalTypeBottomPadding;
        contentPanel.UpdateAnchors();
        contentPanel.SetDirty();
        contentPanel.GetComponent<UIScrollView>().ResetPosition();
        contentBG.UpdateAnchors();
    }

    #region Action
    private void Message_OKButton()
    {
        // OK and Delete send the same request, without the accept flag used by invitations.
        Singleton<MailManager>.Instance.HandlMailWithCallback(UIMailBox.SelectedMail._id, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    private void Message_DeleteButton()
    {
        Singleton<MailManager>.Instance.HandlMailWithCallback(UIMailBox.SelectedMail._id, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    private void Message_ClaimButton()
    {
        // Same hard-limit check as the list view: over the limit an overflow box appears and no
        // claim request is sent.
        if (PlayerAccountManager.Instance.accountInfo.IsInventoryExceedHardLimit())
        {
            UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox(null, MB_TYPE.MB_OKCANCEL);
            return;
        }

        Singleton<MailManager>.Instance.HandlMailWithCallback(UIMailBox.SelectedMail._id, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    private void Message_RejectButton()
    {
        // The flag is set before sending because SuccessfulMailHandleCallback reads it to decide
        // whether to join the guild.
        invitationAccepted = false;
        Singleton<MailManager>.Instance.HandlMailWithCallback(UIMailBox.SelectedMail._id, false, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    private void Message_AcceptButton()
    {
        invitationAccepted = true;
        Singleton<MailManager>.Instance.HandlMailWithCallback(UIMailBox.SelectedMail._id, true, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    private void Message_CloseButton()
    {
        UIManager.Instance.CloseTopNode("UIMailDetail");
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        // UIMailBox is opened again after this node closes.
        UIManager.Instance.OpenUINode("UIMailBox");
    }
    #endregion

    #region Mail Handle Callback
    protected override void SuccessfulMailHandleCallback()
    {
        // Gift items are pushed one by one to ReceiveItemsManager, and non-currency items are also
        // traced with the source "MAIL.GIFT" and their count.
        if (UIMailBox.SelectedMail._type == MailBase.MailType.Gift)
        {
            MailGift gift = UIMailBox.SelectedMail as MailGift;
            if (gift._type == MailBase.MailType.Gift)
            {
                MailGift mailGift = gift as MailGift;
                if(mailGift != null)
                {
                    List<MailGift.MailGiftItem> giftItems = mailGift._mailGiftItemList;
                    if(giftItems != null)
                    {
                        foreach(MailGift.MailGiftItem giftItem in giftItems)
                        {
                            ReceiveItemsManager.PushItem(giftItem._itemId, giftItem._count, giftItem._isCurrency);

                            if(!giftItem._isCurrency)
                            {
                                PluginManager.Instance.TraceItemSourceEvents(giftItem._itemId, "MAIL.GIFT", giftItem._count, null);
                            }
                          }
                      }
                  }
            }
        }
        else if (UIMailBox.SelectedMail._type == MailBase.MailType.Notice)
        {
            // A notice with a guild name stores that guild's id and name on the account and joins
            // the guild chat room.
            MailNotice mn = UIMailBox.SelectedMail as MailNotice;
            if (!String.IsNullOrEmpty(mn._guildName))
            {
                PlayerAccountManager.Instance.accountInfo.guildId = mn._guildID;
                PlayerAccountManager.Instance.accountInfo.guildName = mn._guildName;
                Singleton<UIChatManager>.Instance.JoinGuildRoom(true);
            }
        }
        else if (UIMailBox.SelectedMail._type == MailBase.MailType.GuildInvitation && invitationAccepted)
        {
            // Only an accepted guild invitation joins the guild; friend invitations and rejections
            // get no extra step.
            Singleton<GuildManager>.Instance.AcceptInviteGuild();
        }

        base.SuccessfulMailHandleCallback();
        // Every success ends, after the base callback, by closing the detail and reopening the
        // mailbox through Message_CloseButton.
        Message_CloseButton();
    }
    #endregion
}
