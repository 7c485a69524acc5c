/*
 * Keeps the server's daily login reward state and opens the rewards window. The state is cached
 * per shifted day from LoginRewardFixedNow, and a request is sent only when the cached day
 * differs; ResetData forces one by setting the date to MinValue. RequestData stores the index,
 * claimed and popped flags and may pop the window. ClaimLoginReward sends the claim, applies the
 * returned items and account data, and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

public class UILoginRewardManager : Singleton<UILoginRewardManager>
{
	private int _curIndex;
	private bool _isClaimed;
	private bool _isPopped;
	private DateTime _lastRequestDate;
	/// <summary>
	/// MinValue means no cheat time, so LoginRewardFixedNow uses server time.
	/// </summary>
	private System.DateTime _cheatTime = System.DateTime.MinValue;
	public string CurClaimItemId = string.Empty;
	public int CurClaimItemCnt = 0;
	public bool CurIsClaimCurrency = false;

	void Start()
	{
		// Keeps this manager alive across the scene loads done by Application.LoadLevel.
		DontDestroyOnLoad(this);
	}

	public int CurIndex
	{
		get { return _curIndex; }
	}

	public bool IsClaimed
	{
		get { return _isClaimed; }
	}
	
	private void RequestData(bool forcePop = false)
	{
		SydanoClient.Instance().SendBnMessage(
			CGSGenerator.RequestLoginRewardData(),
			(BnMessage msg) =>
			{
				Hashtable receivedPayloadHash = null;
				if (msg.IsMessageSuccess())
				{
					receivedPayloadHash = msg.GetRecvPayloadHash();
					Hashtable returnData = receivedPayloadHash["return_data"] as Hashtable;
					// The index arrives boxed as a double, so it must be unboxed as double before
					// conversion; a direct int cast would throw.
					_curIndex = (int)(double)returnData["index"];
					_isClaimed = bool.Parse(returnData["is_claimed"].ToString());
					_isPopped = bool.Parse(returnData["is_popped"].ToString());
					_lastRequestDate = LoginRewardFixedNow();
					UIManager.Instance.CloseConnectionUI();
					// forcePop opens the window even if the server says it was already popped.
					if (forcePop || !_isPopped)
					{
						DoPop();
					}
				}
				else
				{
					UIManager.Instance.CloseConnectionUI();
					int errorCode = msg.ErrorCode;
					UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
				}
			},
			true);
	}

	public void AutoPopLoginRewards()
	{
		if (_lastRequestDate.Date != LoginRewardFixedNow().Date)
		{
			// Auto pop waits until the normal tutorials are complete. Nothing is cached in that
			// case, so the check repeats on the next call.
			if (!Singleton<TutorialManager>.Instance.IsCompleteAllNormalTutorial())
				return;
			
			RequestData();
		}
		else
		{
			// Within one day the window opens automatically at most once, because DoPop sets
			// _isPopped.
			if (_isPopped)
			{
				return;
			}
			
			DoPop();
		}
	}

	public void ResetManager()
	{
		ResetData();
	}

	public void PopLoginRewards()
	{
		if (_lastRequestDate.Date != LoginRewardFixedNow().Date)
		{
			RequestData(true);
		}
		else
		{
			DoPop();
		}
	}

	public void DoPop()
	{
		_isPopped = true;
		UIManager.Instance.OpenNodeOnTop("UILoginRewards");
	}

	public void ClaimLoginReward()
	{
		if (_isClaimed)
		{
			return;
		}

		SydanoClient.Instance().SendBnMessage(
			CGSGenerator.ClaimLoginReward(),
			(BnMessage msg) =>
			{
				Hashtable receivedPayloadHash = null;
				if (msg.IsMessageSuccess())
				{
					receivedPayloadHash = msg.GetRecvPayloadHash();
					_isClaimed = true;
					List<int> bagItemIndex = new List<int>();
					// Fills bagItemIndex with item entries. The tracked item and count are
					// reported only when entries exist and both values are set, and they are then
					// cleared.
					PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(receivedPayloadHash["return_data"] as Hashtable, ref bagItemIndex);
					if (bagItemIndex.Count > 0)
					{
						if (!string.IsNullOrEmpty(CurClaimItemId) && CurClaimItemCnt > 0)
						{
							PluginManager.Instance.TraceItemSourceEvents(CurClaimItemId, "DailyReward", CurClaimItemCnt);
						}
						CurClaimItemId = string.Empty;
						CurClaimItemCnt = 0;
					}

					Hashtable recvReturnData = msg.GetRecvReturnData();
					PluginManager.Instance.TraceCurrencyEvents(recvReturnData, CurIndex+"", "DailyBonus");
					PlayerAccountManager.Instance.accountInfo.curRoleInfo.Retrieve(receivedPayloadHash["return_data"] as Hashtable);
					PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(receivedPayloadHash["return_data"] as Hashtable);
					UIManager.Instance.CloseTopNode("UILoginRewards");
				}
				else
				{
					int errorCode = msg.ErrorCode;
					UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY, null, null);
				}
			},
			true);
	}

	public bool CheatLoginReward(bool cheat, string cheatTime)
	{
		if(cheat)
		{
			// ParseExact throws on text that does not match the format. A parsed time resets the
			// cache, so the next pop requests fresh data.
			_cheatTime = DateTime.ParseExact(cheatTime, "yyyy/MM/dd/HH:mm", CultureInfo.InvariantCulture);
			if(_cheatTime != DateTime.MinValue)
			{
				ResetData();
				return true;
			}
			return false;
		}
		else
		{
			ResetData();
			_cheatTime = DateTime.MinValue;
			return true;
		}
	}

	/// <summary>
	/// Shifts time forward by one day minus time_break_point minutes, so the date rolls over at the
	/// break point. With a break point of 300, server time 05:00 becomes 00:00 of the next day.
	/// </summary>
	public DateTime LoginRewardFixedNow()
	{
		if(_cheatTime != DateTime.MinValue)
		{
			int rapTimeBP = GlobalConfigManager.Instance.GetInt("time_break_point");
			return _cheatTime.AddMinutes(60*24-rapTimeBP);
		}
		int timeBP = GlobalConfigManager.Instance.GetInt("time_break_point");
		return Timer.ServerTime.AddMinutes(60*24-timeBP);
	}

	public void ResetData()
	{
		_lastRequestDate = DateTime.MinValue;
	}

	public void CloseLoginRewards()
	{
		UIManager.Instance.CloseTopNode("UILoginRewards");
	}
}
