/*
 * Shows a gacha pity counter: how many pulls remain until the next guaranteed reward, a progress
 * bar, and either that reward's icon or a question mark. SetAnimInfo must run before
 * PlayAnimation, because the coroutine reads the stored gift list and starting rounds, and
 * needShowAnim reports whether such info is pending. The coroutine moves and enlarges the panel,
 * then fills the bar once per guarantee reached and reveals one gift after each fill. It ends with
 * UpdateContent, which also serves as the plain refresh when no animation plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGachaGuarantee : MonoBehaviour
{
    public class GiftAnimInfo
    {
        public List<ItemReward> items;
        public int startRound;
        public int startTotalRound;

        public GiftAnimInfo(List<ItemReward> items, int beforeRound, int afterRound, int beforeTotalRound)
        {
            this.items = items;
            this.startRound = beforeRound;
            this.startTotalRound = beforeTotalRound;
        }
    }

    /// <summary>
    /// Set by SetAnimInfo and cleared at the end of StartAnimation; the coroutine and ShowGiftItem
    /// read it throughout.
    /// </summary>
    private GiftAnimInfo animInfo;
    private UIWidget contentContainer;
    private UIProgressBar progressBar;
    private UILabel nMoreTimesLabel;
    private UILabel progressLabel;
    private UITexture nextItemTexture;
    private UISprite guaranteeBGSprite;
    private UISprite questionSprite;
    private UISprite mask;
    private ParticleSystem hitItemParticle;
    private ParticleSystem exploreParticle;
    /// <summary>
    /// Read from the NormalPosition and TargetPosition markers in Start; the panel rests at
    /// normalPos and travels to targetPos while animating.
    /// </summary>
    private Vector3 normalPos;
    private Vector3 targetPos;
    private UIGrid grid;
    private UISprite itemTemplate;
    private GameObject tweener;

    public bool needShowAnim
    {
        get { return this.animInfo != null; }
    }

    void Awake()
    {
        this.contentContainer = transform.FindChild("Guarantee").GetComponent<UIWidget>();
        this.nMoreTimesLabel = transform.FindChild("Guarantee/NTimes").GetComponent<UILabel>();
        this.progressLabel = transform.FindChild("Guarantee/ProgressLabel").GetComponent<UILabel>();
        this.progressBar = transform.FindChild("Guarantee/ProgressBar").GetComponent<UIProgressBar>();
        this.nextItemTexture = transform.FindChild("Guarantee/IconBGSprite/NextItemTexture").GetComponent<UITexture>();
        this.guaranteeBGSprite = transform.FindChild("Guarantee/IconBGSprite").GetComponent<UISprite>();
        this.questionSprite = transform.FindChild("Guarantee/IconBGSprite/QuestionMarkSprite").GetComponent<UISprite>();

        this.grid = transform.FindChild("TargetPosition/Grid").GetComponent<UIGrid>();
        this.itemTemplate = transform.FindChild("TargetPosition/Grid/ItemTemplate").GetComponent<UISprite>();
        // Moving the template out of the grid leaves only the clones made in StartAnimation as
        // grid children, so grid.GetChild(i) is gift i and CloseAnimationPanel can destroy every
        // child while the template survives.
        this.itemTemplate.transform.parent = this.grid.transform.parent;
        this.itemTemplate.gameObject.SetActive(false);
        this.hitItemParticle = transform.FindChild("Guarantee/IconBGSprite/Box").GetComponent<ParticleSystem>();
        this.exploreParticle = transform.FindChild("TargetPosition/ShanGuang").GetComponent<ParticleSystem>();

        this.mask = transform.FindChild("Mask").GetComponent<UISprite>();
    }

    void Start()
    {
        this.normalPos = transform.FindChild("NormalPosition").localPosition;
        this.targetPos = transform.FindChild("TargetPosition").localPosition;

        // Reset places the panel at normalPos, so it must run after the positions above are read.
        Reset();
    }

    private void Reset()
    {
        this.mask.gameObject.SetActive(false);
        this.contentContainer.transform.localPosition = normalPos;
    }

    public void SetAnimInfo(List<ItemReward> giftItems, int beforeRound, int afterRound, int beforeTotalRound)
    {
        this.animInfo = new GiftAnimInfo(giftItems, beforeRound, afterRound, beforeTotalRound);
    }

    /// <summary>
    /// 启动动画演出功能，主体是礼盒信息播放的协程
    /// </summary>
    public void PlayAnimation(GachaItem item)
    {
        StartCoroutine(StartAnimation(item));
    }

    private IEnumerator StartAnimation(GachaItem item)
    {
        this.mask.gameObject.SetActive(true);
        // One blank slot per gift; the sprite name is cleared so the slots look empty until
        // ShowGiftItem fills them in order.
        for (int i = 0; i < this.animInfo.items.Count; i++)
        {
            GameObject go = NGUITools.AddChild(this.grid.gameObject, this.itemTemplate.gameObject);
            go.SetActive(true);
            go.GetComponent<UISprite>().spriteName = string.Empty;
        }
        this.grid.Reposition();

        float delay = 0.3f;
        yield return new WaitForSeconds(delay);

        // 大界面往中间移动，且变大
        float duration = 0.16f;
        // Begin adds or reuses a TweenPosition on the container; CloseAnimationPanel later plays
        // this same component in reverse.
        TweenPosition posTweener = UITweener.Begin<TweenPosition>(contentContainer.gameObject, duration);
        posTweener.from = normalPos;
        posTweener.to = targetPos;
        posTweener.PlayForward();

        float scaleFactor = 1.5f;
        TweenScale scaleTweener = UITweener.Begin<TweenScale>(contentContainer.gameObject, duration);
        scaleTweener.from = Vector3.one;
        scaleTweener.to = Vector3.one * scaleFactor;
        scaleTweener.PlayForward();
        yield return new WaitForSeconds(scaleTweener.duration);

        // 停留一下变小
        duration = 0.1f;
        scaleTweener.duration = duration;
        scaleTweener.from = Vector3.one * scaleFactor;
        scaleTweener.to = Vector3.one;
        // The finished scale tween is reused with from and to swapped, so it has to be reset to
        // restart from 1.5 instead of staying at its end.
        scaleTweener.ResetToBeginning();
        scaleTweener.PlayForward();
        yield return new WaitForSeconds(scaleTweener.duration);

        int round = this.animInfo.startRound;
        bool isFirstRound = true;
        // Runs Count + 1 times: each of the first Count passes fills the bar to full and reveals
        // one gift, and the extra last pass fills only to the live progress and reveals nothing.
        for (int i = 0; i <= this.animInfo.items.Count; i++)
        {
            // Picks which guarantee table GetGuaranteeInfo uses: first-round while total pulls are
            // under one cycle, never when the cycle was complete before these gifts, otherwise
            // first-round until round wraps. Example: startRound 8 and a cycle of 10 give true at
            // round 8; after round resets to 0, 0 >= 8 gives false.
            if (item._totalCount < item.GetMaxRoundCycle())
            {
                isFirstRound = true;
            }
            else
            {
                if (this.animInfo.startTotalRound >= item.GetMaxRoundCycle())
                {
                    isFirstRound = false;
                }
                else
                {
                    isFirstRound = round >= this.animInfo.startRound;
                }

            }
            GachaGuarantee g = item.GetGuaranteeInfo(round, isFirstRound);
            UpdateHitItem(g);

            int nMoreCount = g._round - round;
            this.nMoreTimesLabel.text = nMoreCount.ToString();

            // Starting fill, e.g. guarantee at round 10 from round 7 with interval 10 leaves 3
            // pulls and starts at 0.7.
            float progress = (float)(g._interval - nMoreCount) / (float)g._interval;
            float targetProgress = 1.0f;
            // On the last pass the target is the live position, e.g. guarantee round 10, _curRound
            // 9 and interval 10 give 0.9.
            if (i == this.animInfo.items.Count)
            {
                // 当前进度，round为上一个道具的round，而_curRound则为启动礼盒动画时当前的round
                targetProgress = (float)(g._interval - (g._round - item._curRound)) / (float)g._interval;
            }

            // Adds frame time directly, so the bar fills at one full bar per second whatever the
            // interval; Min keeps the last step from overshooting, and CeilToInt turns progress
            // 0.72 with interval 10 into 3 pulls left.
            while (progress <= targetProgress)
            {
                progress += Time.deltaTime;
                this.progressBar.value = Mathf.Min(progress, targetProgress);
                this.progressBar.foregroundWidget.alpha = (this.progressBar.value == 0.0f) ? 0 : 1;
                nMoreCount = Mathf.CeilToInt((1.0f - progress) * g._interval);
                this.nMoreTimesLabel.text = nMoreCount.ToString();
                this.progressLabel.text = string.Format("{0}/{1}", g._interval - nMoreCount, g._interval);
                yield return new WaitForEndOfFrame();
            }

            // The next pass starts from the guarantee just reached; reaching the full cycle wraps
            // round to 0, which is what flips isFirstRound in the partial-cycle case.
            round = g._round;
            if (item.GetMaxRoundCycle() == round)
            {
                round = 0;
            }

            if (i < this.animInfo.items.Count)
            {
                hitItemParticle.Play();
                yield return new WaitForSeconds(0.5f);

                exploreParticle.transform.position = grid.GetChild(i).position;
                exploreParticle.Play();
                yield return new WaitForSeconds(0.1f);

                ShowGiftItem(this.animInfo.items, i);
            }
            yield return new WaitForSeconds(0.3f);
        }

        UpdateContent(item);

        // Closing is wired only here, after every gift has been revealed.
        UIEventListener.Get(this.mask.gameObject).onClick = CloseAnimationPanel;

        for (int i = 0; i < this.animInfo.items.Count; ++i)
        {
            UIUtils.AddItemIconTouchCallbak(grid.GetChild(i).gameObject, this.animInfo.items[i]._itemID, null,
                this.animInfo.items[i]._itemSlotIndex);
        }

        this.animInfo = null;
    }

    /// <summary>
    /// Fills slot index with the gift's rarity background, icon and groove sprite, then fades it in
    /// over 0.14 s while the slot's own scale tween runs for 0.14 / 0.65, about 0.215 s.
    /// </summary>
    private void ShowGiftItem(List<ItemReward> items, int index)
    {
        float duration = 0.14f;

        Transform trs = grid.GetChild(index);
        trs.gameObject.SetActive(true);
        trs.GetComponent<UISprite>().spriteName = UIUtils.GetItemBgSpriteName(this.animInfo.items[index]._rareLvl);
        UITexture texture = trs.GetComponentInChildren<UITexture>();
        texture.mainTexture = EWDataManager.Instance.LoadData(this.animInfo.items[index]._iconPath) as Texture2D;
        texture.GetComponentInChildren<UISprite>().spriteName = this.animInfo.items[index]._grooveName;

        TweenAlpha alphaTweener = UITweener.Begin<TweenAlpha>(trs.gameObject, duration);
        alphaTweener.from = 0.0f;
        alphaTweener.to = 1.0f;
        alphaTweener.PlayForward();

        TweenScale scaleTweener = trs.GetComponent<TweenScale>();
        scaleTweener.enabled = true;
        scaleTweener.duration = duration / 0.65f;
        scaleTweener.ResetToBeginning();
        scaleTweener.PlayForward();
    }

    /// <summary>
    /// Destroys the gift slots, unhooks itself from the mask, and reverses the TweenPosition added
    /// in StartAnimation to send the panel back to normalPos.
    /// </summary>
    private void CloseAnimationPanel(GameObject go)
    {
        foreach (Transform child in grid.transform)
        {
            Destroy(child.gameObject);
        }
        UIEventListener.Get(this.mask.gameObject).onClick = null;

        TweenPosition posTweener = this.contentContainer.gameObject.GetComponent<TweenPosition>();
        posTweener.PlayReverse();

        this.mask.gameObject.SetActive(false);
    }

    /// <summary>
    /// With no guarantee config it logs and leaves the display as it was. Example: guarantee round
    /// 30, _curRound 27, interval 10 give 3 left, label 7/10 and bar value 0.7.
    /// </summary>
    public void UpdateContent(GachaItem item)
    {
        GachaGuarantee curGuarantee = item.GetCurrentGuarantee();
        if (curGuarantee == null)
        {
            LoggerSingleton<AppLogger>.Error("No Gacha Guarantee Config!");
            return;
        }

        int nMoreGachaCounts = curGuarantee._round - item._curRound;
        this.nMoreTimesLabel.text = nMoreGachaCounts.ToString();
        this.progressLabel.text = string.Format("{0}/{1}", curGuarantee._interval - nMoreGachaCounts, curGuarantee._interval);
        this.progressBar.value = (float)(curGuarantee._interval - nMoreGachaCounts) / (float)curGuarantee._interval;
        this.progressBar.foregroundWidget.alpha = (this.progressBar.value == 0.0f) ? 0 : 1;

        UpdateHitItem(curGuarantee);
    }

    /// <summary>
    /// A reward ID with display data shows its icon, rarity background and a touch callback; an ID
    /// without display data shows a question mark on rarity 0; no ID shows a question mark on the
    /// group's quality. Both question-mark cases drop the touch callback.
    /// </summary>
    private void UpdateHitItem(GachaGuarantee guaranteeInfo)
    {
        if (!string.IsNullOrEmpty(guaranteeInfo._hitItemID))
        {
            ItemDisplayDataList itemDB = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
            ItemDisplayData itemDisplayData = itemDB.GetItemDisplayData(guaranteeInfo._hitItemID);
            if (itemDisplayData != null)
            {
                this.nextItemTexture.mainTexture = EWDataManager.Instance.LoadData(itemDisplayData.GetIconPath()) as Texture2D;
                this.guaranteeBGSprite.spriteName = UIUtils.GetItemBgSpriteName(itemDisplayData.itemRareLevel);
                ShowNextItemTexture();
                UIUtils.AddItemIconTouchCallbak(this.guaranteeBGSprite.gameObject, itemDisplayData.itemId);
            }
            else
            {
                ShowQuestionMark(0);
                UIUtils.RemoveIconTouchCallback(this.guaranteeBGSprite.gameObject);
            }
        }
        else
        {
            UIUtils.RemoveIconTouchCallback(this.guaranteeBGSprite.gameObject);
            ShowQuestionMark(guaranteeInfo._hitGroupQuality);
        }
    }
    
    public void CloseNode()
    {
        this.nextItemTexture.mainTexture = null;
    }

    private void ShowQuestionMark(int rareLevel)
    {
        this.guaranteeBGSprite.spriteName = UIUtils.GetItemBgSpriteName(rareLevel);
        this.questionSprite.enabled = true;
        this.nextItemTexture.enabled = false;
    }

    private void ShowNextItemTexture()
    {
        this.questionSprite.enabled = false;
        this.nextItemTexture.enabled = true;
    }
}
