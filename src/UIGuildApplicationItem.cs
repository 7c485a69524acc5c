/*
 * Fills one row in a guild's join-request list from an ApplyInfo record. UpdateContent sets the
 * name, power, level, VIP badge and role icon, and shows the time left until the request expires.
 * It enables reject and approve according to GuildManager permissions.
 */
using static EW_CONST;

using UnityEngine;
#pragma warning disable 0618

public class UIGuildApplicationItem : MonoBehaviour
{
    public UIWidget nameLabelContainer;
    public UILabel playerNameLabel;
    public UILabel expireTimeLabel;
    public UILabel psNumLabel;
    public UILabel playerLevelPanel;
    public GameObject VipBg;
    public UILabel vipLevelLabel;
    public UISprite roleIcon;
    public ApplyInfo appinfo;
    public UIButton rejectButton;
    public UIButton approveButton;


    public ROLETYPE GetRoleType(string roleid)
    {
        // Unknown role ids fall back to warrior.
        switch (roleid)
        {
            case "warrior":
                return ROLETYPE.WARRIOR;
            case "assassin":
                return ROLETYPE.ASSASSIN;
            case "paladin":
                return ROLETYPE.PALADIN;
            default:
                return ROLETYPE.WARRIOR;
        }
    }
    public void UpdateContent(ApplyInfo applyinfo)
    {
        appinfo = applyinfo;
            
        playerNameLabel.text = appinfo.playerName;
        expireTimeLabel.text = string.Format(Localization.instance.Get("IDS_GUILD_MANAGEMENT_REQUEST_EXPIRE"), string.Empty);
        psNumLabel.text = appinfo.psNum.ToString();
        playerLevelPanel.text = appinfo.level.ToString();

        vipLevelLabel.text = string.Format(Localization.instance.Get("IDS_VIP"), appinfo.vipNum);
        // The VIP background is hidden when the VIP level is 0.
        VipBg.SetActive(appinfo.vipNum != 0);
        roleIcon.spriteName = UIUtils.GetRoleIconSpriteName(GetRoleType(appinfo.role_id));
        // Expiry is the apply timestamp plus GuildManager's applyExistTime, shown as time
        // remaining. This replaces the placeholder text set above.
        expireTimeLabel.text = string.Format(Localization.instance.Get("IDS_GUILD_MANAGEMENT_REQUEST_EXPIRE"), Timer.GetRemainingTimeString(Timer.ConvertTimestampToDatetime(appinfo.applyTime + Singleton<GuildManager>.Instance.applyExistTime)));

        rejectButton.isEnabled = Singleton<GuildManager>.Instance.HasApproveApplyAccess();
        // Approving also needs room in the guild. Rejecting needs only the access right.
        approveButton.isEnabled = Singleton<GuildManager>.Instance.HasApproveApplyAccess() && !Singleton<GuildManager>.Instance.IsFull();
    }
}
