/*
 * Fills one player leaderboard row with a rank marker, nickname, VIP text, guild name, ps value
 * and highlight, and stacks it by rank below the rows above it.
 */
using UnityEngine;

public class LeaderboardItemPlayer : LeaderboardItemBase 
{
	public GameObject _top;
	public GameObject _second;
	public GameObject _third;

	public UILabel _rankLabel;
	public UILabel _nickName;
	public UILabel _vip;
	public UILabel _guildName;
	public UILabel _ps;
	public GameObject _highlight;

	private UIPlayerDetail playerDetail;

	public void init(
		bool highlight,
		int rank,
		string nickName,
		int vip,
		string guildName,
		int ps,
		string playerId
	){		
		Init(playerId);

		SetRank(rank);

		_nickName.text = nickName;
		// Concatenation gives "VIP " followed by the number, so vip 0 shows "VIP 0".
		_vip.text = "VIP "+vip;
		_guildName.text = guildName;
		_ps.text = ps.ToString();
		this.name = rank.ToString();
		_highlight.SetActive(highlight);
		BoxCollider box = GetComponent<BoxCollider>();
		// Row height comes from this object's BoxCollider, which must exist; otherwise
		// GetComponent returns null and reading its size throws.
		float y = (rank - 1) * (box.size.y + 3);
		transform.localPosition = new Vector3(0, -y, 0);
	}

	/// <summary>
	/// Medal objects cover ranks 1 to 3. Any other value falls to the default branch and is printed
	/// as a number.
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
