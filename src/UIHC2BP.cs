/*
 * Panel that exchanges hard currency for BP. RefreshContent recomputes isFull from the role's
 * counts and fills the stone sprites, the labels and the button. While BP is not full, Update
 * rewrites the countdown every frame; when the timer runs out it sets needRefresh, and the next
 * Update calls RefreshContent again. The buy flow matches the AP panel: check fullness and funds,
 * send the purchase, then parse the reply and refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIHC2BP : UINodeDelegate
{
	public UISprite[] stoneSprites;
	
	public UILabel timeLabel;
	public UILabel fullLabel;
	
	public UIButton buyButton;
	// HC transfer to BP
	public UILabel priceLabel;
	
	/// <summary>
	/// Set when the recover timer runs out and consumed by the next Update, which rebuilds the
	/// panel.
	/// </summary>
	bool needRefresh = false;
	/// <summary>
	/// Mirrors the last RefreshContent and decides whether Update keeps redrawing the countdown.
	/// </summary>
	bool isFull = false;
	
	EnergyData config;
	
	static string fullSpriteName = "energy_bp_full";
	static string emptySpriteName = "energy_bp_empty";

	public override void OnOpenNode()
	{
		config = EWDataManager.Instance.GetDataFromCache<EnergyDataList>("JsonData/EnergyData").GetBpData();
		RefreshContent();
	}

	public override void OnCloseNode()
	{
		needRefresh = false;
		StopCoroutine(UpdateRemainingTime());
	}
	
	void Update()
	{
		if (needRefresh)
		{
			RefreshContent();
			needRefresh = false;
		}
		
		if (!isFull)
		{
			UpdateTimeLabel();
		}
	}
	
	void RefreshContent()
	{
		RoleInfo roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		
		isFull = roleInfo.bp.curCount >= roleInfo.bp.maxCount;
		timeLabel.gameObject.SetActive(!isFull);
		fullLabel.gameObject.SetActive(isFull);
		
		buyButton.isEnabled = !isFull;
		
		priceLabel.text = config.hcPrice.ToString();
		
		for (int i = 0; i < stoneSprites.Length; i++)
		{
			// Stone i is full when i + 1 ≤ curCount, e.g. curCount 2 fills the first two stones.
			stoneSprites[i].spriteName = (i + 1 <= roleInfo.bp.curCount) ? fullSpriteName : emptySpriteName;
		}
	}

	void UpdateTimeLabel()
	{
		DateTime endTime = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bp.timer.EndTime;
		
		TimeSpan recoverSpan = Timer.GetRemainingTime(endTime);
		string timeString = UIUtils.GetEnergyRecoverTimeString(recoverSpan);
		 // Recover time
		timeLabel.text = string.Format(Localization.instance.Get("IDS_BP_RECOVER_TIME"), timeString);

		// Check whether BP full
		recoverSpan = Timer.GetRemainingTime(endTime);
		// When the timer has run out, the panel rebuilds on the next frame to pick up the new
		// count.
		if (recoverSpan <= TimeSpan.Zero)
		{
			needRefresh = true;
		}
	}
	
	IEnumerator UpdateRemainingTime()
	{
		DateTime endTime = PlayerAccountManager.Instance.accountInfo.curRoleInfo.bp.timer.EndTime;
		
		TimeSpan recoverSpan = Timer.GetRemainingTime(endTime);
		while (recoverSpan > TimeSpan.Zero)
		{
			string timeString = UIUtils.GetEnergyRecoverTimeString(recoverSpan);
			// Recover time
			timeLabel.text = string.Format(Localization.instance.Get("IDS_BP_RECOVER_TIME"), timeString);
			
			yield return new WaitForSeconds(1.0f);
			
			recoverSpan = Timer.GetRemainingTime(endTime);
		}
		
		needRefresh = true;
	}
	
	private void Message_BuyButton()
	{
		AccountInfo accountInfo = PlayerAccountManager.Instance.accountInfo;
		if (accountInfo.curRoleInfo.bp.curCount >= accountInfo.curRoleInfo.bp.maxCount)
		{
			// Hardly occurs
			return;
		}
		
		if (accountInfo.HCCount < config.hcPrice)
		{
			UIMessageBoxManager.Instance.ShowMessageBoxMoneyNotEnough(true, (ID_BUTTON buttonID) => {
				if (buttonID == ID_BUTTON.ID_OK)
				{
                    Message_CloseButton();
					UIManager.Instance.OpenNodeOnTop("UIIAP");
				}
			});
			return;
		}

		SydanoClient.Instance().SendBnMessage(CGSGenerator.BuyBp(), (BnMessage bnMessage) => {
            
			Hashtable recvData = bnMessage.GetRecvReturnData();
            // Tracing runs before the null check, so it is also called for replies that carry no
            // data.
            PluginManager.Instance.TraceCurrencyEvents(recvData, "HC2BP", "Exchange", "HC2BP", "Exchange", string.Empty, 0);
			if (recvData != null)
			{
				
				PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(recvData);
				PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForEnergy(recvData);
				RefreshContent();
			}
			else
			{
				int errorCode = bnMessage.ErrorCode;
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
			}
		}, true);
	}
	
	private void Message_CloseButton()
	{
	    // Closing uses this object's own name as the node name.
	    UIManager.Instance.CloseTopNode(gameObject.name);
	}
}
