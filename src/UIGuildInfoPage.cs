/*
 * Drives the guild screen. It fetches the guild record through GuildManager, parses the member and
 * application tables into GuildMember and ApplyInfo lists, and shows a summary panel that can
 * switch to a member grid or an application grid. The two grids are filled from those lists with
 * pooled row items. Member and application actions call GuildManager and, on a non-null reply,
 * update the lists, rows and guild chat. Closing a sub-panel refetches through InitGuildPage,
 * which restores the summary view. A player detail popup is created on first use and hides BG and
 * Contents while it is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGuildInfoPage : UINodeDelegate
{
	public GameObject guildInfoContainer;
	public GameObject applicationContainer;
	public GameObject memberContainer;
    // 公会寄语
	public UIInput guildMessageInput;
    // 公会名称
	public UILabel guildNameLabel;
    // 成员战力
	public UILabel totalPSNumLabel;
    // 会长名称
	public UILabel guildLeaderNameLabel;
    public GameObject guildLeaderVip;
    public UILabel guildLeaderVipNumLabel;
    // 成员数量
	public UILabel guildMemberNumLabel;
    // 公会等级
	public UILabel guildRankLabel;
	public UILabel guildTapToChangeLabel;
	public UILabel guildChatLabel;
	public UIScrollView guildApplicationScrollView;
	public UIGrid guildApplicationGrid;
	public GameObject guildApplicationPrefab;

	public UIScrollView guildMemberScrollView;
	public UIGrid guildMemberGrid;
	public GameObject guildMemberPrefab;

	public GameObject applicationTip;

	/// <summary>
	/// Row pools for the two grids. Entries are created on demand and hidden, not destroyed, when
	/// the lists shrink.
	/// </summary>
	List<UIGuildMemberItem> guildMemItems = new List<UIGuildMemberItem>();
	List<UIGuildApplicationItem> guildApplyItems = new List<UIGuildApplicationItem>();
	
	/// <summary>
	/// The member row whose action buttons are shown now. Message_VisitButton uses it so only one
	/// row shows buttons at a time.
	/// </summary>
	public UIGuildMemberItem lastSelectedItem;
	/// <summary>
	/// The current player's row, set while the member grid is built.
	/// </summary>
	public UIGuildMemberItem selfItem;

	/// <summary>
	/// Parsed from the latest guild reply and edited in place by promote and kick replies. It is
	/// null until the first reply arrives.
	/// </summary>
	List<GuildMember> guildMembers;
	List<ApplyInfo> guildApplys;
	
	void Awake()
	{
    }

    UIPlayerDetail playerDetail;
	#region Override

	public override void OnOpenNode ()
	{
		base.OnOpenNode ();
		// The templates are kept inactive, so clones made from them start inactive and are
		// activated when a grid fills them.
		guildMemberPrefab.SetActive (false);
		guildApplicationPrefab.SetActive (false);
		InitGuildPage ();
		// Listens on the channel keyed by the player's guild id so the latest guild chat line
		// shows on the page.
		Singleton<UIChatManager>.Instance.RegChatMessageListener (this, PlayerAccountManager.Instance.accountInfo.guildId, OnReceiveChatMessage);
	}

	public void InitGuildPage ()
	{
		// The request is asynchronous, and a null reply leaves the page as it was.
		Singleton<GuildManager>.Instance.GetGuildInfo (returnData => {
			if (returnData != null)
			{
				UpdateGuildInfoPage (returnData);
			}
		});
	}

	public override void OnCloseNode ()
	{
		base.OnCloseNode ();
	}
	/// <summary>
	/// Plain messages show as sender:content. Messages with an online_GuildMsg extra entry show
	/// that text inside color markup. Any other extra data is ignored.
	/// </summary>
	void OnReceiveChatMessage (UIChatMessage msg)
	{
		if (msg != null) {
			if (msg.extraData == null) {
				guildChatLabel.text = msg.senderName + ":" + msg.content;
			} else {
				if (msg.extraData.Contains ("online_GuildMsg")) {
					guildChatLabel.text = "[00ff00]" + msg.extraData ["online_GuildMsg"].ToString () + "[-]";
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Rebuilds everything from a reply shaped guild → guild_info, whose members and apply_info
	/// tables are keyed by player id. Numeric fields go through ToString and double.Parse before an
	/// int or long cast, so 12 and 12.0 both parse, and fractions are truncated.
	/// </summary>
	void UpdateGuildInfoPage (System.Collections.Hashtable returnData)
	{
        // hide member and application pages, show info page.
		applicationContainer.SetActive (false);
		memberContainer.SetActive (false);
		guildInfoContainer.SetActive (true);

        Hashtable guildHT = returnData["guild"] as System.Collections.Hashtable;
        Hashtable guildSelfHT = guildHT["guild_info"] as System.Collections.Hashtable;
        // Passes the guild_info table to GuildManager before the permission checks below are made.
        Singleton<GuildManager>.Instance.UpdateGuildHT(guildSelfHT);

        guildNameLabel.text = guildSelfHT["guild_name"].ToString();
        // A missing or empty intro falls back to the localized welcome text.
        if ( guildSelfHT.ContainsKey("intro") && !string.IsNullOrEmpty(guildSelfHT["intro"].ToString()) ){
            guildMessageInput.value = guildSelfHT["intro"].ToString();
        }
        else{
            guildMessageInput.value = Localization.instance.Get("IDS_GUILD_MANAGEMENT_WELCOME");
        }
        // Without edit access, both the input and its tap hint are disabled.
        guildMessageInput.enabled = Singleton<GuildManager>.Instance.HasEditMessageAccess();
        guildTapToChangeLabel.enabled = Singleton<GuildManager>.Instance.HasEditMessageAccess();

		Hashtable guildMemberHT = guildSelfHT["members"] as System.Collections.Hashtable;
		guildMembers = new List<GuildMember> ();
		foreach (DictionaryEntry member in guildMemberHT) {
			GuildMember gMember = new GuildMember ();
			gMember.playerID = member.Key.ToString ();
			Hashtable memberValueHT = member.Value as System.Collections.Hashtable;
			gMember.psNum = (int)(double.Parse (memberValueHT ["ps"].ToString ()));
			gMember.lastLoginTime = (long)(double.Parse (memberValueHT ["last_login_time"].ToString ()));
			gMember.level = (int)(double.Parse (memberValueHT ["level"].ToString ()));
			gMember.role_id = memberValueHT ["role_id"].ToString ();
			gMember.vipNum = (int)(double.Parse (memberValueHT ["vip"].ToString ()));
			gMember.role = (int)(double.Parse (memberValueHT ["role"].ToString ()));
			gMember.isOnline = (int)(double.Parse (memberValueHT ["is_online"].ToString ()));
			gMember.playerName = memberValueHT ["nickname"].ToString ();
			guildMembers.Add (gMember);
			
		}
		// Online members come first, then higher role values. Example: for x online and y offline,
		// y.isOnline - x.isOnline = 0 - 1 = -1, so x sorts first. For two online members with
		// x.role 2 and y.role 1, 1 - 2 = -1, so role 2 leads. List.Sort does not keep the order of
		// equal entries.
		guildMembers.Sort ((x, y) => {
			if (x.isOnline == y.isOnline) {
				return y.role - x.role;
			} else {
				return y.isOnline - x.isOnline;
			}
		});

		guildApplys = new List<ApplyInfo> ();
		Hashtable guildApplysHT = guildSelfHT ["apply_info"] as System.Collections.Hashtable;
		foreach (DictionaryEntry member in guildApplysHT) {
			ApplyInfo app = new ApplyInfo ();
			app.playerID = member.Key.ToString ();
			Hashtable memberValueHT = member.Value as System.Collections.Hashtable;
			app.psNum = (int)(double.Parse (memberValueHT ["ps"].ToString ()));
			app.applyTime = (long)(double.Parse (memberValueHT ["apply_time"].ToString ()));
			app.level = (int)(double.Parse (memberValueHT ["level"].ToString ()));
			app.role_id = memberValueHT ["role_id"].ToString ();
			app.vipNum = (int)(double.Parse (memberValueHT ["vip"].ToString ()));
			app.playerName = memberValueHT ["nickname"].ToString ();
			guildApplys.Add (app);
			
		}
      
        // Shows the current member count against max_size through the localized format.
        guildMemberNumLabel.text = string.Format(Localization.instance.Get("IDS_GUILD_MANAGEMENT_MEMBERS"), guildMembers.Count.ToString(), guildSelfHT["max_size"].ToString());

		totalPSNumLabel.text = guildSelfHT ["ps"].ToString ();
		guildLeaderNameLabel.text = string.Format(Localization.instance.Get("IDS_GUILD_MANAGEMENT_LEADER"), guildSelfHT ["owner_nickname"].ToString());
		guildRankLabel.text = string.Format(Localization.instance.Get("IDS_GUILD_MANAGEMENT_RANK"), guildSelfHT ["rank"].ToString());
        int vip = (int)(double.Parse(guildSelfHT["owner_vip"].ToString()));
        guildLeaderVipNumLabel.text = string.Format(Localization.instance.Get("IDS_VIP"), vip.ToString());
        // The leader's VIP badge is hidden at VIP 0.
        guildLeaderVip.SetActive(vip != 0);
		// The tip shows when at least one application is pending.
		applicationTip.SetActive(guildApplys.Count > 0);
	}

	/// <summary>
	/// Syncs the pooled rows with guildApplys. Row i shows entry i, missing rows are cloned from
	/// the template, and leftover rows are hidden. Example: 3 applications with 5 pooled rows
	/// update rows 0–2 and hide rows 3 and 4. Reposition then lays out the grid, and ResetPosition
	/// resets the scroll view.
	/// </summary>
	void UpdateApplicationGrid ()
	{
		for (int i = 0; i < guildApplys.Count; ++i) {
			UIGuildApplicationItem item = null;
			if (i < guildApplyItems.Count) {
				item = guildApplyItems [i];
			}
			else {
				GameObject itemGo = NGUITools.AddChild (guildApplicationGrid.gameObject, guildApplicationPrefab);
				item = itemGo.GetComponent <UIGuildApplicationItem> ();
				guildApplyItems.Add (item);
			}
			item.gameObject.SetActive (true);
			item.UpdateContent (guildApplys [i]);
		}
		for (int i = guildApplys.Count; i < guildApplyItems.Count; ++i) {
			guildApplyItems [i].gameObject.SetActive (false);
		}
		
		guildApplicationGrid.Reposition ();
        guildApplicationScrollView.ResetPosition();
	}

	/// <summary>
	/// Uses the same pooling as UpdateApplicationGrid, fed from guildMembers. Each row's
	/// UpdateContent also collapses its action buttons.
	/// </summary>
	void UpdateMemberGrid ()
	{
		for (int i = 0; i < guildMembers.Count; ++i) {
			UIGuildMemberItem item = null;
			if (i < guildMemItems.Count) {
				item = guildMemItems [i];
			}
			else {
				GameObject itemGo = NGUITools.AddChild (guildMemberGrid.gameObject, guildMemberPrefab);
				item = itemGo.GetComponent <UIGuildMemberItem> ();
				guildMemItems.Add (item);
			}
			item.gameObject.SetActive (true);
			item.UpdateContent (guildMembers [i]);
			// Records which row belongs to the current player.
			if (guildMembers [i].playerID == PlayerAccountManager.Instance.accountInfo.curPlayerID) {
				selfItem = item;
			}
		}
		for (int i = guildMembers.Count; i < guildMemItems.Count; ++i) {
			guildMemItems [i].gameObject.SetActive (false);
		}
		
		guildMemberGrid.Reposition ();
        guildMemberScrollView.ResetPosition();
	}

	public void EditGuildMessage ()
	{
	}

	/// <summary>
	/// Sends the input's current text, and the reply is not used.
	/// </summary>
	public void SubmitGuildMessage ()
	{
		Singleton<GuildManager>.Instance.EditGuildMessage (guildMessageInput.value, (returnData) => {
		});
	}

	void Message_Close ()
	{
		UIManager.Instance.OpenTownhudUINode ("UIGuildInfo");
	}

	void Message_CloseApplication ()
	{
		// Refetching rebuilds the lists and switches back to the summary container.
		InitGuildPage ();
	}

	void Message_CloseMember ()
	{
		// Drops the selected row before refetching.
		lastSelectedItem = null;
		InitGuildPage ();
	}

	void Message_ChatButton ()
	{
		UIManager.Instance.OpenUINode ("UIChat", PlayerAccountManager.Instance.accountInfo.guildName);
	}

	void Message_ApplicationsButton ()
	{
		applicationContainer.SetActive (true);
		guildInfoContainer.SetActive (false);
		// Reject-all can be clicked only with approve rights.
		rejectAllButton.isEnabled = Singleton<GuildManager>.Instance.HasApproveApplyAccess ();
		UpdateApplicationGrid ();
	}

	void Message_MemberButton ()
	{
		memberContainer.SetActive (true);
		guildInfoContainer.SetActive (false);
		UpdateMemberGrid ();
	}

	void Message_RejectAllButton ()
	{
		// On success, clears the local list and re-syncs, which hides every application row.
		Singleton<GuildManager>.Instance.RejectAllApply (returnData => {
			if (returnData != null) {
				guildApplys.Clear ();
				UpdateApplicationGrid ();
			}
		});
	}

	void Message_RejectButton (GameObject go)
	{
		// The button sits directly under its application row, so the row component is on the
		// parent.
		UIGuildApplicationItem appitem = go.transform.parent.GetComponent <UIGuildApplicationItem> ();
		Singleton<GuildManager>.Instance.ManageGuildApply (appitem.appinfo.playerID, false, returnData => {
			if (returnData != null) {
				// The row is hidden and the grid laid out again, and the page is not refetched.
				appitem.gameObject.SetActive (false);
				guildApplicationGrid.Reposition ();
			}
		});
	}

	void Message_ApproveButton (GameObject go)
	{
		UIGuildApplicationItem appitem = go.transform.parent.GetComponent <UIGuildApplicationItem> ();
		Singleton<GuildManager>.Instance.ManageGuildApply (appitem.appinfo.playerID, true, returnData => {
			if (returnData != null) {
				appitem.gameObject.SetActive (false);
    			guildApplicationGrid.Reposition ();
				// After approval, the new member is announced in guild chat.
				Singleton<UIChatManager>.Instance.SendGuildNewMember(PlayerAccountManager.Instance.accountInfo.guildName,appitem.appinfo.playerID,appitem.appinfo.playerName);
			}
		});
	}

	/// <summary>
	/// Shows this row's action buttons for the viewer's role, the member's role and whether the row
	/// is the viewer's own, then collapses the previously selected row. Clicking the same row again
	/// only refreshes its buttons.
	/// </summary>
	void Message_VisitButton (GameObject go)
	{
		UIGuildMemberItem mem = go.transform.parent.gameObject.GetComponent <UIGuildMemberItem> ();
		mem.UpdateBtn (Singleton<GuildManager>.Instance.role, mem.guildmember.role, PlayerAccountManager.Instance.accountInfo.curPlayerID == mem.guildmember.playerID);
		if (lastSelectedItem != mem) {
			if (lastSelectedItem != null) {
				lastSelectedItem.ResetBtn ();
			}
			lastSelectedItem = mem;
		}
	}

	void Message_QuitButton ()
	{
		// A leader may leave only when alone in the guild. Otherwise an OK-only notice is shown
		// instead.
		if (Singleton<GuildManager>.Instance.role != (int)EW_CONST.Guild_role.ROLE_GUILD_LEADER||guildMembers.Count==1) {
			string warning = Localization.instance.Get ("IDS_GUILD_MANAGEMENT_QUIT_WARNING");
			UIMessageBoxManager.Instance.ShowMessageBox (warning, string.Empty, MB_TYPE.MB_OKCANCEL, buttonID => {
				if (buttonID == ID_BUTTON.ID_OK) {
					Singleton<GuildManager>.Instance.LeaveGuild (returndata => {
						if (returndata != null) {
							// After the server confirms, the departure is announced and the cached
							// guild id and name are cleared before returning to the town HUD.
							Singleton<UIChatManager>.Instance.SendGuildLeaveMember(PlayerAccountManager.Instance.accountInfo.guildName,PlayerAccountManager.Instance.accountInfo.curPlayerID,PlayerAccountManager.Instance.accountInfo.nickName);
							PlayerAccountManager.Instance.accountInfo.guildId = string.Empty;
							PlayerAccountManager.Instance.accountInfo.guildName = string.Empty;
							Message_Close ();
						}
					});
				}
			});
		} else {
			string msg = Localization.instance.Get ("IDS_GUILD_MANAGEMENT_LEADER_IF_QUIT");
			UIMessageBoxManager.Instance.ShowMessageBox (msg, string.Empty, MB_TYPE.MB_OK);
		}
	}

	/// <summary>
	/// The GameObject passed in carries UIGuildMemberItem itself, unlike the Visit button, whose
	/// parent carries it.
	/// </summary>
	public void DemoteMember (GameObject obj)
	{
		UIGuildMemberItem memItem = obj.GetComponent <UIGuildMemberItem> ();
		Singleton<GuildManager>.Instance.ChangeGuildMemberRole (memItem.guildmember.playerID, false, returnData => {
			if (returnData != null) {
				// Only this member's entry in the returned members table is read to update its
				// role and row.
				Hashtable guildMemberHT = returnData ["members"] as System.Collections.Hashtable;
				foreach (DictionaryEntry member in guildMemberHT) {
					if (member.Key.ToString () == memItem.guildmember.playerID) {
						Hashtable memberValueHT = member.Value as System.Collections.Hashtable;
						memItem.guildmember.role = (int)(double.Parse (memberValueHT ["role"].ToString ()));
						memItem.UpdateContent (memItem.guildmember);
					}
				}
                // The chat text is built after the update, so it names the new position.
                string text = string.Format(Localization.instance.Get("IDS_GUILD_LV_DOWN"), PlayerAccountManager.Instance.accountInfo.nickName, memItem.guildmember.playerName, memItem.GetMemberPositonString( memItem.guildmember.role));
				Singleton<UIChatManager>.Instance.SendGuildRoleChange (PlayerAccountManager.Instance.accountInfo.guildName, 
					memItem.guildmember.playerID, memItem.guildmember.playerName, text);
			}
		});
	}
	
	public void PromoteMember (GameObject obj)
	{
		UIGuildMemberItem memItem = obj.GetComponent <UIGuildMemberItem> ();
		// Promoting an officer asks for confirmation first, and other promotions go straight to
		// the server.
		if (memItem.guildmember.role == (int)EW_CONST.Guild_role.ROLE_GUILD_OFFICER) {
			string warning = string.Format (Localization.instance.Get ("IDS_GUILD_PROMOTION_TO_LEADER"), memItem.guildmember.playerName);
			UIMessageBoxManager.Instance.ShowMessageBox (warning, string.Empty, MB_TYPE.MB_OKCANCEL, buttonID => {
				if (buttonID == ID_BUTTON.ID_OK) {
					Singleton<GuildManager>.Instance.ChangeGuildMemberRole (memItem.guildmember.playerID, true, returnData => {
						if (returnData != null) {
							PromoteCallBack (memItem, returnData);
						}
					});
				}
			});
		} else {
			Singleton<GuildManager>.Instance.ChangeGuildMemberRole (memItem.guildmember.playerID, true, returnData => {
				if (returnData != null) {
					PromoteCallBack (memItem, returnData);				}
			});
		}
	}
	
	/// <summary>
	/// Copies every returned role into guildMembers and copies the current player's role into
	/// GuildManager.role, so a change to the viewer's own rank is kept too. UpdateMemberGrid then
	/// redraws each row, which also recomputes Visit access from the new roles.
	/// </summary>
	public void PromoteCallBack (UIGuildMemberItem memItem, System.Collections.Hashtable returnData)
	{
		Hashtable guildMemberHT = returnData ["members"] as System.Collections.Hashtable;
		foreach (DictionaryEntry member in guildMemberHT) {
			Hashtable memberValueHT = member.Value as System.Collections.Hashtable;
			for (int i=0;i<guildMembers.Count;i++) {
				if (guildMembers [i].playerID == member.Key.ToString ()) {
					guildMembers [i].role = (int)(double.Parse (memberValueHT ["role"].ToString ()));
				}
				
			}
			if (member.Key.ToString () == PlayerAccountManager.Instance.accountInfo.curPlayerID) {
				Hashtable memberValueHT1 = member.Value as System.Collections.Hashtable;
				Singleton<GuildManager>.Instance.role = (int)(double.Parse (memberValueHT1 ["role"].ToString ()));
			}
			
		}
		UpdateMemberGrid ();
		string text = string.Empty;

		// memItem.guildmember is the guildMembers object the row was filled with, so this reads
		// the role just copied. A role other than officer or leader leaves text empty, and the
		// empty text is still sent.
		switch (memItem.guildmember.role) {
		case (int)EW_CONST.Guild_role.ROLE_GUILD_OFFICER:
      text = string.Format(Localization.instance.Get("IDS_GUILD_LV_UP"), PlayerAccountManager.Instance.accountInfo.nickName, memItem.guildmember.playerName, memItem.GetMemberPositonString(memItem.guildmember.role));
			break;
		case (int)EW_CONST.Guild_role.ROLE_GUILD_LEADER:
			text = string.Format (Localization.instance.Get ("IDS_GUILD_MANAGEMENT_LEADER_TRANSFER"), PlayerAccountManager.Instance.accountInfo.nickName, memItem.guildmember.playerName);
			break;
		}
		Singleton<UIChatManager>.Instance.SendGuildRoleChange (PlayerAccountManager.Instance.accountInfo.guildName, 
			memItem.guildmember.playerID, memItem.guildmember.playerName, text);
	}
	
	public void KickMember (GameObject obj)
	{
		UIGuildMemberItem memItem = obj.GetComponent <UIGuildMemberItem> ();
		// Announces the departure before removing the member locally and re-syncing the grid.
		Singleton<GuildManager>.Instance.KickGuildMemberRole (memItem.guildmember.playerID, returnData => {
			if (returnData != null) {
				Singleton<UIChatManager>.Instance.SendGuildLeaveMember(PlayerAccountManager.Instance.accountInfo.guildName,memItem.guildmember.playerID,memItem.guildmember.playerName);
				for (int i=0;i<guildMembers.Count;i++) {
					if (guildMembers [i].playerID == memItem.guildmember.playerID) {
						guildMembers.RemoveAt (i);
					}
					
				}
				UpdateMemberGrid ();
			}
		});
	}
	
	/// <summary>
	/// Opens the detail popup for a member or applicant row. The GameObject passed in must carry
	/// one of those components, and if both are present the application item wins.
	/// </summary>
	public void ClickPlayerItem (GameObject obj)
	{
		// Created lazily under this page and reused afterwards.
		if (playerDetail == null)
		{
			playerDetail = UIPlayerDetail.CreateInstance(this.transform);
		}
		
		string playerId = string.Empty;
		
		UIGuildMemberItem memitem = obj.GetComponent<UIGuildMemberItem>();
		
		if (memitem != null)
		{
			playerId = memitem.guildmember.playerID;
		}

		UIGuildApplicationItem appitem = obj.GetComponent <UIGuildApplicationItem> ();
		if (appitem != null) {
			playerId =appitem.appinfo.playerID;
		}

		if (string.IsNullOrEmpty(playerId))
		{
			return;
		}
		
		SydanoClient.Instance().SendBnMessage(CGSGenerator.GetPlayerDetail(playerId),
		                                                 delegate(BnMessage bnMessage) {
			
			// Non-null return data opens the popup and hides this page's background and contents
			// until ClosePlayerDetail restores them. Otherwise the error code is shown and the
			// popup is closed.
			Hashtable attackerData = bnMessage.GetRecvReturnData();
			
			if (attackerData != null) 
			{
				playerDetail.OpenNode(playerId, attackerData, ClosePlayerDetail);
                BG.SetActive(false);
                Contents.SetActive(false);
			}
			else 
			{
				int errorCode = bnMessage.ErrorCode;
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null);
				playerDetail.CloseNode();
			}
			
		}, true);
	}

    /// <summary>
    /// Callback given to the popup that undoes the hiding done when it opened.
    /// </summary>
    public void ClosePlayerDetail()
    {
        BG.SetActive(true);
        Contents.SetActive(true);
    }
    public UIButton rejectAllButton;

    public GameObject BG;
    public GameObject Contents;
}
/// <summary>
/// One member parsed from a members entry. Higher role values sort first and outrank lower ones in
/// UIGuildMemberItem, and isOnline is 1 when the member is online.
/// </summary>
public class GuildMember
{
	public string playerID;
	public string playerName;
	public int psNum;
	public long lastLoginTime;
	public int level;
	public string role_id;
	public int vipNum;
	public int role;//对公会中地位
	public int isOnline;
}

/// <summary>
/// One pending application parsed from an apply_info entry, keyed by the applicant's player id.
/// </summary>
public class ApplyInfo
{
	public string playerID;
	public string playerName;
	public long applyTime;
	public int vipNum;
	public int level;
	public string role_id;
	public int psNum;
}
