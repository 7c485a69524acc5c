/*
 * Renders one guild member row and its action buttons. UpdateContent fills the labels from a
 * GuildMember and collapses the row to its stats view. UpdateBtn, called when the row is selected,
 * swaps in the buttons allowed by the viewer's and the member's roles. ResetBtn returns the row to
 * the stats view.
 */
using UnityEngine;

public class UIGuildMemberItem : MonoBehaviour
{
	public UIButton quitButton;
	public UIButton kickButton;
	public UIButton demoteButton;
	public UIButton promoteOfficerButton;
	public UIButton promoteMemberButton;
	public UIButton visitButton;
	public GameObject buttonsFiled;
	public GameObject psFiled;
	public UILabel nameLabel;
	public UILabel psNumLabel;
	public UILabel guildPositionLabel;
	public UILabel lastLoginTimeLabel;
	public UILabel levelLabel;
	public UISprite roleIcon;
	public UILabel vipLevelLabel;
    public GameObject vipBg;
    
	public GuildMember guildmember;
	#region local

	/// <summary>
	/// Leader and officer each get their own text, and member or any other role value falls back to
	/// the member text.
	/// </summary>
	public string GetMemberPositonString (int role)
	{
		int roleResult = role;

		if (roleResult == (int)EW_CONST.Guild_role.ROLE_GUILD_LEADER)
			return Localization.instance.Get ("IDS_GUILD_RANK_1000");
		else if (roleResult == (int)EW_CONST.Guild_role.ROLE_GUILD_OFFICER)
			return Localization.instance.Get ("IDS_GUILD_RANK_800");
		else if (roleResult == (int)EW_CONST.Guild_role.ROLE_GUILD_MEMBER)
			return Localization.instance.Get ("IDS_GUILD_RANK_0");
		else
			return Localization.instance.Get ("IDS_GUILD_RANK_0");
	}

	/// <summary>
	/// Unknown role ids default to warrior.
	/// </summary>
	public EW_CONST.ROLETYPE GetRoleType (string roleid)
	{
		switch (roleid) {
		case "warrior":
			return EW_CONST.ROLETYPE.WARRIOR;
		case "assassin":
			return EW_CONST.ROLETYPE.ASSASSIN;
		case "paladin":
			return EW_CONST.ROLETYPE.PALADIN;
		default:
			return EW_CONST.ROLETYPE.WARRIOR;
		}
	}
	#endregion
	public void UpdateContent (GuildMember guildmember)
	{
		this.guildmember = guildmember;

		// Visit is enabled on the player's own row, or on a member whose role value is below the
		// viewer's.
		if (guildmember.playerID == PlayerAccountManager.Instance.accountInfo.curPlayerID || Singleton<GuildManager>.Instance.role > guildmember.role) {
			visitButton.isEnabled = true;
		} else {
			visitButton.isEnabled = false;
		}
		ResetBtn ();
			
		psNumLabel.text = guildmember.psNum.ToString ();
		// Online members show no last-login text.
		lastLoginTimeLabel.text = (guildmember.isOnline==1)?string.Empty:string.Format(Localization.instance.Get ("IDS_FRIENDS_LAST_LOGIN"), Timer.GetPastTimeString (guildmember.lastLoginTime));
		levelLabel.text = guildmember.level.ToString ();
		roleIcon.spriteName = UIUtils.GetRoleIconSpriteName (GetRoleType (guildmember.role_id));
		vipLevelLabel.text = string.Format(Localization.instance.Get ("IDS_VIP"),guildmember.vipNum);
		vipBg.SetActive(guildmember.vipNum!=0);
		nameLabel.text = guildmember.playerName;
		guildPositionLabel.text = GetMemberPositonString (guildmember.role);
	}

	public void HideButtons ()
	{
		quitButton.gameObject.SetActive (false);
		kickButton.gameObject.SetActive (false);
		demoteButton.gameObject.SetActive (false);
		promoteOfficerButton.gameObject.SetActive (false);
		promoteMemberButton.gameObject.SetActive (false);
	}
    public void ResetBtn()
    {
        psFiled.SetActive(true);
        buttonsFiled.SetActive(false);
    }
	/// <summary>
	/// The player's own row gets only Quit. For an officer target, a leader gets Demote and
	/// Promote. For a member target, a leader gets Kick and Promote, and an officer gets Kick
	/// alone. Kick is 168 units wide either way: at -346..-178 from the right edge beside Promote,
	/// or at -173..-5 against the edge when alone. Any other combination leaves the button panel
	/// open with no buttons.
	/// </summary>
	public void UpdateBtn (int higherRole, int lowerRole, bool isSelf)
	{
		buttonsFiled.SetActive (true);
		psFiled.SetActive (false);
		HideButtons ();
        if (isSelf) {
            quitButton.gameObject.SetActive(true);
        }
        else
        {
            switch (lowerRole)
            {
                case (int)EW_CONST.Guild_role.ROLE_GUILD_OFFICER:
					if (higherRole == (int)EW_CONST.Guild_role.ROLE_GUILD_LEADER) {
                        demoteButton.gameObject.SetActive(true);
                        promoteOfficerButton.gameObject.SetActive(true);
                    }
                    break;
                case (int)EW_CONST.Guild_role.ROLE_GUILD_MEMBER:
                    UIWidget kickW = kickButton.gameObject.GetComponent<UIWidget>();
					if (higherRole == (int)EW_CONST.Guild_role.ROLE_GUILD_LEADER) {
                        kickButton.gameObject.SetActive(true);
                        promoteMemberButton.gameObject.SetActive(true);
                        kickW.leftAnchor.Set(1f, -346);
                        kickW.rightAnchor.Set(1f, -178);
					} else if (higherRole == (int)EW_CONST.Guild_role.ROLE_GUILD_OFFICER) {
                        kickButton.gameObject.SetActive(true);
                        kickW.leftAnchor.Set(1f, -173f);
                        kickW.rightAnchor.Set(1f, -5f);
                    }
                    // Applies the new anchor offsets at once, and it runs for member targets even
                    // when the buttons stay hidden.
                    kickW.UpdateAnchors();
                    break;
            }
        }

		 
	}
}
