/*
 * Shows one login-reward slot: a count, an icon, an optional extra sprite, a background chosen by
 * currency or rarity, and a claim state that toggles the claimed mark and selection frame.
 */
using UnityEngine;

public class UILoginRewardItem : MonoBehaviour
{
	public UILabel _count;
	public UITexture _itemIcon;
    public UISprite _extraSprite;
	public GameObject _claimedState;
	public GameObject _selectFrame;

	public void InitItem(string itemID, bool isCurrency, int count, int rareLvl, int claimState, string iconPath, string extraSpriteName)
	{
		SetCount(count);
		if(isCurrency)
			SetBGSprite(itemID);
		else
			SetBGSprite(rareLvl);
		SetState(claimState);
		SetIcon(iconPath, extraSpriteName);
		// Any itemID other than the empty string gets a touch callback on this slot.
		if(itemID != string.Empty)
			UIUtils.AddItemIconTouchCallbak(gameObject, itemID);
	}

	public void SetCount(int count)
	{
		_count.text = count.ToString();
	}

	public void SetIcon(string iconPath = null,string extraSpriteName = "")
	{
		_itemIcon.gameObject.SetActive(true);
		_itemIcon.mainTexture = EWDataManager.Instance.LoadData(iconPath) as Texture2D;
        _extraSprite.spriteName = extraSpriteName;
		// The extra sprite is hidden when its name is null or empty.
		_extraSprite.gameObject.SetActive(!string.IsNullOrEmpty(extraSpriteName));
	}

	public void SetState(int claimState)
	{
		// 0 shows neither marker, 1 shows the selection frame and 2 shows the claimed mark. Any
		// other value leaves both as they were.
		switch(claimState)
		{
		case 0:
			_claimedState.SetActive(false);
			_selectFrame.SetActive(false);
			break;
		case 1:
			_claimedState.SetActive(false);
			_selectFrame.SetActive(true);
			break;
		case 2:
			_claimedState.SetActive(true);
			_selectFrame.SetActive(false);
			break;
		}
	}
	/// <summary>
	/// Both overloads set the sprite on this object's own UISprite.
	/// </summary>
	public void SetBGSprite(int level) 
	{
		this.gameObject.GetComponent<UISprite>().spriteName = UIUtils.GetItemBgSpriteName(level);
	}

	public void SetBGSprite(string currencyId)
	{
		this.gameObject.GetComponent<UISprite>().spriteName = UIUtils.GetCurrencyBgSpriteName(currencyId);
	}
}
