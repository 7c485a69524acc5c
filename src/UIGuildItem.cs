/*
 * Shows one guild in a guild list with its fill level, its intro and the state of the current
 * player's application, and sends a new application after confirmation. UpdateContent works out
 * the apply state from the application time that GuildManager keeps per guild plus applyExistTime.
 * It runs again after applying to refresh the row.
 */
using UnityEngine;
using System.Collections;

public class UIGuildItem : UINodeDelegate
{
    public UIButton applyButton;
    public UILabel nameLabel;
    public UILabel expireTimeLabel;
    public UILabel introduceLabel; 
    public UILabel levelLabel;
    public UIWidget guildIntroContainer;

    public GuildInfo gInfo;

    public void UpdateContent(GuildInfo gInfo)
    {
        this.gInfo = gInfo;
		// The name is followed by (current/max), in one color markup while there is room and
		// another when the guild is full.
		nameLabel.text = gInfo.guildName + string.Format ((gInfo.curSize < gInfo.maxSize?"[00ff00]":"[ff0000]") + "({0}/{1})[-]", gInfo.curSize, gInfo.maxSize); 

		// The fallback is written into gInfo itself, so that object keeps the welcome text
		// afterwards.
		if (string.IsNullOrEmpty(gInfo.guildIntro)){
			gInfo.guildIntro = Localization.instance.Get("IDS_GUILD_MANAGEMENT_WELCOME");
		}
		
		introduceLabel.text = gInfo.guildIntro;

        UIUtils.SetClampedContent(introduceLabel, introduceLabel.text, guildIntroContainer.width, "...");

		levelLabel.text = string.Empty;

		long applyTime = Singleton<GuildManager>.Instance.GetApplyTime(gInfo.guildID);
		string remainingTime = Timer.GetRemainingTimeString(Timer.ConvertTimestampToDatetime(applyTime + Singleton<GuildManager>.Instance.applyExistTime));

		// An empty remaining-time string means no live application, so applyTime becomes -1 and
		// the button unlocks if the guild has room. A positive applyTime switches the label to
		// applied and shows the expiry.
		if (string.IsNullOrEmpty(remainingTime)) applyTime = -1;

        applyButton.isEnabled = applyTime < 0 && gInfo.curSize < gInfo.maxSize;
		applyButton.transform.FindChild("ApplyButtonLabel").GetComponent<UILabel>().text = Localization.instance.Get ((applyTime > 0) ?"IDS_GUILD_MANAGEMENT_APLLIED":"IDS_GUILD_MANAGEMENT_APPLY");
		expireTimeLabel.text = (applyTime > 0)?string.Format(Localization.instance.Get ("IDS_GUILD_MANAGEMENT_REQUEST_EXPIRE"),remainingTime):string.Empty;
		
 	}

    private void Message_ApplyButton (GameObject obj)
	{
		string warning = Localization.instance.Get ("IDS_GUILD_MANAGEMENT_APPLY_WARNING");
		UIMessageBoxManager.Instance.ShowMessageBox (warning, string.Empty, MB_TYPE.MB_OKCANCEL, buttonID => {
			if (buttonID == ID_BUTTON.ID_OK) {
				Singleton<GuildManager>.Instance.ApplyGuild (gInfo.guildID, returndata => {
					if (returndata != null) {
                        if (returndata.ContainsKey("guild"))
                        {
                            // Passes the reply's guild.apply_info table to GuildManager before the
                            // row is redrawn.
                            Hashtable updateHT = (returndata["guild"] as System.Collections.Hashtable)["apply_info"] as System.Collections.Hashtable;
                            Singleton<GuildManager>.Instance.UpdateApplys(updateHT);
                        }
					    UpdateContent (gInfo);
					}
				});
			}
		});
    }
}
