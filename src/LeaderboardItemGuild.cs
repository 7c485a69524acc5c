/*
 * Fills one guild leaderboard row with the leader name and VIP level, guild name and level, the ps
 * value, rank marker and highlight, then positions it down the list.
 */
using UnityEngine;

public class LeaderboardItemGuild : LeaderboardItemBase 
{
	public GameObject _top;
	public GameObject _second;
	public GameObject _third;

	public UILabel _rankLabel;
	public UILabel _guildName;
	public UILabel _guildLevel;
	public UILabel _guildLeader;
	public UILabel _guildLeaderVIP;
	public UILabel _ps;
	public GameObject _highlight;


	public void init(
	  	bool highlight,
		int rank,
		string leaderName,
		int vip,
		string guildName,
		int guildLevel,
		int ps,
		string guildId
	){
		Init(guildId);

		SetRank(rank);
		
		_guildLeader.text = leaderName;
		_guildLeaderVIP.text = "VIP "+vip;
		_guildName.text = guildName;
		// Level and VIP are shown as prefixed text, so guildLevel 7 becomes "Lv.7" and vip 3
		// becomes "VIP 3".
		_guildLevel.text = "Lv."+guildLevel;
		_ps.text = ps.ToString();
		// The GameObject is renamed to its rank, so the top row is named "1".
		this.name = rank.ToString();
		_highlight.SetActive(highlight);
	    BoxCollider box = GetComponent<BoxCollider>();
       	float y = (rank - 1) * (box.size.y + 3);
       	transform.localPosition = new Vector3(0, -y, 0);
	}

	/// <summary>
	/// For any rank, exactly one of the three medal objects or the number label ends up active.
	/// </summary>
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
