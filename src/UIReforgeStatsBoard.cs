/*
 * Draws one side of the reforge screen: the item icon, sorted attribute lines, the power score and
 * hints. SetState switches between two modes. The initial mode shows the best reachable power
 * score with a tip, and the content mode shows the attribute table and the current score. Each
 * UpdateContent overload calls SetState first, and that call clears the compare text and hides the
 * best icon. ShowBestPsIcon, UpdatePSCompare and UpdateHintLabel therefore take effect only when
 * called after UpdateContent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIReforgeStatsBoard : MonoBehaviour
{
    public UISprite itemBgSprite;
    public UITexture itemTexture;
    public UILabel reforgeTipLabel;

    public UILabel hintLabel;
    public GameObject bestPsObj;
    public UILabel bestPsLabel;
    public UISprite bestPsIcon;

    public UITable table;
    /// <summary>
    /// A fixed pool of labels; attributes beyond its length are dropped.
    /// </summary>
    public UILabel[] attributeLabels;

    public UISprite lineSprite;

    public GameObject curPsObj;
    public UILabel psLabel;
    public UILabel psCompareLabel;

    public void InitItem(ItemDisplayData idd)
    {
        itemBgSprite.spriteName = UIUtils.GetItemBgSpriteName(idd.itemRareLevel);
        itemTexture.mainTexture = EWDataManager.Instance.LoadData(idd.GetIconPath()) as Texture2D;
    }

    public void UpdateContent(List<KeyValuePair<string, float>> baseAttrs, List<KeyValuePair<string, float>> extraAttrs, int ps)
    {
        SetState(false);

        UIAttributeOrderList orderList = EWDataManager.Instance.GetObjFromCache<UIAttributeOrderList>("Assets/UI/ScriptObjects/UIAttributeOrderList.asset");
        // Both lists are sorted in place by the order in the UIAttributeOrderList asset, so the
        // caller's lists get reordered.
        baseAttrs.Sort(delegate(KeyValuePair<string, float> x, KeyValuePair<string, float> y){
            return orderList.GetAttributeOrder(x.Key).CompareTo(orderList.GetAttributeOrder(y.Key));
        });
        extraAttrs.Sort(delegate(KeyValuePair<string, float> x, KeyValuePair<string, float> y){
            return orderList.GetAttributeOrder(x.Key).CompareTo(orderList.GetAttributeOrder(y.Key));
        });

        psLabel.text = ps.ToString();

        // Base rows fill the pool first and extra rows continue from the same index, and any
        // labels left over are hidden. Example: with 3 labels, 2 base and 2 extra, both base rows
        // and one extra row show.
        int labelIndex = 0;
        for(int i = 0; i < baseAttrs.Count; ++i)
        {
            if(labelIndex >= attributeLabels.Length)
                break;

            string content = UIUtils.GetAttributeWithId(baseAttrs[i].Key, baseAttrs[i].Value);

            UILabel label = attributeLabels[labelIndex++];
            label.text = content;
            label.gameObject.SetActive(true);
            label.color = UIUtils.baseAttrTextColor;
        }

        for (int i = 0; i < extraAttrs.Count; ++i)
        {
            if (labelIndex >= attributeLabels.Length)
                break;

            string content = UIUtils.GetAttributeWithId(extraAttrs[i].Key, extraAttrs[i].Value);

            UILabel label = attributeLabels[labelIndex++];
            label.text = content;
            label.gameObject.SetActive(true);
            label.color = UIUtils.extraAttrTextColor;
        }

        for (; labelIndex < attributeLabels.Length; ++labelIndex)
        {
            attributeLabels[labelIndex].gameObject.SetActive(false);
        }

        // With no extra rows the divider is hidden; otherwise its sibling index is set to
        // baseAttrs.Count before Reposition, so its position follows the number of base rows.
        if (extraAttrs.Count == 0)
        {
            lineSprite.gameObject.SetActive(false);
        }
        else
        {
            lineSprite.gameObject.SetActive(true);
            lineSprite.transform.SetSiblingIndex(baseAttrs.Count);
        }

        table.Reposition();
    }

    /// <summary>
    /// delta that increasing ps
    /// </summary>
    /// <param name='delta'>
    /// A desired reforge ps increasing.
    /// </param>
    public void UpdatePSCompare(int delta)
    {
        // Zero shows nothing; otherwise the size of the change appears in parentheses with a sign,
        // inside NGUI color tags. Example: -7 becomes -(7).
        if(delta == 0)
        {
            psCompareLabel.text = string.Empty;
        }
        else if(delta > 0)
        {
            psCompareLabel.text = string.Format("[00ff00]+({0})[-]", delta);
        }
        else
        {
            psCompareLabel.text = string.Format("[ff0000]-({0})[-]", -delta);
        }
    }

    public void ShowBestPsIcon()
    {
        bestPsIcon.enabled = true;
    }

    public void UpdateHintLabel(string text)
    {
        hintLabel.text = text;
    }

    public void UpdateContent(int bestPs)
    {
        SetState(true);

        bestPsLabel.text = bestPs.ToString();
    }

    /// <summary>
    /// True shows the best-ps block and the tip and hides the table and the current score; false
    /// does the reverse. Both modes clear the compare text and hide the best icon.
    /// </summary>
    private void SetState(bool initial)
    {
        table.gameObject.SetActive(!initial);
        curPsObj.gameObject.SetActive(!initial);

        bestPsObj.SetActive(initial);
        reforgeTipLabel.enabled = initial;
        hintLabel.text = initial ? Localization.instance.Get("IDS_REFORGE_BEST_PS") : string.Empty;

        psCompareLabel.text = string.Empty;
        bestPsIcon.enabled = false;
    }

    public void CloseNode()
    {
        itemTexture.mainTexture = null;
    }
}
