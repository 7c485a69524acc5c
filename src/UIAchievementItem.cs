/*
 * Draws one achievement row: the reward icon and count, a title from a localized format for the
 * achievement type, progress as a bar and text, and the claimed or claimable state. UpdateContent
 * stores the row's id and the owner's callback, which ClaimButtonClicked passes back; CloseNode
 * clears them along with the texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAchievementItem : MonoBehaviour
{
    public UISprite itemBGSprite;
    public UITexture itemTexture;
    public UISprite extraSprite;
    public UILabel itemCountLabel;
    public UISprite mask;
    public UILabel titleLabel;
    public UIProgressBar progressBar;
    public UILabel progressLabel;
    public UIButton claimButton;
    public UILabel inProgressLabel;
    public GameObject achievedObject;

    protected ButtonClickedCallback callback;
    protected string achievementId;
    /// <summary>
    /// Maps achievement types to localization keys for the title format; a type not in the map
    /// gives an empty title.
    /// </summary>
    private static Dictionary<string, string> achievIdsMap;
    private Color inProgressCountColor = new Color32(139, 165, 201, 255);

    public delegate void ButtonClickedCallback(UIAchievementItem item, string achievementId);

    static UIAchievementItem()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add("EventVPScore", "IDS_ACHI_EVENTVPSCORE");
        map.Add("PVPPlayMatch", "IDS_ACHI_PVPPLAYMATCH");
        map.Add("PVPWinMatch", "IDS_ACHI_PVPWINMATCH");
        map.Add("PVPRevenge", "IDS_ACHI_PVPREVENGE");
        map.Add("PVPScore", "IDS_ACHI_PVPSCORE");

        achievIdsMap = map;
    }

    private string GetDesc(string type)
    {
        if (achievIdsMap.ContainsKey(type))
            return Localization.instance.Get(achievIdsMap[type]);
        else
            return string.Empty;
    }

    public void UpdateContent(AchievementData achieveData, bool achieved, ButtonClickedCallback callback)
    {
        this.callback = callback;
        achievementId = achieveData.achievementId;

        AchievementData.Item rewardItem = achieveData.GetRewardItem();
        extraSprite.enabled = false;
        // Currency rewards use the currency table's icon and background; other rewards use item
        // display data, a rarity background and an optional groove overlay.
        if (rewardItem.isCurrency)
        {
            CurrencyData cd = EWDataManager.Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData").GetCurrencyData(rewardItem.itemId);
            itemTexture.mainTexture = EWDataManager.Instance.LoadData(cd._icon) as Texture2D;
            itemBGSprite.spriteName = UIUtils.GetCurrencyBgSpriteName(cd._id);
        }
        else
        {
            ItemDisplayDataList dataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");

            ItemDisplayData ctd = dataList.GetItemDisplayData(rewardItem.itemId);
            itemBGSprite.spriteName = UIUtils.GetItemBgSpriteName(ctd.itemRareLevel);
            itemTexture.mainTexture = EWDataManager.Instance.LoadData(ctd.GetIconPath()) as Texture2D;
            if (!string.IsNullOrEmpty(ctd.grooveIcon))
            {
                extraSprite.enabled = true;
                extraSprite.spriteName = ctd.grooveIcon;
            }
        }
        // The count label is shown only when more than one is given.
        itemCountLabel.gameObject.SetActive(rewardItem.count > 1);
        if (rewardItem.count > 1)
        {
            itemCountLabel.text = rewardItem.count.ToString();
        }

        int curScore = achieveData.curScore;
        // The localized format receives the required score as its first argument.
        titleLabel.text = string.Format(GetDesc(achieveData.achievementType), achieveData.scoreRequired);
        progressBar.value = (float)curScore / achieveData.scoreRequired;
        // Progress text is capped at the requirement, so 12 of 10 shows 10/10, while the bar is
        // given the raw ratio 1.2.
        progressLabel.text = string.Format("{0}/{1}", curScore > achieveData.scoreRequired ? achieveData.scoreRequired : curScore, achieveData.scoreRequired);

        bool inProgress = curScore < achieveData.scoreRequired;
        inProgressLabel.gameObject.SetActive(inProgress);

        achievedObject.SetActive(achieved);

        // Claimable means the target is reached and not yet claimed. It shows the button, the full
        // bar alpha and the mask, and uses normal text color instead of the dimmed one.
        bool canClaim = curScore >= achieveData.scoreRequired && !achieved;
        claimButton.gameObject.SetActive(canClaim);
        progressBar.foregroundWidget.alpha = canClaim ? 1 : 0.7f;
        mask.enabled = canClaim;

        titleLabel.color = canClaim ? UIUtils.normalTextColor : inProgressCountColor;
        progressLabel.color = canClaim ? UIUtils.normalTextColor : inProgressCountColor;

        UIUtils.AddItemIconTouchCallbak(itemTexture.gameObject, rewardItem.itemId);
    }

    /// <summary>
    /// Does nothing after CloseNode has cleared the callback.
    /// </summary>
    public void ClaimButtonClicked()
    {
        if (callback != null)
        {
            callback(this, achievementId);
        }
    }

    public void CloseNode()
    {
        itemTexture.mainTexture = null;
        achievementId = null;
        callback = null;
    }
}
