/*
 * Keeps the local friend list and sends friend requests through SydanoClient, with payloads built
 * by CGSGenerator. Friend-list responses replace friendsList. myFriendIds is a lookup set built
 * lazily from that list and cleared on each refresh. alreadyAddedIds records players invited this
 * session until they appear as friends. Request methods add their own handler to the caller's
 * onFinished, and that handler runs first because it is the first operand of the delegate sum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendManager : Singleton<FriendManager>
{
    /// <summary>
    /// Empty means not yet built; IsMyFriend fills it from friendsList when needed.
    /// </summary>
    private HashSet<string> myFriendIds = new HashSet<string>();

    /// <summary>
    /// Players invited successfully who have not yet shown up in a refreshed friend list.
    /// </summary>
    private HashSet<string> alreadyAddedIds = new HashSet<string>();


    public List<FriendInfo> friendsList = new List<FriendInfo>();

    public void ResetManager()
    {
        if (myFriendIds != null)
            myFriendIds.Clear();

        if (this.friendsList != null)
            friendsList.Clear();

        if (alreadyAddedIds != null)
            alreadyAddedIds.Clear();
    }

    public bool IsFriendCountFull()
    {
        // Reaching the limit counts as full: with a maximum of 50, 50 friends already returns
        // true.
        return friendsList.Count >= PlayerAccountManager.Instance.accountInfo.maxFriendSize;
    }

    public bool IsMyFriend(string playerId)
    {
        if (friendsList == null || friendsList.Count == 0)
            return false;
        // An empty set is taken as not yet built, so it is filled from friendsList before the
        // lookup.
        if (myFriendIds.Count == 0)
        {
            for (int i = 0; i < friendsList.Count; ++i)
                myFriendIds.Add(friendsList[i].id);
        }
        return myFriendIds.Contains(playerId);
    }

    public bool AlreadyAdded(string id)
    {
        return alreadyAddedIds.Contains(id);
    }


    public void SendGetRecommendedFriendListCGS(SydanoDelegateType.void_delegate_BnMessage onFinished, bool isBlock = true)
    {
        // Check service API GetRecommendedFriendList for more detailed info.
        const int maxLoginDaysThreshold = 1;
        Hashtable payload = CGSGenerator.GetRecommendedFriendList(maxLoginDaysThreshold);
        SydanoClient.Instance().SendBnMessage(payload, onFinished, isBlock);
    }

    public void SendGetFriendListCGS(SydanoDelegateType.void_delegate_BnMessage onFinished, bool isBlock = true)
    {
        // Check service API GetFriendList for more detailed info.
        Hashtable payload = CGSGenerator.GetFriendList();
        // The refresh runs before onFinished, so the caller's callback already sees the new
        // friendsList.
        SydanoClient.Instance().SendBnMessage(payload, RefreshMyFriendListFromCGS + onFinished, isBlock);
    }

    /// <summary>
    /// Reads return_data.friend.friend_list and keeps the old list if any level is missing. Ids now
    /// listed as friends leave the invite set, and the lookup set is cleared so it is rebuilt.
    /// </summary>
    public void RefreshMyFriendListFromCGS(BnMessage bnMessage)
    {

        Hashtable data = bnMessage.GetRecvPayloadHash();
        if (data == null)
            return;
        Hashtable returnData = data["return_data"] as Hashtable;
        if (returnData == null)
            return;
        Hashtable friendData = returnData["friend"] as Hashtable;
        if (friendData == null)
            return;
        friendsList = ParseFriendList(friendData["friend_list"] as Hashtable);
        for (int i = 0; i < friendsList.Count; ++i)
            alreadyAddedIds.Remove(friendsList[i].id);
        myFriendIds.Clear();
    }

    /// <summary>
    /// Each key is a player id and each value a Hashtable of fields. Numbers go through
    /// double.Parse and are truncated, so a vip of 3.0 gives 3. Hashtable enumeration order is
    /// unspecified, so the result has no fixed order.
    /// </summary>
    public List<FriendInfo> ParseFriendList(Hashtable data)
    {
        List<FriendInfo> friends = new List<FriendInfo>();

        if (data == null)
            return friends;


        foreach (DictionaryEntry entry in data)
        {
            FriendInfo friend = new FriendInfo();
            friend.id = entry.Key.ToString();

            Hashtable dataValue = entry.Value as Hashtable;
            if (dataValue == null)
                continue;
            if (dataValue.ContainsKey("nickname")) friend.nickname = dataValue["nickname"] as string;
            if (dataValue.ContainsKey("vip")) friend.vipLevel = (int)double.Parse(dataValue["vip"].ToString());
            if (dataValue.ContainsKey("last_login_time") && dataValue["last_login_time"] != null) friend.lastLoginTimestamp = (long)double.Parse(dataValue["last_login_time"].ToString());
            if (dataValue.ContainsKey("guild_name")) friend.guildName = dataValue["guild_name"] as string;

            // A missing roles key reads as null and gives an empty list, so that friend is logged
            // and left out.
            friend.roles = ParseFriendRoleInfo(dataValue["roles"] as ArrayList);
            if (friend.roles.Count == 0)
            {
                Debug.LogError("Player has no role information! ID: " + friend.id + " Value: " + SydanoJson.jsonEncode(dataValue));
                continue;
            }

            friends.Add(friend);
        }

        return friends;
    }


    /// <summary>
    /// Each array element maps role type strings to their gs and level. One FriendRoleInfo is made
    /// per element and added before it is filled, so an element with several keys keeps the last
    /// key's values. Null elements are skipped.
    /// </summary>
    private List<FriendInfo.FriendRoleInfo> ParseFriendRoleInfo(ArrayList data)
    {
        var rolesInfo = new List<FriendInfo.FriendRoleInfo>();

        if (data == null)
            return rolesInfo;

        foreach (Hashtable entry in data)
        {
            if (entry == null)
                continue;

            var roleInfo = new FriendInfo.FriendRoleInfo();
            rolesInfo.Add(roleInfo);
            foreach (DictionaryEntry roleEntry in entry)
            {
                roleInfo.roleType = RoleInfo.ConvertRoleTypeFromStrToEnum(roleEntry.Key.ToString());
                Hashtable roleData = roleEntry.Value as Hashtable;
                if (roleData == null)
                    continue;
                if (roleData.ContainsKey("gs")) roleInfo.gs = (int)double.Parse(roleData["gs"].ToString());
                if (roleData.ContainsKey("level")) roleInfo.level = (int)double.Parse(roleData["level"].ToString());
            }
        }

        return rolesInfo;
    }


    public void SendSearchPlayerCGS(string playerId, SydanoDelegateType.void_delegate_BnMessage onFinished, bool isBlock = true)
    {
        SydanoClient.Instance().SendBnMessage(CGSGenerator.SearchPlayer(playerId), onFinished, isBlock);
    }

    public void SendInviteFriendCGS(string playerId, SydanoDelegateType.void_delegate_BnMessage onFinished, bool isBlock = true)
    {
        // A repeat invite in the same session is stopped here with a localized message box, and
        // onFinished is not called.
        if (AlreadyAdded(playerId))
        {
            string text = Localization.instance.Get("IDS_FRIEND_ALREADY_INVITED");
            UIMessageBoxManager.Instance.ShowMessageBox(text);
            return;
        }
        SydanoClient.Instance().SendBnMessage(CGSGenerator.InviteFriend(playerId), delegate (BnMessage bnMessage)
        {
            Hashtable returnData = bnMessage.GetRecvReturnData();
            // Any non-null return data counts as success and marks the player as invited.
            if (returnData != null)
                alreadyAddedIds.Add(playerId);
            else
                Debug.LogError("Failed to invite friend!");
        } + onFinished, isBlock);
    }

    public void SendDeleteFriendCGS(string playerId, SydanoDelegateType.void_delegate_BnMessage onFinished, bool isBlock = true)
    {
        SydanoClient.Instance().SendBnMessage(CGSGenerator.DeleteFriend(playerId), delegate (BnMessage bnMessage)
        {
            AppLogger.Info(bnMessage.RecvPayload);
            Hashtable returnData = bnMessage.GetRecvReturnData();
            if (returnData != null)
            {
                myFriendIds.Remove(playerId);
                // Removes the first list entry with this id. The return leaves only this handler;
                // onFinished is a separate delegate in the invocation list and still runs.
                for (int i = 0; i < friendsList.Count; ++i)
                {
                    if (friendsList[i].id == playerId)
                    {
                        friendsList.RemoveAt(i);
                        return;
                    }
                }
            }
            else
                Debug.LogError("Failed to delete friend!");
        } + onFinished, isBlock);
    }
}
