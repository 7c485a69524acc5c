/*
 * Panel that exchanges hard currency for AP. RefreshContent fills the slot sprites up to the
 * current count, shows the count and price, and shows a countdown or the full label. While AP is
 * not full it also restarts a coroutine that rewrites the countdown once a second. The buy button
 * checks fullness and funds, sends the purchase, and refreshes from the server reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIHC2AP : UINodeDelegate
{
	public UILabel timeLabel;
	public UILabel fullLabel;
	
	// Service point
	public UISprite[] progressSprites;
	public UILabel countLabel;
	
	public UIButton buyButton;
	// HC transfer to AP
	public UILabel priceLabel;

	EnergyData config;

	public override void OnOpenNode()
	{
		// The AP entry of the energy data provides the hard-currency price.
		config = EWDataManager.Instance.GetDataFromCache<EnergyDataList>("JsonData/EnergyData").GetApData();
		RefreshContent();
	}

	public override void OnCloseNode()
	{
		StopCoroutine("UpdateRemainingTime");
	}
	
	void RefreshContent()
	{
		RoleInfo roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		
		for (int i = 0; i < progressSprites.Length; i++)
		{
			// Slot i shows full when i < curCount, e.g. curCount 3 fills slots 0 to 2.
			progressSprites[i].spriteName = (i < roleInfo.ap.curCount) ? "comm_slot_full" : "comm_slot_empty";
		}
		countLabel.text = string.Format("{0}/{1}", roleInfo.ap.curCount, roleInfo.ap.maxCount);
		
		// Refresh recover time
		bool hasFull = (roleInfo.ap.curCount >= roleInfo.ap.maxCount);
		timeLabel.gameObject.SetActive(!hasFull);
		fullLabel.gameObject.SetActive(hasFull);
		
		// Buying is disabled once AP is full.
		buyButton.isEnabled = !hasFull;
		
		priceLabel.text = config.hcPrice.ToString();
		// The coroutine is stopped by name before any restart, so each refresh leaves at most one
		// countdown running.
		StopCoroutine("UpdateRemainingTime");
		if (!hasFull)
		{
			StartCoroutine("UpdateRemainingTime"); // recover timer
		}
	}
	
	/// <summary>
	/// The end time is read once; when the remaining time reaches zero the loop ends and the last
	/// text stays on screen.
	/// </summary>
	IEnumerator UpdateRemainingTime()
	{
		DateTime endTime = PlayerAccountManager.Instance.accountInfo.curRoleInfo.ap.timer.EndTime;
		TimeSpan recoverSpan = Timer.GetRemainingTime(endTime);
		while (recoverSpan > TimeSpan.Zero)
		{
			string timeString = UIUtils.GetEnergyRecoverTimeString(recoverSpan);
			timeLabel.text = string.Format(Localization.instance.Get("IDS_AP_RECOVER_TIME"), timeString); // Recover time
			
			yield return new WaitForSeconds(1.0f);
			
			recoverSpan = Timer.GetRemainingTime(endTime);
		}
	}
	
	private void Message_BuyButton()
	{
		AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;
		if (accountInfo.curRoleInfo.ap.curCount >= accountInfo.curRoleInfo.ap.maxCount)
		{
			return;
		}
		
		// If funds are short, a message box appears; OK closes this panel first and then opens the
		// purchase page on top.
		if (accountInfo.HCCount < config.hcPrice)
		{
			UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, (ID_BUTTON buttonID) => {
				if (buttonID == ID_BUTTON.ID_OK)
				{
                    Message_CloseButton(); //close hc2ap page first
					UIManager.Instance.OpenNodeOnTop("UIIAP");
				}
			});
			return;
		}
		
		SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyAp(), (BnMessage bnMessage) => {
            
			Hashtable recvData = bnMessage.GetRecvReturnData();
			// A null reply counts as failure and its error code is shown.
			if (recvData != null)
			{
                PluginManager.Instance.TraceCurrencyEvents(recvData, "HC2AP", "Exchange", "HC2AP", "Exchange", string.Empty, 0);
				PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(recvData);
				PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForEnergy(recvData);
				RefreshContent();
			}
			else
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
			}
		}, true);
	}
	
	private void Message_CloseButton()
	{
	    // Closing uses this object's own name as the node name.
	    UIManager.Instance.CloseTopNode(gameObject.name);
	}
}
