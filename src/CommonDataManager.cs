/*
 * Holds PvP state refreshed from the game server. OpenUIPvPIntro clears the player's own entry,
 * sets a flag and calls RefreshPVPInfo, which sends a matchmaking refresh request with the current
 * role's tournament id (null when the role has no PvP config). On success the response handler
 * updates the role and its PvP config, rebuilds the opponent list, the player's own ranking and
 * the next refresh time, raises a UI update event, and opens the PvP intro screen only when the
 * flag was set. A failure shows an error box instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonDataManager : Singleton<CommonDataManager>
{
    //New Data
    public List<CommonData.PvPPlayerInfo> curPvPPlayerList = new List<CommonData.PvPPlayerInfo>();
    public long PvPSeasonEndTimestamp;
    public CommonData.PvPPlayerInfo mySelfPvPInfo;
    public CommonData.PvPPlayerInfo pvpPlayerInfo;

    private void ParsePvPMatchList(Hashtable table)
    {
        // The list is replaced rather than appended to, and a response without "players" leaves it
        // empty.
        curPvPPlayerList.Clear();

        if (table.ContainsKey("players"))
        {
            ArrayList playerList = table["players"] as ArrayList;
            for (int i = 0; i < playerList.Count; i++)
            {
                Hashtable tbData = playerList[i] as Hashtable;
                CommonData.PvPPlayerInfo info = CommonData.PvPPlayerInfo.ParseOne(tbData);
                if (info != null)
                {
                    curPvPPlayerList.Add(info);
                }
            }
        }

    }

    /// <summary>
    /// Combines account values with the score and rank from rank_info; if rank_info is absent,
    /// mySelfPvPInfo keeps its earlier value, which is null right after OpenUIPvPIntro.
    /// </summary>
    private void ParseMyPvPInfo(Hashtable table)
    {
        if (table.ContainsKey("rank_info"))
        {
            Hashtable data = table["rank_info"] as Hashtable;
            AccountInfo info = PlayerAccountManager.Instance.accountInfo;
            CommonData.PvPPlayerInfo pvpinfo = new CommonData.PvPPlayerInfo();
            pvpinfo.roleNickName = info.nickName;
            pvpinfo.playerId = info.curPlayerID;
            pvpinfo.roleType = info.curRoleType;
            pvpinfo.rolePsValue = info.curRoleInfo.TotalPowerScore;
            pvpinfo.roleVIP = info.vip;

            string key = "score";
            if (data.ContainsKey(key))
            {
                pvpinfo.roleScore = (int)double.Parse(data[key].ToString());
            }
            key = "score_rank";
            if (data.ContainsKey(key))
            {
                pvpinfo.rolePvpRank = (int)double.Parse(data[key].ToString());
            }
            mySelfPvPInfo = pvpinfo;
        }
        
    }

    public bool isOpenPVP = false;

    public void OpenUIPvPIntro()
    {
        mySelfPvPInfo = null;
        isOpenPVP = true;
        RefreshPVPInfo();
        
    }

    public void RefreshPVPInfo()
    {
        RoleInfo.PVPConfig cfg = PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig;
        string tourId = (cfg != null) ? cfg.tournamentId : null;
        SydanoClient.Instance().SendBnMessage(CGSGenerator.RefreshMatchMaking(tourId), OnRefreshMatchMakingResponse, true);
    }

    public double nextRefreshTimeStamp;

    private void ParsePvPTimeInfo(Hashtable tb)
    {
        if (tb.ContainsKey("next_refresh_time"))
        {
            // The local shadows the field; the field keeps its old value when the key is absent.
            double nextRefreshTimeStamp = double.Parse(tb["next_refresh_time"].ToString());
            this.nextRefreshTimeStamp = nextRefreshTimeStamp;
        }
    }


    public double seasonEndTimeStamp;      //Pvp赛季结束的时间

	void OnRefreshMatchMakingResponse(BnMessage message)
	{
		AppLogger.Debug("MatchMaking: " + message.RecvPayload);
		if (message.IsMessageSuccess())
		{
			Hashtable data = message.GetRecvReturnData();
			PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(data);
			
			PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForPVPConfig(data);

			//解析PvP的匹配队列
            ParsePvPMatchList(data);

			//解析自己的PvP排名
            ParseMyPvPInfo(data);

			//解析next_refresh_time 
            ParsePvPTimeInfo(data);

			UIEventManager.PushEvent( UIEventType._TYPE_ON_UPDATE_PVP_MATCH, true );
            if (isOpenPVP)
            {
                // The flag is cleared before the screen opens, so a later RefreshPVPInfo call on
                // its own refreshes the data without reopening the screen.
                isOpenPVP = false;
                UIManager.Instance.OpenUINode("UIPvPIntro");
            }            
		}
		else
		{
			UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(message.ErrorCode,
				UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
		}
	}
}
