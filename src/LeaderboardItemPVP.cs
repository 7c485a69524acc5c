/*
 * Fills one PVP leaderboard row with a rank marker, nickname, score, role avatar and highlight.
 * Clicking it reports the player id through the base class.
 */
using UnityEngine;

public class LeaderboardItemPVP : LeaderboardItemBase
{
	public GameObject _top;
	public GameObject _second;
	public GameObject _third;
	
	public UILabel _rankLabel;
	public UILabel _nickName;
	public UILabel _score;
	public UISprite _avatar;
	public GameObject _highlight;
	
	public void init(
		bool highlight,
		int rank,
		string nickName,
		int score,
		string roleTypeName,
		string playerId
		){
		Init(playerId);
		
		SetRank(rank);
		
		_nickName.text = nickName;
		// Score is shown as a plain integer with no prefix or digit grouping.
		_score.text = score.ToString();
		this.name = rank.ToString();
		_avatar.spriteName = string.IsNullOrEmpty(roleTypeName) ? string.Empty : "comm_frame_role_" + roleTypeName;
		_highlight.SetActive(highlight);
		
		BoxCollider box = GetComponent<BoxCollider> ();
		// The vertical offset grows by collider height plus 3 per rank. A height of 40 puts rank 5
		// at -172.
		float y = (rank - 1) * (box.size.y + 3);
		transform.localPosition = new Vector3(0, -y, 0);
	}
	
	/// <summary>
	/// Ranks 1, 2 and 3 map to _top, _second and _third with the label hidden. Every other rank
	/// shows its number in _rankLabel.
	/// </summary>
	protected void SetRank(int rank)
	{
		switch (rank) {
				case 1:
						_top.SetActive (true);
						_second.SetActive (false);
						_third.SetActive (false);
						_rankLabel.gameObject.SetActive (false);
						break;
				case 2:
						_top.SetActive (false);
						_second.SetActive (true);
						_third.SetActive (false);
						_rankLabel.gameObject.SetActive (false);
						break;
				case 3:
						_top.SetActive (false);
						_second.SetActive (false);
						_third.SetActive (true);
						_rankLabel.gameObject.SetActive (false);
						break;
				default:
						_top.SetActive (false);
						_second.SetActive (false);
						_third.SetActive (false);
						_rankLabel.gameObject.SetActive (true);
						_rankLabel.text = rank.ToString ();
						break;
				}
	}
}
