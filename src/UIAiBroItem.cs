/*
 * Fills one player row from a server Hashtable with role icon, name, VIP, ps and level. Friends
 * then get a row of up to seven intimacy hearts, and non-friends get the optional stranger node.
 */
using UnityEngine;
using System.Collections;

public class UIAiBroItem : MonoBehaviour {
	public UISprite _roleIcon;
	public UILabel _playerNameLabel;
	public UILabel _vipLabel;
	public UILabel _psLabel;
	public UILabel _levelLabel;
	public GameObject _heartObject;
	public UISprite[] _heartSprites;
	public GameObject _stranger;

	private const int _maxHearts = 7;

	public int PlayerPs { get; set; }
	
	public void Init(Hashtable ht)
	{
		// Kept in PlayerPs so callers can read it back after Init. The "ps" entry must hold an
		// integer string.
		PlayerPs = int.Parse(ht["ps"].ToString());
		
		_roleIcon.spriteName = UIUtils.GetRoleIconSpriteName(RoleInfo.ConvertRoleTypeFromStrToEnum(ht["role"].ToString()));
		_playerNameLabel.text = ht["nickname"] != null? ht["nickname"].ToString(): string.Empty;
		_vipLabel.text = "VIP " + ht["vip"].ToString();
		_psLabel.text = Localization.instance.Get("IDS_PS") + ":" + ht["ps"].ToString();
		_levelLabel.text = ht["level"].ToString();
		
		bool isFriend = bool.Parse(ht["is_friend"].ToString());
		_heartObject.SetActive(isFriend);
		
//		_stranger不为null的话，預设是必须有Stranger节点的
		if (_stranger != null)
			_stranger.SetActive(!isFriend);
		
		// The "intimacy" entry must be a boxed double, which is unboxed and then truncated, so 2.9
		// becomes 2. It is read even for non-friends.
		int friendLevel = (int)(double)ht["intimacy"];
		if (isFriend)
		{
			// Hearts fill from the end of the array. For example, intimacy 3 marks sprites 6, 5
			// and 4 full and sprites 3 to 0 as background. The array needs at least seven entries.
			for (int i = 0; i < _maxHearts; ++i)
				_heartSprites[_maxHearts - 1 - i].spriteName = friendLevel > i? "comm_icon_heart": "comm_icon_heart_bg";
		}
	}
}
