/*
 * Holds a friend's profile and role list, and picks the role with the highest gs as the friend's
 * best role.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendInfo {
	public string id;
	public string nickname;
	public string guildName;
	public int vipLevel;
	public long lastLoginTimestamp;

	public List<FriendRoleInfo> roles;

	/// <summary>
	/// Only a strictly greater gs replaces the current pick, so ties keep the earlier role. Returns
	/// null for an empty list and throws if roles is null.
	/// </summary>
	public FriendRoleInfo GetBestRoleInfo(){
		int bestRoleIndex = -1;
		for(int i=0; i<roles.Count; i++){
			if(bestRoleIndex == -1 || roles[i].gs > roles[bestRoleIndex].gs){
				bestRoleIndex = i;
			}
		}
		return bestRoleIndex != -1 ? roles[bestRoleIndex] : null;
	}

	public class FriendRoleInfo {
		public EW_CONST.ROLETYPE roleType;
		public int level;
		public int gs;
	}
}
