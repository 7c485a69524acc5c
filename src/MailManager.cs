/*
 * Keeps the client-side mailbox: it parses server mail tables into MailBase subclasses, filters
 * and sorts them for display, and reports read and handled mails back to the server.
 * RefreshMailBox fetches mails and passes the returned table to AddMails. AddMails sends each new
 * id through CreateMail to a per-type builder, and every builder finishes with
 * PopulateMailBaseAttributes. OpenMail marks a mail read and queues its id in _readMails. That
 * queue goes out as the read list with the next handle request, from CloseMailBox or
 * HandlMailWithCallback, and is cleared only when the reply carries return data. The new-mail
 * count comes from CheckNewmailMessage and notifies registered listeners when it is non-zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MailManager : Singleton<MailManager> {
	
	
	/// <summary>
	/// Listener signature for new-mail notifications; it receives the new count and is called only
	/// when that count is non-zero.
	/// </summary>
	public delegate void UpdateNewMessageCall(int count);
	private UpdateNewMessageCall _onUpdateNewMessage;
	
	/// <summary>
	/// Text form of _newMailCount, refreshed by the NewMailCount setter so callers can show it
	/// without converting.
	/// </summary>
	private string _newMailCountStr;
	private int _newMailCount;
	
	
	private List<MailBase> _mailboxList = new List<MailBase>();
	/// <summary>
	/// Ids of mails opened since the last handle request. It is sent as the read list and cleared
	/// once a reply with return data arrives. An id opened twice is queued twice.
	/// </summary>
	private ArrayList _readMails = new ArrayList();
	
	public MailManager() {
	}
	
	
	/// <summary>
	/// Set from the server payload in CheckNewmailMessage, and set to the local list size when the
	/// box is closed.
	/// </summary>
	public int TotalMailCount { get; set; }
	
	public string NewMailCountStr {
		get { return _newMailCountStr; }
	}
	
	public int NewMailCount {
		get { return _newMailCount; }
		// Setting zero updates the text but fires no listener, so OpenMailBox and ResetManager
		// reset the count without notifying anyone.
		set {
			_newMailCount = value;
			_newMailCountStr = _newMailCount.ToString();
			if (_newMailCount != 0 && _onUpdateNewMessage != null) {
				_onUpdateNewMessage(_newMailCount);
			}
		}
	}
	
	/// <summary>
	/// Both counts are read with int.Parse. Once new_mails is present, total_mail_num must also be
	/// present and numeric. Without new_mails, neither count changes.
	/// </summary>
	public void CheckNewmailMessage(Hashtable extraData) {
		if (extraData.ContainsKey("new_mails")) {
			NewMailCount = int.Parse(extraData["new_mails"].ToString());
			TotalMailCount = int.Parse(extraData["total_mail_num"].ToString());
		}
	}
	
	/// <summary>
	/// Listeners combine as a multicast delegate; pass clear to drop every earlier listener first,
	/// so only dele remains.
	/// </summary>
	public void AddUpdateNewMailCallback(UpdateNewMessageCall dele, bool clear = false) {
		if (clear) {
			_onUpdateNewMessage = null;
		}
		_onUpdateNewMessage += dele;
	}
	
	
	/// <summary>
	/// Merges a server mail table keyed by mail id. Ids already held are skipped, so existing
	/// entries keep local state such as _isRead; clear empties the list first so every entry is
	/// rebuilt. A null table changes nothing, even with clear.
	/// </summary>
	public void AddMails(Hashtable mailData, bool clear = false) {
		if (mailData == null) {
			return;
		}
		if (clear) {
			_mailboxList.Clear();
		}
		foreach (string id in mailData.Keys) {
			if (FindMailById(id) == null) {
				var mailObj = mailData[id] as Hashtable;
				// A type without a template gives null, which is logged and left out.
				var mail = CreateMail(id, mailObj);
				if (mail != null) {
					_mailboxList.Add(mail);
				}
			}
		}
	}
	
	private MailBase FindMailById(string id) {
		// Find returns the first element of the sequence that matches the predicate, otherwise returns null.
		return _mailboxList.Find(obj=>obj._id == id);
	}
	
	private MailBase CreateMail(string id, Hashtable mailData) {
		// mailData must contain a type key; its string is mapped to MailType by
		// MailBase.GetTypeFromString.
		var type = MailBase.GetTypeFromString(mailData["type"].ToString());
		switch (type) {
			case MailBase.MailType.Gift:
				return CreateGiftMail(id, mailData);
			case MailBase.MailType.News:
				return CreateSystemNewsMail(id, mailData);
			case MailBase.MailType.Notice:
				return CreateNoticeMail(id, mailData);
			case MailBase.MailType.FriendInvitation:
				return CreateFriendInvitationMail(id, mailData);
			case MailBase.MailType.GuildInvitation:
				return CreateGuildInvitationMail(id, mailData);
			default:
				LoggerSingleton<AppLogger>.Error("No mail template for type: " + type);
				break;
		}
		return null;
	}
	
	private MailBase CreateGiftMail(string id, Hashtable mailData) {
		var mail = new MailGift();
		mail._id = id;
		mail._type = MailBase.MailType.Gift;
		// Attachments are optional; a gift without them is still built.
		if (mailData.ContainsKey("attachments")) {
			mail.AddItems(mailData["attachments"] as ArrayList, true);
		}
		PopulateMailBaseAttributes(mail, mailData);
		return mail;
	}
	
	private MailBase CreateSystemNewsMail(string id, Hashtable mailData) {
		var mail = new MailSystemNews();
		mail._id = id;
		mail._type = MailBase.MailType.News;
		PopulateMailBaseAttributes(mail, mailData);
		return mail;
	}
	
	private MailBase CreateNoticeMail(string id, Hashtable mailData) {
		var mail = new MailNotice();
		mail._id = id;
		mail._type = MailBase.MailType.Notice;
		// Guild fields are optional here: a missing or non-table extra_data, or a missing key,
		// leaves the field unset, and a non-string value becomes null through the as cast.
		if (mailData.ContainsKey("extra_data")) {
			var extraData = mailData["extra_data"] as Hashtable;
			if (extraData != null) {
				if (extraData.ContainsKey("guild_id")) {
					mail._guildID = extraData["guild_id"] as string;
				}
				if (extraData.ContainsKey("guild_name")) {
					mail._guildName = extraData["guild_name"] as string;
				}
			}
		}
		PopulateMailBaseAttributes(mail, mailData);
		return mail;
	}
	
	private MailBase CreateFriendInvitationMail(string id, Hashtable mailData) {
		var mail = new MailFriendInvitation();
		mail._id = id;
		mail._type = MailBase.MailType.FriendInvitation;
		PopulateMailBaseAttributes(mail, mailData);
		return mail;
	}
	
	private MailBase CreateGuildInvitationMail(string id, Hashtable mailData) {
		var mail = new MailGuildInvitation();
		mail._id = id;
		mail._type = MailBase.MailType.GuildInvitation;
		// Unlike notices, a present extra_data must be a table holding both guild_id and
		// guild_name, since they are read without checks.
		if (mailData.ContainsKey("extra_data")) {
			mail._guildID = (mailData["extra_data"] as Hashtable)["guild_id"].ToString();
			mail._guildName = (mailData["extra_data"] as Hashtable)["guild_name"].ToString();
		}
		PopulateMailBaseAttributes(mail, mailData);
		return mail;
	}
	
	private void PopulateMailBaseAttributes(MailBase mail, Hashtable mailData) {
		// is_read, from, subject, content and create_at are required. A mail counts as read only
		// when is_read parses to exactly 1, so 0 or 2 both mean unread. A missing expired_datetime
		// leaves _expireAt unchanged.
		mail._isRead = int.Parse(mailData["is_read"].ToString()) == 1;
		mail._from = mailData["from"].ToString();
		mail._subject = mailData["subject"].ToString();
		mail._content = mailData["content"].ToString();
		mail._createAt = double.Parse(mailData["create_at"].ToString());
		if (mailData.ContainsKey("expired_datetime")) {
			mail._expireAt = double.Parse(mailData["expired_datetime"].ToString());
		}
		
		// A missing, null, empty or non-string role_id makes the mail visible to every class
		// (ItemClass.All); any other string is mapped by RoleInfo.GetItemClassFromString.
		var roleIndictor = "role_id";
		if(mailData.ContainsKey(roleIndictor)){
			var roleIdStr = mailData[roleIndictor] as string;
			
			if(string.IsNullOrEmpty(roleIdStr)){
				mail._mailClass = RoleInfo.ItemClass.All;
			} else {
				mail._mailClass = RoleInfo.GetItemClassFromString(roleIdStr);
			}		
		} else { 
			mail._mailClass = RoleInfo.ItemClass.All;
		}
	}
	
	
	
	

	
	/// <summary>
	/// System covers Gift, News and Notice; Invitation covers friend and guild invitations; All
	/// keeps every type.
	/// </summary>
	public enum MailFilter {
		System,
		Invitation,
		All
	}
	
	/// <summary>
	/// Builds a new list on each call, so callers may reorder it without touching the mailbox. A
	/// mail is kept only if its class matches the current role, it has not expired, and its type
	/// fits the filter.
	/// </summary>
	public List<MailBase> GetMailListByFilter(MailFilter filter = MailFilter.All) {
		var list = _mailboxList.FindAll((obj) => {
			if(!RoleInfo.DoesClassMatch(obj._mailClass, PlayerAccountManager.Instance.accountInfo.curRoleType)){
				return false;
			}
			
			// An _expireAt of zero or less means no expiry. Expired mails are hidden and logged,
			// not removed, so they are logged again on every call.
			if (obj._expireAt > 0) {
				DateTime expiredTime = Timer.ConvertTimestampToDatetime((long)obj._expireAt);
				if (Timer.GetRemainingTime(expiredTime) <= new TimeSpan(0)) {
					LoggerSingleton<AppLogger>.Warn("Mail: Found expired mail, filted! ID: " + obj._id + 
					               " Type: " + obj._type + " Expire At: " + obj._expireAt);
					return false;
				}
			}
			switch (filter) {
				case MailFilter.Invitation:
					return obj._type == MailBase.MailType.FriendInvitation ||
					       obj._type == MailBase.MailType.GuildInvitation;
				case MailFilter.System:
					return obj._type == MailBase.MailType.Gift ||
					       obj._type == MailBase.MailType.News ||
					       obj._type == MailBase.MailType.Notice;
				case MailFilter.All:
					return true;
				default:
					return false;
			}
		});
		// Unread mails come before read ones, and within each group a newer create_at comes first.
		// For example, unread at 200, unread at 100 and read at 300 sort in that order.
		list.Sort((MailBase x, MailBase y) => {
			if (x._isRead && !y._isRead) {
				return 1;
			}
			if (!x._isRead && y._isRead) {
				return -1;
			}
			return y._createAt.CompareTo(x._createAt);
		});
		return list;
	}
	
	public void OpenMailBox() {
		NewMailCount = 0;
	}
	
	public void CloseMailBox() {
		// Pending read ids are sent with an empty handle list. The total is then set to the local
		// list size without waiting for the reply.
		if (_readMails.Count > 0) {
			SendHandleMailCGS(new ArrayList(), null);
		}
		TotalMailCount = _mailboxList.Count;
	}
	
	public delegate void GetMailsCall(bool success);
	public void RefreshMailBox(GetMailsCall onFinished, bool isBlock = true) {
		// On success the return table is merged through AddMails without clearing, so mails
		// already held stay. On failure an OK-only error box is shown. onFinished runs in both
		// cases with the success flag.
		SydanoClient.Instance().SendBnMessage(CGSGenerator.GetMails(), bnMessage => {
			LoggerSingleton<AppLogger>.Info("[GetMail]: " + bnMessage.RecvPayload);
			bool success = bnMessage.IsMessageSuccess();
			if (success) {
				Hashtable ret = bnMessage.GetRecvReturnData();
				AddMails(ret);
			} else {
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode,
			                 UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
			}
			if (onFinished != null) {
				onFinished(success);
			}
		}, isBlock);
	}
	
	public void OpenMail(string id) {
		// Only a known id is marked read and queued; unknown ids are ignored.
		var mail = FindMailById(id);
		if (mail != null) {
			mail._isRead = true;
			_readMails.Add(id);
		}
	}
	
	/// <summary>
	/// Handles one mail by id. The overload below also sends the choose flag, giving the server an
	/// entry of the form [id, choose].
	/// </summary>
	public void HandlMailWithCallback(string id, SydanoDelegateType.void_delegate_BnMessage onFinished) {
		SendHandleMailCGS(new ArrayList() {id}, onFinished);
	}
	
	public void HandlMailWithCallback(string id, bool choose, SydanoDelegateType.void_delegate_BnMessage onFinished) {
		SendHandleMailCGS(new ArrayList() {id, choose}, onFinished);
	}
	
	/// <summary>
	/// Sends read_list and handle_list together. mailParam becomes a single nested entry of
	/// handle_list, so handle_list is either empty or holds one [id] or [id, choose] array.
	/// </summary>
	private void SendHandleMailCGS(ArrayList mailParam, SydanoDelegateType.void_delegate_BnMessage onFinished) {
		var param = new Hashtable();
		param.Add("read_list", _readMails);
		var handleArray = new ArrayList();
		if (mailParam != null && mailParam.Count > 0) {
			handleArray.Add(mailParam);
		}
		param.Add("handle_list", handleArray);
		// onHandled is combined ahead of onFinished, so account, role and item state and the local
		// mailbox are updated before the caller's callback runs. If the reply has no return data,
		// neither the read queue nor the mailbox changes.
		SydanoDelegateType.void_delegate_BnMessage onHandled = bnMessage => {
			var ret = bnMessage.GetRecvReturnData();
			if (ret != null) {
				PluginManager.Instance.TraceCurrencyEvents(ret, "mail");
				PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(ret);
				PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(ret);
				List<int> remindingItemIDs = null;
				PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(ret, ref remindingItemIDs);
				_readMails.Clear();
				if (mailParam != null && mailParam.Count > 0) {
					// The handled mail is the one named by the first entry of mailParam, and it is
					// dropped from the local list.
					var id = mailParam[0].ToString();
					var mail = FindMailById(id);
					_mailboxList.Remove(mail);
				}
			}
		};
		SydanoClient.Instance().SendBnMessage(CGSGenerator.HandleMails(param), onHandled + onFinished, true);
	}
	
	/// <summary>
	/// Clears both lists and zeroes both counts; registered listeners are kept and are not
	/// notified.
	/// </summary>
	public void ResetManager() {
		if(_mailboxList!=null){
			_mailboxList.Clear();
		}
		if(_readMails!=null){
			_readMails.Clear();
		}
		NewMailCount = 0;
		TotalMailCount = 0;
	}
}
