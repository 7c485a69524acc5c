/*
 * Renders one mail row in the mailbox list, binding a MailBase to the title, sender, send date,
 * expiry countdown, type icon, action buttons and gift slots. It forwards clicks and tween
 * completion to the owning UIMailBox. OnCreateItem must run first, since Init resolves every
 * widget by child path. ApplyData or UpdateContent then refresh the row and can be called again
 * whenever the row is reused for another mail. DoTweenActions plays the row's position and alpha
 * animation, and ResetTweenActions undoes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMailListItem : UIListItemBase
{
	private UISprite bgSprite;
	private UISprite newSprite;
	private UISprite iconSprite;
	private UILabel titleLabel;
	private UILabel fromLabel;
	private UILabel expireLabel;
	private UILabel sentDateLabel;
	
	private UIButton okButton;
	private UIButton claimButton;
	private UIButton acceptButton;
	private UIButton rejectButton;
	
	private TweenAlpha tweenAlpha;
	private TweenPosition tweenPos;
	
	/// <summary>
	/// Holds the children of the Gifts node in hierarchy order; their count caps how many gifts one
	/// row can show.
	/// </summary>
	private List<GameObject> giftItems;
	
	/// <summary>
	/// Receives every forwarded click and tween event.
	/// </summary>
	public UIMailBox mailBox;
	
	/// <summary>
	/// The background alpha as authored in the prefab, captured in Init so DoReset can restore it.
	/// </summary>
	private float itemAlpha;
	
	/// <summary>
	/// Indexed by TypeIconsEnum, so the array and the enum must keep the same order.
	/// </summary>
	private static string[] TypeIcons = new string[]{"comm_mail_friend", "comm_mail_gift", "comm_mail_icon_guild", "comm_mail_read", "comm_mail_unread"};
    private enum TypeIconsEnum{_NAME_MAIL_FRIEND,_NAME_MAIL_GIFT,_NAME_MAIL_GUILD,_NAME_MAIL_READ,_NAME_MAIL_UNREAD};
	private static string GetTypeIconName(TypeIconsEnum type)
    {
        int e_type = (int)type;
		// An enum value beyond the array yields an empty sprite name instead of throwing.
		if(e_type<TypeIcons.Length)
			return TypeIcons[e_type];
		
		return string.Empty;
	}
	
	public MailBase mail 
	{ 
		get; 
		private set; 
	}
	
	/// <summary>
	/// Each FindChild path must exist under rootObject, or the GetComponent call on it throws. The
	/// widgets are resolved once here and reused for every mail the row shows.
	/// </summary>
	private void Init(GameObject rootObject)
	{
		bgSprite = rootObject.GetComponent<UISprite>();
		itemAlpha = bgSprite.alpha;
		
		newSprite = rootObject.transform.FindChild("IconBGSprite/NewSprite").GetComponent<UISprite>();
		iconSprite = rootObject.transform.FindChild("IconBGSprite/IconSprite").GetComponent<UISprite>();
		
		titleLabel = rootObject.transform.FindChild("TitleLabel").GetComponent<UILabel>();
		fromLabel = rootObject.transform.FindChild("FromLabel").GetComponent<UILabel>();
		expireLabel = rootObject.transform.FindChild("CountDownLabel").GetComponent<UILabel>();
		sentDateLabel = rootObject.transform.FindChild("SentDateLabel").GetComponent<UILabel>();
		
		okButton = rootObject.transform.FindChild("Buttons/OKButton").GetComponent<UIButton>();
		claimButton = rootObject.transform.FindChild("Buttons/ClaimButton").GetComponent<UIButton>();
		acceptButton = rootObject.transform.FindChild("Buttons/AcceptButton").GetComponent<UIButton>();
		rejectButton = rootObject.transform.FindChild("Buttons/RejectButton").GetComponent<UIButton>();
		
		tweenAlpha = rootObject.transform.GetComponent<TweenAlpha>();
		tweenPos = rootObject.transform.GetComponent<TweenPosition>();

		giftItems = new List<GameObject>();
		foreach(Transform child in rootObject.transform.FindChild("Gifts"))
		{
			giftItems.Add(child.gameObject);
		}
	}
	
	/// <summary>
	/// Drops the icon sprite and the gift textures so the row no longer references loaded images.
	/// </summary>
	public void CleanCache()
	{
		iconSprite.spriteName = string.Empty;
		for (int i = 0; i < giftItems.Count; i ++)
		{
			UITexture gifTexture = giftItems[i].GetComponentInChildren<UITexture>();
			if (gifTexture != null)
			{
				gifTexture.mainTexture = null;
			}
		}
	}
	
	public override void OnCreateItem ()
	{
		Init(gameObject);
	}
	
	private void DoReset()
	{
		bgSprite.alpha = itemAlpha;
	}
	
	/// <summary>
	/// Returns the background sprite's height in NGUI widget units.
	/// </summary>
	public float GetHeight()
	{
		return bgSprite.height;
	}
	
	public override void ApplyData(object dataObject)
	{
		MailBase mail = dataObject as MailBase;
		UpdateContent(mail);
	}
	
	public void UpdateContent(MailBase mail)
	{
		this.mail = mail;

		// Stops any running slide or fade so a reused row starts fully visible at x = 0.
		ResetTweenActions();

		titleLabel.text = mail._subject;
		fromLabel.text = string.Format(Localization.instance.Get("IDS_MAIL_FROM"), mail._from);
		sentDateLabel.text = mail.GetSentDateString();
		
		// The countdown appears only when the mail expires within expireWarnDate days. For
		// example, a remaining value of 0 reads "< 1" plus the localized day word, and any value
		// at or below expireWarnHighlightDate turns red.
		if (mail.ExpireRemainDate() > MailBase.expireWarnDate)
		{
			expireLabel.gameObject.SetActive(false);
		}
		else
		{
			expireLabel.gameObject.SetActive(true);
			int day = mail.ExpireRemainDate();
			if(day < 1)
				expireLabel.text = string.Format("< 1 {0}", Localization.instance.Get("IDS_DAY"));
            else
				expireLabel.text = string.Format("{0} {1}", day, Localization.instance.Get("IDS_DAY"));
			expireLabel.color = day <= MailBase.expireWarnHighlightDate ? Color.red : UIUtils.normalTextColor;
		}
		UpdateButtons();
		
		// All slots are hidden first so a reused row never keeps gifts from a previous mail.
		foreach(GameObject go in giftItems)
		{
			go.SetActive(false);
		}
		
		if(mail._type == MailBase.MailType.Gift)
		{
			ItemDisplayDataList itemsData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>( 
				"JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
			
			CurrencyDisplayDataList currenciesData = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>( 
				"JsonData/CurrencyData");
			
			MailGift mailGift = mail as MailGift;
			// Gifts are taken from the end of the list backwards. With three gifts and two slots,
			// slot 0 shows gift 2, slot 1 shows gift 1, and gift 0 is not shown.
			int index = mailGift._mailGiftItemList.Count - 1;
            for (int i = 0; i < Mathf.Min(mailGift._mailGiftItemList.Count, giftItems.Count); i++)
            {
                giftItems[i].SetActive(true);
                MailGift.MailGiftItem item = mailGift._mailGiftItemList[index];
                UITexture gifTexture = giftItems[i].GetComponentInChildren<UITexture>();
                UISprite gemSprite = gifTexture.GetComponentInChildren<UISprite>();
                // Cleared first because only non-currency items set a socket sprite.
                gemSprite.spriteName = string.Empty ;
                if (item._isCurrency)
                {
                    CurrencyData curData = currenciesData.GetCurrencyData(item._itemId);
                    gifTexture.mainTexture = EWDataManager.Instance.LoadData(curData._icon) as Texture2D;
                    giftItems[i].GetComponent<UISprite>().spriteName = UIUtils.GetCurrencyBgSpriteName(curData._id);
                }
                else
                {
                    ItemDisplayData itemData = itemsData.GetItemDisplayData(item._itemId);
                    giftItems[i].GetComponent<UISprite>().spriteName = UIUtils.GetItemBgSpriteName((itemData.itemRareLevel));
                    gifTexture.mainTexture = EWDataManager.Instance.LoadData(itemData.GetIconPath()) as Texture2D;
                    gemSprite.spriteName = itemData.grooveIcon;
                }
                index--;

            }
		}
		
		// Friend, gift and guild mails get a fixed icon; every other type shows a read or unread
		// icon.
		switch(mail._type)
		{
		case MailBase.MailType.FriendInvitation:
			iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_FRIEND);
			break;
		case MailBase.MailType.Gift:
			iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_GIFT);
			break;
		case MailBase.MailType.GuildInvitation:
			iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_GUILD);
			break;
		case MailBase.MailType.News:
			if(mail._isRead)
				iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_READ);
			else
				iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_UNREAD);
			break;
		case MailBase.MailType.Notice:
			if(mail._isRead)
				iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_READ);
			else
				iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_UNREAD);
			break;
		case MailBase.MailType.None:
		default:
			if(mail._isRead)
				iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_READ);
			else
				iconSprite.spriteName = GetTypeIconName(UIMailListItem.TypeIconsEnum._NAME_MAIL_UNREAD);
			break;
		}
		// The new marker follows the read flag for every mail type.
		newSprite.enabled = !mail._isRead;
	}
	
	/// <summary>
	/// Both the from and to y are set to the current y so the position tween cannot move the row
	/// vertically. Alpha is forced to 1 before the fade restarts from its beginning.
	/// </summary>
	public void DoTweenActions()
	{	
		tweenPos.from.y = this.transform.localPosition.y;
		tweenPos.to.y = this.transform.localPosition.y;
		tweenPos.ResetToBeginning();
		tweenPos.enabled = true;
		
		bgSprite.alpha = 1.0f;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.enabled = true;
	}
	
	/// <summary>
	/// Disables both tweens, then restores full alpha and x = 0 on the background, undoing whatever
	/// state a stopped tween left behind.
	/// </summary>
	public void ResetTweenActions()
	{
		tweenPos.enabled = false;
		tweenAlpha.enabled = false;
		
		bgSprite.alpha = 1.0f;
		Vector3 pos = bgSprite.transform.localPosition;
		pos.x = 0;
		bgSprite.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Hides all four buttons, then shows only those that fit the mail type: claim for gifts, OK
	/// for notices, accept and reject for invitations, and none for news.
	/// </summary>
	private void UpdateButtons()
	{
		okButton.gameObject.SetActive(false);
		claimButton.gameObject.SetActive(false);
		acceptButton.gameObject.SetActive(false);
		rejectButton.gameObject.SetActive(false);
		
		switch(mail._type)
		{
		case MailBase.MailType.Gift:
			claimButton.gameObject.SetActive(true);
			break;
		case MailBase.MailType.News:
			break;
		case MailBase.MailType.Notice:
			okButton.gameObject.SetActive(true);
			break;
		case MailBase.MailType.FriendInvitation:
		case MailBase.MailType.GuildInvitation:
			acceptButton.gameObject.SetActive(true);
			rejectButton.gameObject.SetActive(true);
			break;
		case MailBase.MailType.None:
		default:
			break;
		}
	}

	/// <summary>
	/// This and the following handlers only relay to mailBox, passing the clicked object through.
	/// </summary>
	public void MailItemClicked(GameObject go)
	{
		mailBox.MailItemClicked(go);
	}

	public void OKButtonClicked(GameObject go)
	{
		mailBox.OKButtonClicked(go);
	}
	
	public void ClaimButtonClicked(GameObject go)
	{
		mailBox.ClaimButtonClicked(go); 
	}
	
	public void AcceptButtonClicked(GameObject go)
	{
		mailBox.AcceptButtonClicked(go); 
	}
	
	public void RejectButtonClicked(GameObject go)
	{
		mailBox.RejectButtonClicked(go);
	}
	
	public void OnTweenPlayFinished(GameObject go)
	{
		mailBox.OnItemTweenFinished(go);
	}
}
