/*
 * One recycled row of the combat log. UpdateContent fills the widgets from a CombatLogData and
 * then either runs a once-per-second countdown for the revenge window or shows how long ago the
 * combat happened. It also stores the ids that the revenge button passes back to the list's
 * callback, and CloseNode clears them again.
 */
using UnityEngine;

public class UIPVPCombatLogItem : MonoBehaviour
{
    public GameObject victoryObj;
    public GameObject defeatedObj;
    
    public UISprite attackerSprite;
    public UILabel scoreDeltaLabel;

    public UISprite roleIconSprite;
    public UILabel nameLabel;
    public UILabel psLabel;

    public UIWidget revengeContainer;
    public UILabel revengeCDTimeLabel;
    public UILabel combatTimeLabel;

    private RevengeButtonClick buttonClickCallback;
    private string combatId;
    private string oppoId;
    private string oppoRoleId;

    private string attackerSpriteName = "comm_frame_attacker";
    private string defenderSpriteName = "comm_frame_defender";

    public delegate void RevengeButtonClick(string combatId, string oppoId, string oppoRoleId);

    /// <summary>
    /// Rows are reused as the list scrolls, so any countdown from the previous entry is stopped
    /// before the new data is drawn.
    /// </summary>
    public void UpdateContent(CombatLogData logData, RevengeButtonClick callback)
    {
        // Stop previous remaining time counter.
        this.StopCoroutine("UpdateRemainingTime");

        victoryObj.SetActive(logData.succ);
        defeatedObj.SetActive(!logData.succ);


        attackerSprite.spriteName = logData.attacked ? attackerSpriteName : defenderSpriteName;

        int scoreDelta = logData.afterCombatScore - logData.beforeCombatScore;
        // The custom format gives 15 as "+15", -7 as "-7" and 0 as "0". Zero and gains are shown
        // in green.
        scoreDeltaLabel.text = scoreDelta.ToString("+#;-#;0");
        scoreDeltaLabel.color = scoreDelta >= 0 ? Color.green : Color.red;

        roleIconSprite.spriteName = UIUtils.GetRoleIconSpriteName(logData.oppoRoleType);

        nameLabel.text = logData.oppoNickname;
        psLabel.text = logData.oppoPs.ToString();

        System.DateTime endTime = Timer.ConvertTimestampToDatetime(PlayerAccountManager.Instance.accountInfo.curRoleInfo.pvpConfig.endTime);
        // True while the PVP config end time is still ahead; revenge is offered only then and only
        // if the record itself allows it.
        bool seasonEnded = Timer.GetRemainingTime(endTime) > System.TimeSpan.Zero;
        if (seasonEnded && logData.CanRevenge())
        {
            this.combatTimeLabel.text = string.Empty;
            this.revengeContainer.gameObject.SetActive(true);
            // Started by name so that the StopCoroutine call at the start of UpdateContent can
            // stop it when the row is rebound.
            this.StartCoroutine("UpdateRemainingTime", logData);
        }
        else
        {
            ShowCombatTime(logData);
        }
        
        this.combatId = logData.combatEventId;
        this.oppoId = logData.oppoPid;
        this.oppoRoleId = RoleInfo.ConvertRoleTypeFromEnumToStr(logData.oppoRoleType);
        this.buttonClickCallback = callback;
    }

    private void ShowCombatTime(CombatLogData logData)
    {
        this.revengeContainer.gameObject.SetActive(false);

        System.DateTime time = Timer.ConvertTimestampToDatetime(logData.combatTime);
        this.combatTimeLabel.text = Timer.GetPastTimeString(time);
    }

    /// <summary>
    /// Refreshes the countdown label every second until the revenge end time passes. It then hides
    /// the revenge container and shows the elapsed time since the combat instead.
    /// </summary>
    private System.Collections.IEnumerator UpdateRemainingTime(CombatLogData logData)
    {
        System.DateTime endTime = Timer.ConvertTimestampToDatetime(logData.revengeEndTime);
        while (true)
        {
            this.revengeCDTimeLabel.text = Timer.GetRemainingTimeString(endTime);
            if (Timer.GetRemainingTime(endTime) <= System.TimeSpan.Zero)
            {
                break;
            }

            yield return new WaitForSeconds(1);
        }

        this.revengeContainer.gameObject.SetActive(false);

        System.DateTime combatTime = Timer.ConvertServerTimestampToLocalDateTime(logData.combatTime);
        this.combatTimeLabel.text = Timer.GetPastTimeString(combatTime);
    }

    #region UI Callback

    public void RevengeButtonClicked()
    {
        // The callback is null before the first UpdateContent call and after CloseNode, and a
        // click in that state does nothing.
        if (this.buttonClickCallback != null)
        {
            this.buttonClickCallback(this.combatId, this.oppoId, this.oppoRoleId);
        }
    }
    #endregion

    public void CloseNode()
    {
        this.buttonClickCallback = null;
        this.combatId = null;
        this.oppoId = null;
        this.oppoRoleId = null;
    }
}
