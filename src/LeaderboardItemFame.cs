/*
 * Fills one hall-of-fame row with nickname, VIP text, guild, season, avatar and highlight. These
 * rows have no medals and are placed by index.
 */
using UnityEngine;

public class LeaderboardItemFame : LeaderboardItemBase 
{
	public UISprite _avatar;
	public UILabel _nickName;
	public UILabel _vip;
	public UILabel _guildName;
	public UILabel _season;
	public GameObject _highlight;
		
	public void init(
		bool highlight,
		int index,
		string nickName,
		int vip,
		string guildName,
		string season,
		string roleTypeName,
		string playerId
	){
		Init(playerId);

		_nickName.text = nickName;
		_vip.text = "VIP "+vip;
		_guildName.text = guildName;
		_season.text = season;
		this.name = index.ToString();
		_avatar.spriteName = string.IsNullOrEmpty(roleTypeName) ? string.Empty : "comm_frame_role_" + roleTypeName;
		_highlight.SetActive(highlight);
		BoxCollider box = GetComponent<BoxCollider>();
		// Index is treated as 1-based: index 1 sits at 0, and index 2 sits one collider height
		// plus 3 lower.
		float y = (index - 1) * (box.size.y + 3);
		transform.localPosition = new Vector3(0, -y, 0);
	}
}
