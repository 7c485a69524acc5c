/*
 * Fills one player row of an event leaderboard with a rank marker, nickname, VP, role avatar and
 * highlight, and positions it by rank like the other leaderboard rows.
 */
using UnityEngine;

public class LeaderboardItemEventPlayer : LeaderboardItemBase 
{
	public GameObject _top;
	public GameObject _second;
	public GameObject _third;

	public UILabel _rankLabel;
	public UILabel _nickName;
	public UILabel _vp;
	public UISprite _avatar;
	public GameObject _highlight;
		
	public void init(
		bool highlight,
		int rank,
		string nickName,
		int vp,
		string roleTypeName,
		string playerId
	){
		 Init(playerId);

		SetRank(rank);

		_nickName.text = nickName;
		_vp.text = vp.ToString();
		this.name = rank.ToString();
		// A null or empty role name clears the sprite. Otherwise the role name is appended to the
		// fixed prefix to pick the avatar frame.
		_avatar.spriteName = string.IsNullOrEmpty(roleTypeName) ? string.Empty : "comm_frame_role_" + roleTypeName;
		_highlight.SetActive(highlight);

		BoxCollider box = GetComponent<BoxCollider>();
		// The offset is (rank - 1) times the collider height plus 3 units of spacing, so rank 1 is
		// at the top.
		float y = (rank - 1) * (box.size.y + 3);
		transform.localPosition = new Vector3(0, -y, 0);
	}

	protected void SetRank(int rank)
	{
		switch (rank)
		{
		case 1:
			_top.SetActive(true);
			_second.SetActive(false);
			_third.SetActive(false);
			_rankLabel.gameObject.SetActive(false);
			break;
		case 2:
			_top.SetActive(false);
			_second.SetActive(true);
			_third.SetActive(false);
			_rankLabel.gameObject.SetActive(false);
			break;
		case 3:
			_top.SetActive(false);
			_second.SetActive(false);
			_third.SetActive(true);
			_rankLabel.gameObject.SetActive(false);
			break;
		default:
			_top.SetActive(false);
			_second.SetActive(false);
			_third.SetActive(false);
			_rankLabel.gameObject.SetActive(true);
			_rankLabel.text = rank.ToString();
			break;
		}
	}
}
