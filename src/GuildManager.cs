/*
 * Keeps the local player's guild state and sends guild requests to the server. UpdateGuildHT fills
 * the cached guild table, the account's guild id and name, the member set, the player's own role
 * and the size counts. The access checks, IsFull, CanInvite and isGuildMember read that cached
 * state, so they reflect only the last update. Each request method sends a CGSGenerator message
 * through SydanoClient. On success it passes the payload's "return_data" to the caller's callback;
 * on failure it hands the error code to ProcessGuildCGSError. Guarded requests are skipped without
 * any callback when the player has no guild or lacks the role.
 */
using System.Collections;
using System.Collections.Generic;
using static SydanoCore;
public class GuildManager : Singleton<GuildManager>
{
	
	/// <summary>
	/// Role codes as they appear in a member's "role" field; the role field holds one of these as a
	/// plain int, and its starting value 0 matches none of them.
	/// </summary>
	public enum GuildAccess
	{
		ROLE_GUILD_OWNER	 = 9,
		ROLE_GUILD_MANAGER  = 8,
		ROLE_GUILD_MEMBER   = 7
	}
	private class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("GuildManager");
		}
	}
	public int createPSRequired       = 1000;
	public int createRoleLevelRequired= 10;
	public int createSCCost           = 5000;
	/// <summary>
	/// 3 * 24 * 3600 = 259200, the number of seconds in three days.
	/// </summary>
	public long applyExistTime		= 3 * 24 * 3600;

	/// <summary>
	/// Last table accepted by UpdateGuildHT; stays null until a table carrying both "guild_id" and
	/// "guild_name" arrives.
	/// </summary>
	public Hashtable guildInfo = null;
	/// <summary>
	/// Set only when UpdateGuildHT finds the current player among the members; otherwise it keeps
	/// its previous value, including after the player leaves a guild.
	/// </summary>
	public int role = 0;
    /// <summary>
    /// Both counts come from UpdateGuildHT and are 0 before it runs, so IsFull is true (0 &gt;= 0)
    /// and CanInvite is false until then.
    /// </summary>
    public int curSize;
    public int maxSize;

	/// <summary>
	/// Rebuilt in full by UpdateApplys and searched by GetApplyTime.
	/// </summary>
	public List<ApplyMsg> applyList = new List<ApplyMsg>();

	/// <summary>
	/// Player ids from the last UpdateGuildHT, cleared and refilled on every update.
	/// </summary>
	private HashSet<string> guildMems = new HashSet<string>();
	/// <summary>
	/// Determines wheather or not the player has a guild
	/// </summary>
	/// <returns>[<c>true</c>, player has guild] [<c>false</c>, player has no guild]</returns>
	public bool IsHaveGuild()
	{
		// Both the id and the name must be non-empty. ProcessGuildCGSError empties both for one
		// error code, which makes every guarded request below a no-op.
		return !string.IsNullOrEmpty(PlayerAccountManager.Instance.accountInfo.guildId)
            && !string.IsNullOrEmpty(PlayerAccountManager.Instance.accountInfo.guildName);
	}

	public bool HasInviteAccess()
	{
		// Only owner (9) and manager (8) pass; member (7) and the unset 0 fail. The other three
		// Has...Access checks admit exactly the same two roles.
		return role == (int)GuildAccess.ROLE_GUILD_OWNER || role == (int)GuildAccess.ROLE_GUILD_MANAGER;
	}

	public bool HasApproveApplyAccess()
	{
		return role == (int)GuildAccess.ROLE_GUILD_OWNER || role == (int)GuildAccess.ROLE_GUILD_MANAGER;
	}

	public bool HasKickAccess()
	{
		return role == (int)GuildAccess.ROLE_GUILD_OWNER || role == (int)GuildAccess.ROLE_GUILD_MANAGER;
	}

	public bool HasEditMessageAccess()
	{
		return role == (int)GuildAccess.ROLE_GUILD_OWNER || role == (int)GuildAccess.ROLE_GUILD_MANAGER;
	}

    public bool IsFull()
    {
        // For example, curSize 30 and maxSize 30 gives true; a curSize above maxSize also counts
        // as full.
        return curSize >= maxSize;
    }

	/// <summary>
	/// Determines whether this instance can invite a player as a guild member
	/// </summary>
	/// <returns>[<c>true</c>, can invite] [<c>false</c>, can not invite]</returns>
	public bool CanInvite()
	{
		return IsHaveGuild() && HasInviteAccess() && !IsFull();
	}
	
	public bool isGuildMember(string playerID)
	{
		// After the account's guild id or name is cleared, this returns false even though
		// guildMems may still hold the old ids.
		if(!IsHaveGuild())
			return false;
		return guildMems.Contains(playerID);
	}

	/// <summary>
	/// Check the API result for verification purpose.
	/// </summary>
	public void CheckGuild(Hashtable extraData)
	{
		// Acts only when the result carries a guild id that differs from the cached one. It
		// updates the id alone, not the name, members or role, and joins the guild chat room
		// unless already in it.
		if(extraData.ContainsKey("guild_id") 
			&& PlayerAccountManager.Instance.accountInfo.guildId != extraData["guild_id"].ToString() )
		{
			PlayerAccountManager.Instance.accountInfo.guildId = extraData["guild_id"].ToString();

			if(!UIChatManager.Instance.IsInRoom(PlayerAccountManager.Instance.accountInfo.guildId))
			{
				UIChatManager.Instance.JoinGuildRoom(false);
			}
		}
	}
	
	public void UpdateGuildHT(Hashtable returnData)
	{
		// A table missing either key is ignored, leaving every cached value unchanged.
		if(!returnData.ContainsKey("guild_id") || !returnData.ContainsKey("guild_name"))
			return;
		
		guildInfo = returnData;
		PlayerAccountManager.Instance.accountInfo.guildId = guildInfo["guild_id"].ToString();
		PlayerAccountManager.Instance.accountInfo.guildName = guildInfo["guild_name"].ToString();

		// Expects "members" to be a table keyed by player id, with each value a table holding a
		// "role" entry.
		Hashtable memsInfo = guildInfo["members"] as Hashtable;
		guildMems.Clear();
		foreach(System.Collections.DictionaryEntry mem in memsInfo)
		{
			string pid = mem.Key.ToString();
			if(pid == PlayerAccountManager.Instance.accountInfo.curPlayerID)
			{
				Hashtable memInfo = mem.Value as Hashtable;
				// Numbers arrive in a form whose text parses as a double, so they are parsed that
				// way and truncated: "8" or "8.0" both give 8.
				role = (int)double.Parse(memInfo["role"].ToString());
			}
			guildMems.Add(pid);
		}
        // Counts every member, the current player included.
        curSize = memsInfo.Count;
        maxSize = (int)double.Parse(guildInfo["max_size"].ToString());
	}

	public void UpdateApplys(Hashtable applyHt)
	{
		// Keys are guild ids and values are application times, parsed as double and truncated to
		// int. The list is replaced wholesale, so guilds absent from applyHt drop out.
		applyList.Clear();
		foreach (System.Collections.DictionaryEntry guildHt in applyHt)
		{
			ApplyMsg msgOne = new ApplyMsg();
			msgOne.guildID = guildHt.Key.ToString();
			msgOne.applyTime = (int)double.Parse(guildHt.Value.ToString());
			applyList.Add(msgOne);
		}
	}

	/// <summary>
	/// Linear search returning the first match; -1 means no pending application to that guild.
	/// </summary>
	public long GetApplyTime(string guildID)
	{
		for (int i = 0; i < applyList.Count; i++)
		{
			if (applyList[i].guildID == guildID)
			{
				return applyList[i].applyTime;
			}
		}
		return -1L;
	}

	/// <summary>
	/// The reply is only handed to callBack; no cached guild state is changed here, so the caller
	/// must apply it, for example through UpdateGuildHT.
	/// </summary>
	public void CreatGuild(string guildName, string guildIntro, System.Action<Hashtable> callBack = null)
	{
		// Shared request pattern: on success "return_data" goes to callBack, which may be null; on
		// failure only the error box is shown and callBack is not called.
		SydanoClient.Instance().SendBnMessage(CGSGenerator.CreateGuild(guildName, guildIntro), (BnMessage bnMessage) =>
		{
		    Hashtable returnData = null;
			if (bnMessage.IsMessageSuccess())
			{
				Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
				returnData = msgReceived["return_data"] as Hashtable;
			    if (callBack != null)
			        callBack(returnData);
			}
			else
			{
				ProcessGuildCGSError(bnMessage.ErrorCode);
			}
		});
	}

    public void GetRecommendationGuilds(int page, System.Action<Hashtable> callBack)
    {
		SydanoClient.Instance().SendBnMessage(CGSGenerator.GetRecommendGuilds(page), (BnMessage bnMessage) =>
		{
			Hashtable returnData = null;
			if (bnMessage.IsMessageSuccess())
			{
				Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
				returnData = msgReceived["return_data"] as Hashtable;
				if (callBack != null)
					callBack(returnData);
			}
			else
			{
				ProcessGuildCGSError(bnMessage.ErrorCode);
			}
		});
    }

	public void SearchGuild(string guildName, System.Action<ArrayList> callBack)
	{
		SydanoClient.Instance().SendBnMessage(CGSGenerator.SearchGuild(guildName), (BnMessage bnMessage) =>
        {
            ArrayList returnData = null;
            if (bnMessage.IsMessageSuccess())
            {
                Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                // Search results are read as an ArrayList; if the server sends another type,
                // callBack receives null.
                returnData = msgReceived["return_data"] as ArrayList;
                if (callBack != null)
                    callBack(returnData);
            }
            else
            {
                ProcessGuildCGSError(bnMessage.ErrorCode);
            }
        });
	}

	public void GetGuildInfo( System.Action<Hashtable> callBack )
	{
		// Without a guild nothing is sent and callBack never runs, so a caller waiting on it gets
		// no signal.
		if(IsHaveGuild())
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.GetGuildInfo(), (BnMessage bnMessage) =>
			{
				Hashtable returnData = null;
				if (bnMessage.IsMessageSuccess())
				{
					Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
					returnData = msgReceived["return_data"] as Hashtable;
					if (callBack != null)
					    callBack(returnData);
				}
				else
				{
					ProcessGuildCGSError(bnMessage.ErrorCode);
				}
			});
		}
	}
	
	public void ApplyGuild( string guildID, System.Action<Hashtable> callBack )
	{
		SydanoClient.Instance().SendBnMessage(CGSGenerator.ApplyGuild(guildID), (BnMessage bnMessage) =>
        {
            Hashtable returnData = null;
            if (bnMessage.IsMessageSuccess())
            {
                Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                returnData = msgReceived["return_data"] as Hashtable;
                if (callBack != null)
                    callBack(returnData);
            }
            else
            {
                ProcessGuildCGSError(bnMessage.ErrorCode);
            }
        });
	}
	
	public void LeaveGuild( System.Action<Hashtable>  callBack)
	{
		// Success does not clear the cached guild id, name or members here; that is left to the
		// callback's handling.
		if(IsHaveGuild())
		{
			SydanoClient.Instance().SendBnMessage(CGSGenerator.LeaveGuild(), (BnMessage bnMessage) =>
			{
				Hashtable returnData = null;
				if (bnMessage.IsMessageSuccess())
				{
					Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
					returnData = msgReceived["return_data"] as Hashtable;
					if (callBack != null)
					    callBack(returnData);
				}
				else
				{
					ProcessGuildCGSError(bnMessage.ErrorCode);
				}
			});
		}
	}

	public void InviteGuild(string playerID, System.Action<Hashtable> callBack)
	{
        // Unlike CanInvite, this does not check IsFull; a full guild still sends the request.
        if (IsHaveGuild() && HasInviteAccess())
		{
            SydanoClient.Instance().SendBnMessage(CGSGenerator.InviteGuild(playerID), (BnMessage bnMessage) =>
            {
                Hashtable returnData = null;
                if (bnMessage.IsMessageSuccess())
                {
                    Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                    returnData = msgReceived["return_data"] as Hashtable;
                    if (callBack != null)
                        callBack(returnData);
                }
                else
                {
                    ProcessGuildCGSError(bnMessage.ErrorCode);
                }
            });
		}
	}
	
    public void ManageGuildApply(string applyplayerID, bool isapprove, System.Action<Hashtable> callBack)
	{
		if(IsHaveGuild() && HasApproveApplyAccess())
		{
            // The third argument false makes this a single-applicant decision; RejectAllApply uses
            // the same generator with true.
            SydanoClient.Instance().SendBnMessage(CGSGenerator.ManageGuildApply(applyplayerID, isapprove, false), (BnMessage bnMessage) =>
            {
                Hashtable returnData = null;
                if (bnMessage.IsMessageSuccess())
                {
                    Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                    returnData = msgReceived["return_data"] as Hashtable;
                    if (callBack != null)
                        callBack(returnData);
                }
                else
                {
                    ProcessGuildCGSError(bnMessage.ErrorCode);
                }
            });
		}
    }

    public void RejectAllApply(System.Action<Hashtable> callBack)
    {
        if (IsHaveGuild() && HasApproveApplyAccess())
        {
            // An empty player id, false for approve and true as the third flag form the reject-all
            // request.
            SydanoClient.Instance().SendBnMessage(CGSGenerator.ManageGuildApply(string.Empty,false,true), (BnMessage bnMessage) =>
            {
                Hashtable returnData = null;
                if (bnMessage.IsMessageSuccess())
                {
                    Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                    returnData = msgReceived["return_data"] as Hashtable;
                    if (callBack != null)
                        callBack(returnData);
                }
                else
                {
                    ProcessGuildCGSError(bnMessage.ErrorCode);
                }
            });
        }
    }

    public void ChangeGuildMemberRole(string memberId, bool isPromote, System.Action<Hashtable> callBack)
	{ 
		// Only guild membership is checked locally; whether the player may promote or demote is
		// left to the server.
		if(IsHaveGuild())
		{
            SydanoClient.Instance().SendBnMessage(CGSGenerator.ChangeGuildMemberRole(memberId, isPromote), (BnMessage bnMessage) =>
            {
                Hashtable returnData = null;
                if (bnMessage.IsMessageSuccess())
                {
                    Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                    returnData = msgReceived["return_data"] as Hashtable;
                    if (callBack != null)
                        callBack(returnData);
                }
                else
                {
                    ProcessGuildCGSError(bnMessage.ErrorCode);
                }
            });
		}
	}

    public void KickGuildMemberRole(string kickId, System.Action<Hashtable> callBack)
	{ 
		if(IsHaveGuild() && HasKickAccess())
		{	
            SydanoClient.Instance().SendBnMessage(CGSGenerator.KickGuildMember(kickId), (BnMessage bnMessage) =>
            {
                Hashtable returnData = null;
                if (bnMessage.IsMessageSuccess())
                {
                    Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                    returnData = msgReceived["return_data"] as Hashtable;
                    if (callBack != null)
                        callBack(returnData);
                }
                else
                {
                    ProcessGuildCGSError(bnMessage.ErrorCode);
                }
            });
		}
	}

    public void EditGuildMessage(string msg,  System.Action<Hashtable> callBack)
	{
		// Gated by HasKickAccess, which admits the same owner and manager roles as
		// HasEditMessageAccess.
		if(IsHaveGuild() && HasKickAccess())
		{	
            SydanoClient.Instance().SendBnMessage(CGSGenerator.EditGuildMessege(msg), (BnMessage bnMessage) =>
            {
                Hashtable returnData = null;
                if (bnMessage.IsMessageSuccess())
                {
                    Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                    returnData = msgReceived["return_data"] as Hashtable;
                    if (callBack != null)
                        callBack(returnData);
                }
                else
                {
                    ProcessGuildCGSError(bnMessage.ErrorCode);
                }
            });
		}
	}

	/// <summary>
	/// Reuses the guild-info request to learn the guild just joined. It walks return_data, then
	/// "guild", then "guild_info", checking each level for null. Only a non-empty id and name lead
	/// to caching the guild, joining its chat room and announcing the player as a new member. A
	/// failed reply shows no error box.
	/// </summary>
	public void AcceptInviteGuild(){
		SydanoClient.Instance().SendBnMessage(CGSGenerator.GetGuildInfo(), (BnMessage bnMessage) =>
            {
                if (bnMessage.IsMessageSuccess())
                {
                    Hashtable msgReceived = bnMessage.GetRecvPayloadHash();
                    Hashtable returnData = msgReceived["return_data"] as Hashtable;
                    if (returnData != null) {
                        Hashtable guildData = null;
                        // This local shadows the guildInfo field; UpdateGuildHT then stores it
                        // into the field.
                        Hashtable guildInfo = null;
                        if (returnData.ContainsKey("guild")) {
                            guildData = returnData["guild"] as Hashtable;
                        }
                        if (guildData != null && guildData.ContainsKey("guild_info")) {
                            guildInfo = guildData["guild_info"] as Hashtable;
                        }
                        if (guildInfo != null &&guildInfo.ContainsKey("guild_id") && !string.IsNullOrEmpty(guildInfo["guild_id"].ToString())
                            && guildInfo.ContainsKey("guild_name") && !string.IsNullOrEmpty(guildInfo["guild_name"].ToString())) {
                            GuildManager.Instance.UpdateGuildHT(guildInfo);
                            UIChatManager.Instance.JoinGuildRoom(true);
                            UIChatManager.Instance.SendGuildNewMember(PlayerAccountManager.Instance.accountInfo.guildName,PlayerAccountManager.Instance.accountInfo.curPlayerID,PlayerAccountManager.Instance.accountInfo.nickName);
                        }
                    }

                }
            });
	}

    private void ProcessGuildCGSError(int errorCode)
    {
        // For error 1261 the cached guild id and name are emptied, so IsHaveGuild turns false
        // before the error box appears.
        if (errorCode == 1261)
        {
            PlayerAccountManager.Instance.accountInfo.guildId = string.Empty;
            PlayerAccountManager.Instance.accountInfo.guildName = string.Empty;
        }
        
        // The box has only an OK button, and its handler does nothing further.
        UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null,delegate(ID_BUTTON buttonID)
		{
			return;
		});
    }
}
