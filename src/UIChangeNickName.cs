/*
 * Nickname-change panel. Open resets the input and shows the configured length range. OK trims the
 * name and checks it for length, bad words and non-alphanumeric characters, then asks the server
 * for the change. On success the account is updated from the reply and the hint's alpha tween
 * plays. On failure a localized error for the returned code appears under the input. Cancel closes
 * the panel and runs the callback passed to Open.
 */
using System;
using UnityEngine;

public class UIChangeNickName : MonoBehaviour
{
	private GameObject frame;
	private UILabel charCountLabel;
	private UIInput input;
	private UISprite errorHint; // Containing UILabel.
	private UILabel errorHintLabel;
	private GameObject hintObject;
	/// <summary>
	/// Set by Open and invoked only by CancelButtonClicked. Null means there is no one to notify.
	/// </summary>
	private Action cancelledCallback = null;

	private void Awake()
	{
		Transform t = transform;
		frame = t.FindChild("Frame").gameObject;
		charCountLabel = t.FindChild("Frame/CharacterCountLabel").GetComponent<UILabel>();
		input = t.FindChild("Frame/Input").GetComponent<UIInput>();
		errorHint = t.FindChild("Frame/Input/ErrorSprite").GetComponent<UISprite>();
		errorHintLabel = t.FindChild("Frame/Input/ErrorSprite/ErrorHintLabel").GetComponent<UILabel>();
		hintObject = t.FindChild("Hint").gameObject;
	}

	// 	cancelledCallback 點cross / cancel button 呼叫的回孝 =。=
	public void Open(Action cancelledCallback)
	{
		this.cancelledCallback = cancelledCallback;
		gameObject.SetActive(true);
		frame.SetActive(true);
		hintObject.SetActive(false);
		errorHint.gameObject.SetActive(false);
		input.defaultText = Localization.instance.Get("IDS_INPUT_NICKNAME");
		input.value = string.Empty;
		// Shows the placeholder in the label while the value is empty.
		input.label.text = input.defaultText;
		UpdateRemainingCharacterLabel();
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void InputValueChangedCallback()
	{
	}

	public void AnimFinished()
	{
		Close();
	}

	#region Internal

	/// <summary>
	/// Displays the configured minimum and maximum. A missing key shows as 0 here, unlike
	/// OKButtonClicked, which falls back to 6 and 12.
	/// </summary>
	private void UpdateRemainingCharacterLabel()
	{
		// UI显示Sync JsonData/PlayerBasicData.json的字符限制.
		PlayerBasicDataList list = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
		int minCount = 0;
		int maxCount = 0;
		String key = "name_min_length";
		if (list.ContainsKey(key))
			minCount = (int)list.GetPlayerBasicData(key).configVal;
		key = "name_max_length";
		if (list.ContainsKey(key))
			maxCount = (int)list.GetPlayerBasicData(key).configVal;

		charCountLabel.text = String.Format(Localization.instance.Get("IDS_LEFT_CHARACTER_COUNT"), minCount, maxCount);
	}

	public void OKButtonClicked()
	{
		// The trimmed text is written back, so the field shows it too. For example, " abc " is
		// checked as "abc" with length 3.
		input.value = input.value.Trim();
		String nickname = input.value;

		// Return if empty.
		if (String.IsNullOrEmpty(nickname))
			return;

		PlayerBasicDataList list = EWDataManager.Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
		int minCount = 0;
		int maxCount = 0;
		String key = "name_min_length";
		if (list.ContainsKey(key))
			minCount = (int)list.GetPlayerBasicData(key).configVal;
		key = "name_max_length";
		if (list.ContainsKey(key))
			maxCount = (int)list.GetPlayerBasicData(key).configVal;
		// A value of zero, whether missing or configured as 0, falls back to the 6 to 12 character
		// range.
		if (minCount == 0)
			minCount = 6;
		if (maxCount == 0)
			maxCount = 12;

		// Any failed rule shows the same warning, formatted with the minimum and maximum.
		if (nickname.Length < minCount
			|| nickname.Length > maxCount
			|| UIUtils.IsContainBadWords(nickname)
			|| !UIUtils.IsStringAlphanumeric(nickname))
		{
			string warning = String.Format(Localization.instance.Get("IDS_CONTAIN_SPECIAL_CHARACTERS"), minCount, maxCount);
			UIMessageBoxManager.Instance.ShowMessageBox(warning, String.Empty, MB_TYPE.MB_OK, null, true);
			return;
		}

		// 向服务器申请允许改名.
		SydanoClient.Instance().SendBnMessage(CGSGenerator.ChangeNickname(nickname), delegate(BnMessage bnMessage) {
			System.Collections.Hashtable data = bnMessage.GetRecvReturnData();
			if (data != null)
			{
				// 申请通过.
				PlayerAccountManager.Instance.accountInfo.ParseCgsResultForAccount(data);
				errorHint.gameObject.SetActive(false);
				hintObject.SetActive(true);
				frame.SetActive(false);

				TweenAlpha tw = hintObject.GetComponent<TweenAlpha>();
				// 	此处UIChangeNickName面板物件不使用隐藏,
				// 	使用Animation Play控制的,需先ResetToBeginning, 再PlayForward.
				tw.ResetToBeginning();
				tw.PlayForward();
			}
			else
			{
				// 申请失败.
				int errorCode = bnMessage.ErrorCode;
				String errorMessage = Localization.instance.Get("IDS_CGS_ERROR_" + errorCode);
				errorHint.gameObject.SetActive(true);
				errorHintLabel.text = errorMessage;
			}
		}, true);
	}

	public void CancelButtonClicked()
	{
		// Closes first, then notifies the caller given to Open, if any.
		Close();
		if (cancelledCallback != null)
		{
			cancelledCallback();
		}
	}

	#endregion
}
