/*
 * Fills one friend row from a FriendInfo: role icon, level, power score, last login, name, guild
 * tag, VIP badge and which action buttons show. UpdateContent picks the best role, then lays out
 * the name and guild labels so that together they fit the container width. It then starts a
 * coroutine that re-runs the label anchors over the next frames. The friendInfo it stores is what
 * the list screen reads back when the row is clicked or invited.
 */
using UnityEngine;
using System.Collections;

public class UIFriendItem : MonoBehaviour 
{
    /// <summary>
    /// Set only by UpdateContent; stays null until the first call.
    /// </summary>
    public FriendInfo friendInfo { get; private set; }

	[SerializeField]
    private UISprite roleIconSprite;
    [SerializeField]
    private UILabel levelLabel;
    [SerializeField]
    private UILabel vipLabel;
    [SerializeField]
    private UILabel gsLabel;
    [SerializeField]
    private UIWidget nameLabelsContainer;
    [SerializeField]
    private UILabel playerNameLabel;
    [SerializeField]
    private UILabel guildNameLabel;
    [SerializeField]
    private UILabel lastLoginLabel;
    [SerializeField]
    private UIButton addButton;
    [SerializeField]
    private UIButton giveEnergyButton;
    [SerializeField]
    private UIButton receiveEnergyButton;

    public void UpdateContent(FriendInfo friend)
    {
        friendInfo = friend;
        FriendInfo.FriendRoleInfo roleInfo = friend.GetBestRoleInfo();
        roleIconSprite.spriteName = UIUtils.GetRoleIconSpriteName(roleInfo.roleType);
        levelLabel.text = roleInfo.level.ToString();
        gsLabel.text = string.Format("PS: {0}", roleInfo.gs);
        lastLoginLabel.text = Timer.GetPastTimeString(friend.lastLoginTimestamp);

        playerNameLabel.text = friend.nickname;
        guildNameLabel.text = string.IsNullOrEmpty(friend.guildName) ? string.Empty : string.Format("<{0}>", friend.guildName);

        vipLabel.transform.parent.gameObject.SetActive(friend.vipLevel > 0);
        // With VIP, the name container's left edge moves to the anchor target's right side plus 20
        // pixels; without it, the edge sits on the target's left side.
        if (friend.vipLevel > 0)
        {
            vipLabel.text = string.Format("VIP {0}", friend.vipLevel);
            nameLabelsContainer.leftAnchor.Set(1.0f, 20.0f);
        }
        else
        {
            nameLabelsContainer.leftAnchor.Set(0.0f, 0.0f);
        }
        // Anchors are recomputed now so that the width read below reflects the new left edge.
        nameLabelsContainer.UpdateAnchors();
        // The guild label's absolute left offset is used as the gap between the two names.
        int margin = guildNameLabel.leftAnchor.absolute;
        // Example: width 200, name 120, gap 10 and guild 90 give 220 > 200. Since 130 fits, the
        // guild text is clamped to ceil(200 - 10 - 120) = 70. A 195-wide name overflows alone, so
        // the guild is dropped and the name is clamped to 200 with an ellipsis.
        if (playerNameLabel.printedSize.x + margin + guildNameLabel.printedSize.x > nameLabelsContainer.width)
        {
            if (playerNameLabel.printedSize.x + margin > nameLabelsContainer.width)
            {
                guildNameLabel.text = string.Empty;
                UIUtils.SetClampedContent(playerNameLabel, playerNameLabel.text, nameLabelsContainer.width, "...");
            }
            else
            {
                int clampWidth = Mathf.CeilToInt(nameLabelsContainer.width - margin - playerNameLabel.printedSize.x);
                UIUtils.SetClampedContent(guildNameLabel, guildNameLabel.text, clampWidth, "...");
            }  
        }
        //Force update the label anchor to size of the above label
        StopCoroutine("UpdateNameLabelsAnchor");
        // Stopping first keeps only one copy running when a row is refreshed repeatedly.
        StartCoroutine("UpdateNameLabelsAnchor");

        // Friends lose the add button and non-friends get it.
        bool isFriend = Singleton<FriendManager>.Instance.IsMyFriend(friend.id);
        if (isFriend)
        {
            addButton.gameObject.SetActive(false);
            giveEnergyButton.gameObject.SetActive(true);
            receiveEnergyButton.gameObject.SetActive(true);
        }
        else 
        {
            giveEnergyButton.gameObject.SetActive(false);
            receiveEnergyButton.gameObject.SetActive(false);
            addButton.gameObject.SetActive(true);
        }

        //Disable send and receive energy button
        giveEnergyButton.gameObject.SetActive(false);
        receiveEnergyButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates both anchors at once and again after two end-of-frame waits, so labels anchored to
    /// each other pick up the sizes changed by the clamping above.
    /// </summary>
    private IEnumerator UpdateNameLabelsAnchor()
    {
        playerNameLabel.UpdateAnchors();
        guildNameLabel.UpdateAnchors();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        playerNameLabel.UpdateAnchors();
        guildNameLabel.UpdateAnchors();
    }
}
