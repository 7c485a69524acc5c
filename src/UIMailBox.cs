/*
 * Lists the player's mail in a scroll view filtered by All, System or Invitation, and acts on a
 * row's buttons by sending a mail request through MailManager with UIMailHandler's
 * HandleMailCallback as the response handler. Before each request the row's GameObject is stored
 * in handledItem, along with the accept flag for invitations, so the success override can apply
 * per-type effects and then tween that row out. When the tween ends, OnItemTweenFinished hides the
 * row and scrolls the rest into its place. Clicking a row stores SelectedMail and opens
 * UIMailDetail, which reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMailBox : UIMailHandler
{
    /// <summary>
    /// Cap on the number of rows shown; UpdateMailList drops anything beyond it.
    /// </summary>
    public static int maxDisplayMailCount = 20;

    /// <summary>
    /// Static so UIMailDetail can read the mail chosen here; reset to null on every open.
    /// </summary>
    public static MailBase SelectedMail { get; private set; }

    #region NGUI
    private GameObject bgDecoration;
    private UIScrollView scrollView;

    private UIButton allButton;
    private UIButton systemButton;
    private UIButton invitationButton;

    private UIListContainer mailListContainer;

    private GameObject handledItem;
    private Transform touchBg;
    #endregion

    private MailManager.MailFilter curFilter = MailManager.MailFilter.All;

    private Color normalLabelColor = new Color32(85, 130, 190, 255);
    private Color selectedLabelColor = Color.white;

    private string normalButtonSpriteName = "comm_btn_normal_03";
    private string selectedButtonSpriteName = "comm_btn_press_03";

    /// <summary>
    /// Local position of the row being tweened out, recorded in DoItemTweenAction and used as the
    /// target when the remaining rows are scrolled.
    /// </summary>
    private Vector3 tweenItemPositon = Vector3.zero;

    /// <summary>
    /// Set by the accept and reject handlers before their request; read on success only for guild
    /// invitations.
    /// </summary>
    private bool handledInviteAccepted = true;

    private void Awake()
    {
        bgDecoration = transform.FindChild("BG/Circle").gameObject;
        scrollView = transform.FindChild("MailsScrollView").GetComponent<UIScrollView>();
        touchBg = transform.FindChild("MailsScrollView/TouchBg");
        touchBg.gameObject.SetActive(false);

        mailListContainer = transform.FindChild("MailsScrollView").GetComponent<UIListContainer>();

        allButton = transform.FindChild("Buttons/AllButton").GetComponent<UIButton>();
        systemButton = transform.FindChild("Buttons/SystemButton").GetComponent<UIButton>();
        invitationButton = transform.FindChild("Buttons/InvitationButton").GetComponent<UIButton>();

        UpdateScrollablePanelWidth();
    }

    private void UpdateScrollablePanelWidth()
    {
        UIPanel scrollablePanel = transform.FindChild("MailsScrollView").GetComponent<UIPanel>();
        UISprite bg = transform.FindChild("BG").GetComponent<UISprite>();
        // Clip width is the background width capped at 960, minus 10 per side: a 1136-wide
        // background gives 940, an 800-wide one gives 780. The clip height (w) is kept.
        int maxWidth = Mathf.Min(bg.width, 960);
        int paddingWidth = 10;
        scrollablePanel.baseClipRegion = new Vector4(0, 0, maxWidth - paddingWidth * 2, scrollablePanel.baseClipRegion.w);
    }

    public override void OnOpenNode()
    {
        base.OnOpenNode();

        Singleton<MailManager>.Instance.OpenMailBox();
        SelectedMail = null;

        // Each open starts on the All filter, which also restyles the buttons and rebuilds the
        // list scrolled to the top.
        Message_AllButton();
    }

    public override void OnCloseNode()
    {
        Singleton<MailManager>.Instance.CloseMailBox();

        base.OnCloseNode();
    }

    private void CleanCache()
    {
    }

    private void UpdateMailList(List<MailBase> mails, bool scrollToTop = true)
    {
        // Trims the given list in place; e.g. 25 mails lose indices 20-24 through RemoveRange(20,
        // 5).
        if (mails.Count > maxDisplayMailCount)
        {
            mails.RemoveRange(maxDisplayMailCount, mails.Count - maxDisplayMailCount);
        }

        ArrayList mailItemParams = new ArrayList(mails);
        mailListContainer.InitList(mailItemParams, true);

        List<UIListItemBase> mailItemList = mailListContainer._itemList;
        for (int i = 0; i < mailItemList.Count; i++)
        {
            UIListItemBase item = mailItemList[i];
            // Rows are renamed 00, 01, ... in list order.
            item.gameObject.name = i.ToString("D2");
            UIMailListItem mailItem = item as UIMailListItem;
            if (mailItem != null)
            {
                // The row gets a back-reference to this box, and its tween actions are reset on
                // every rebuild.
                mailItem.mailBox = this;
                mailItem.ResetTweenActions();
            }
        }

        // Filter changes jump to the top; with scrollToTop false the current scroll is kept and
        // only its position is refreshed.
        if (scrollToTop)
        {
            scrollView.ResetPosition();
        }
        else
        {
            scrollView.UpdatePosition();
        }

        // The background decoration appears only when the filtered list is empty.
        bgDecoration.SetActive(mails.Count == 0);
    }

    #region Action

    public void MailItemClicked(GameObject go)
    {
        UIMailListItem mailItem = go.GetComponent<UIMailListItem>();
        SelectedMail = mailItem.mail;

        UIManager.Instance.OpenNodeOnTop("UIMailDetail");
    }

    private void UpdateButtonsState(MailManager.MailFilter selectedButton)
    {
        // The selected filter's button gets the pressed sprite and a white label; the other two
        // get the normal sprite and the blue label colour.
        allButton.normalSprite = (selectedButton == MailManager.MailFilter.All) ? selectedButtonSpriteName : normalButtonSpriteName;
        allButton.GetComponentInChildren<UILabel>().color = (selectedButton == MailManager.MailFilter.All) ? selectedLabelColor : normalLabelColor;

        systemButton.normalSprite = (selectedButton == MailManager.MailFilter.System) ? selectedButtonSpriteName : normalButtonSpriteName;
        systemButton.GetComponentInChildren<UILabel>().color = (selectedButton == MailManager.MailFilter.System) ? selectedLabelColor : normalLabelColor;

        invitationButton.normalSprite = (selectedButton == MailManager.MailFilter.Invitation) ? selectedButtonSpriteName : normalButtonSpriteName;
        invitationButton.GetComponentInChildren<UILabel>().color = (selectedButton == MailManager.MailFilter.Invitation) ? selectedLabelColor : normalLabelColor;
    }

    public void OKButtonClicked(GameObject go)
    {
        UIMailListItem mailItem = go.GetComponent<UIMailListItem>();

        // Remembered so SuccessfulMailHandleCallback knows which row to act on when the response
        // arrives.
        handledItem = go;
        Singleton<MailManager>.Instance.HandlMailWithCallback(mailItem.mail._id, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    public void ClaimButtonClicked(GameObject go)
    {
        // Past the inventory hard limit an overflow box is shown and no request is sent, so
        // handledItem keeps its previous value.
        if(PlayerAccountManager.Instance.accountInfo.IsInventoryExceedHardLimit())
        {
            UIMessageBoxManager.Instance.ShowInventoryOverflowMessageBox(null, MB_TYPE.MB_OKCANCEL);
            return;
        }

        UIMailListItem mailItem = go.GetComponent<UIMailListItem>();

        handledItem = go;
        Singleton<MailManager>.Instance.HandlMailWithCallback(mailItem.mail._id, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    public void AcceptButtonClicked(GameObject go)
    {
        UIMailListItem mailItem = go.GetComponent<UIMailListItem>();

        handledItem = go;
        // The flag is set before the request because only the response callback reads it, to
        // decide whether to join the guild.
        handledInviteAccepted = true;
        Singleton<MailManager>.Instance.HandlMailWithCallback(mailItem.mail._id, true, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    public void RejectButtonClicked(GameObject go)
    {
        UIMailListItem mailItem = go.GetComponent<UIMailListItem>();

        handledItem = go;
        handledInviteAccepted = false;
        Singleton<MailManager>.Instance.HandlMailWithCallback(mailItem.mail._id, false, new SydanoDelegateType.void_delegate_BnMessage(HandleMailCallback));
    }

    #endregion

    #region Message
    void Message_CloseMailBoxButton()
    {
        CleanCache();
        Close();

        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        // After closing, the town HUD is opened with the "Mailbox" argument.
        UIManager.Instance.OpenTownhudUINode("Mailbox");
    }

    void Message_AllButton()
    {
        curFilter = MailManager.MailFilter.All;
        RefreshMailList();
    }

    void Message_SystemButton()
    {
        curFilter = MailManager.MailFilter.System;
        RefreshMailList();
    }

    void Message_InvitationButton()
    {
        curFilter = MailManager.MailFilter.Invitation;
        RefreshMailList();
    }
    #endregion

    private void RefreshMailList(bool scrollToTop = true)
    {
        UpdateButtonsState(curFilter);
        List<MailBase> mails = Singleton<MailManager>.Instance.GetMailListByFilter(curFilter);
        UpdateMailList(mails, scrollToTop);
    }

    #region Mail Handle Callback
    protected override void SuccessfulMailHandleCallback()
    {
        // Runs only for a response with return data; with no handledItem recorded, nothing happens
        // here beyond the base call.
        if (handledItem != null)
        {
            UIMailListItem mailItem = handledItem.GetComponent<UIMailListItem>();
            MailBase handledMail = mailItem.mail;
            if (handledMail._type == MailBase.MailType.Gift)
            {
                MailGift giftMail = handledMail as MailGift;
                // Gifts with items queue a receive-items popup first; every mail type ends in
                // DoItemTweenAction on the handled row.
                if (giftMail._mailGiftItemList.Count > 0)
                {
                    ShowPopupReceiveItems(handledMail);
                    DoItemTweenAction();
                }
                else
                {
                    DoItemTweenAction();
                }
            }
            else if (handledMail._type == MailBase.MailType.GuildInvitation)
            {
                // Only an accepted guild invitation joins the guild; rejections and other
                // invitation types just tween out.
                if (handledInviteAccepted)
                {
                    Singleton<GuildManager>.Instance.AcceptInviteGuild();
                }
                DoItemTweenAction();
            }
            else if (handledMail._type == MailBase.MailType.Notice)
            {
                MailNotice mn = handledMail as MailNotice;
                // A notice carrying a guild name stores that guild on the account and joins the
                // guild chat room.
                if (!String.IsNullOrEmpty(mn._guildName)) 
                {
                    PlayerAccountManager.Instance.accountInfo.guildId = mn._guildID;
                    PlayerAccountManager.Instance.accountInfo.guildName = mn._guildName;
                    Singleton<UIChatManager>.Instance.JoinGuildRoom(true);
                }

                DoItemTweenAction();
            }
            else
            {
                DoItemTweenAction();
            }
        }

        base.SuccessfulMailHandleCallback();
    }

    public void ShowPopupReceiveItems(MailBase mail)
    {
        if(mail._type == MailBase.MailType.Gift)
        {
            MailGift mg = mail as MailGift;
            if(mg != null)
            {
                List <MailGift.MailGiftItem> giftitems = mg._mailGiftItemList;
                if(giftitems != null)
                {
                    List<ReceiveItemsManager.ReceiveItem> reItems = new List<ReceiveItemsManager.ReceiveItem>();
                    foreach(MailGift.MailGiftItem gitem in giftitems)
                    {
                        ReceiveItemsManager.ReceiveItem reItem = 
                            new ReceiveItemsManager.ReceiveItem(gitem._itemId, gitem._count, gitem._isCurrency);

                        reItems.Add(reItem);
                    }
                    // The popup is queued only when at least one gift item exists.
                    if(reItems.Count > 0)
                    {
                        ReceiveItemsManager.PushItemsWithCallbak(reItems, OnPopupReceiveItemFinished);
                    }
                }
            }
        }
    }

    void OnPopupReceiveItemFinished()
    {
    }

    private void DoItemTweenAction()
    {
        // TouchBg stays active from here until OnItemTweenFinished hides it.
        touchBg.gameObject.SetActive(true);
        UIMailListItem mailItem = handledItem.GetComponent<UIMailListItem>();
        tweenItemPositon = mailItem.transform.localPosition;

        mailItem.DoTweenActions();
    }

    public void OnItemTweenFinished(GameObject go)
    {
        if(go != null)
        {
            UIMailListItem mailitem = go.GetComponent<UIMailListItem>();
            // The remaining rows are scrolled toward the recorded position with 0.2 as the time
            // argument, and then the handled row is deactivated.
            mailListContainer.ScrollListItems(mailitem, tweenItemPositon, 0.2f);
            NGUITools.SetActive(go, false);
        }
        
        // TouchBg is hidden even when go is null.
        touchBg.gameObject.SetActive(false);
    }
    #endregion
}
