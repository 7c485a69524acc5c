/*
 * Fills one guild row of an event leaderboard with the id, a medal or rank number, the guild name,
 * VP and highlight, then places the row vertically by rank.
 */
using UnityEngine;

public class LeaderboardItemEventGuild : LeaderboardItemBase 
{
	public GameObject _top;
	public GameObject _second;
	public GameObject _third;

	public UILabel _rankLabel;
	public UILabel _guildName;
	public UILabel _vp;
	public GameObject _highlight;

		
	public void init(
		bool highlight,
		int rank,
		string guildName,
		int vp,
		string guildId
	){
		Init(guildId);

		SetRank(rank);

		_guildName.text = guildName;
		_vp.text = vp.ToString();
		this.name = rank.ToString();

		_highlight.SetActive(highlight);
		// Rows stack downward by collider height plus 3. With a height of 60, rank 1 sits at 0 and
		// rank 3 at -126.
		BoxCollider box = GetComponent<BoxCollider>();
		float y = (rank - 1) * (box.size.y + 3);
		transform.localPosition = new Vector3(0, -y, 0);
	}

	/// <summary>
	/// Ranks 1 to 3 show their medal object and hide the number label. Any other rank, including 0
	/// or negatives, shows the number instead.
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
