/*
 * Shows the rewards of a gacha draw. OpenNode stores them in a static list before opening the
 * node; OnOpenNode fills one prebuilt grid slot per reward, hides the rest and plays a separate
 * gacha animation prefab while the frame is hidden. When that animation finishes, or skip is
 * pressed, the frame returns and the slots are revealed one at a time, ending with the continue
 * button and icon touch callbacks enabled. Closing clears the static list and the slot textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Wraps one prebuilt result slot; the constructor expects IconTexture and AttrLabel children and a
/// UISprite under the icon.
/// </summary>
class Item
{
    public Item(GameObject go)
    {
        this.bgSprite = go.GetComponent<UISprite>();
        this.iconTexture = go.transform.FindChild("IconTexture").GetComponent<UITexture>();
        this.extraSprite = this.iconTexture.GetComponentInChildren<UISprite>();
        this.attrLabel = go.transform.FindChild("AttrLabel").GetComponent<UILabel>();
    }

    public UISprite bgSprite
    {
        get;
        private set;
    }

    public UITexture iconTexture
    {
        get;
        private set;
    }

    public UISprite extraSprite
    {
        get;
        private set;
    }

    public UILabel attrLabel
    {
        get;
        private set;
    }

    public bool isGoldItem
    {
        get;
        private set;
    }

    public void UpdateContent(InventoryStorage myStorage, ItemReward config)
    {
        // Rarity 5 counts as gold, which makes AnimateItems shake the board and play a different
        // sound.
        this.isGoldItem = (config._rareLvl == 5);
        this.iconTexture.mainTexture = EWDataManager.Instance.LoadData(config._iconPath) as Texture2D;
        this.extraSprite.spriteName = config._grooveName;
        // Currency rewards take their background from the item ID instead of the rarity.
        if (config._isCurrency)
        {
            this.bgSprite.spriteName = UIUtils.GetCurrencyBgSpriteName(config._itemID);
        }
        else
        {
            this.bgSprite.spriteName = UIUtils.GetItemBgSpriteName(config._rareLvl);
        }
        this.attrLabel.text = GachaUtils.GetGearScoreCompareString(myStorage, config);
    }
}

public class UIGachaResultPage : UINodeDelegate
{
    /// <summary>
    /// Static so OpenNode can pass the rewards before the node instance opens; OnCloseNode resets
    /// it to null.
    /// </summary>
    private static List<ItemReward> receivedItems;
    private UIGrid grid;
    public GameObject continueButton;
    public GameObject skipButton;
    private ParticleSystem particleEffect;
    private Animation boardVibrateAnim;
    private UIGachaAnim uiGachaAnim;
    private GameObject levelRoot;
    private GameObject decorations;
    private GameObject items;
    private List<Item> uiItems;
    private int bgDepth;
    private int textureDepth;
    private int labelDepth;
    private float firstAnimDelay = 0.3f;

    public static void OpenNode(List<ItemReward> receivedItems)
    {
        UIGachaResultPage.receivedItems = receivedItems;
        UIManager.Instance.OpenNodeOnTop("UIGachaResultPage");
    }

    void Awake()
    {
        this.boardVibrateAnim = transform.FindChild("Frame").animation;
        this.particleEffect = transform.FindChild("Frame/Decorations/congratulations").GetComponent<ParticleSystem>();
        this.grid = transform.FindChild("Frame/Items").GetComponent<UIGrid>();
        this.continueButton = transform.FindChild("Frame/ContinueButton").gameObject;
        this.skipButton = transform.FindChild("Frame/SkipButton").gameObject;
        this.decorations = transform.FindChild("Frame/Decorations").gameObject;
        this.items = transform.FindChild("Frame/Items").gameObject;
        this.uiItems = new List<Item>();

        foreach (Transform trans in grid.transform)
        {
            Item item = new Item(trans.gameObject);
            this.uiItems.Add(item);
        }
        // The first slot's depths become the resting depths for every slot, so Awake needs at
        // least one grid child and all slots are assumed to share this layering.
        this.bgDepth = uiItems[0].bgSprite.depth;
        this.textureDepth = uiItems[0].iconTexture.depth;
        this.labelDepth = uiItems[0].attrLabel.depth;
    }

    public override void OnOpenNode()
    {
        InventoryStorage myStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
        // There must be no more rewards than prebuilt slots, or uiItems is indexed past its end.
        for (int i = 0; i < receivedItems.Count; i++)
        {
            this.uiItems[i].bgSprite.gameObject.SetActive(true);
            this.uiItems[i].UpdateContent(myStorage, receivedItems[i]);
        }

        for (int i = receivedItems.Count; i < uiItems.Count; i++)
        {
            this.uiItems[i].bgSprite.gameObject.SetActive(false);
        }

        this.grid.Reposition();
        StartGachaAnim();

        // gacha on open ResultPage event
        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenGachaResultPage);
    }

    public override void OnCloseNode()
    {
        // gacha on close ResultPage event
        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnCloseGachaResultPage);

        receivedItems = null;
        for (int i = 0; i < uiItems.Count; ++i)
        {
            uiItems[i].iconTexture.mainTexture = null;
            UIUtils.RemoveIconTouchCallback(uiItems[i].bgSprite.gameObject);
        }
        base.OnCloseNode();
    }

    private IEnumerator StartAnimation()
    {
        Vector3 origPos = this.grid.transform.localPosition;
        // Shifts the grid 1000 units up for one frame, then hides every slot and restores the
        // position before the one-by-one reveal.
        this.grid.transform.localPosition = new Vector3(origPos.x, origPos.y + 1000, 0);
        yield return new WaitForEndOfFrame();

        foreach (Item item in this.uiItems)
        {
            SetItemActive(item, false);
        }
        this.grid.transform.localPosition = origPos;

        // 显示动画结束，播放者启动各个Gift的动画
        this.StartCoroutine("AnimateItems");
    }

    private IEnumerator AnimateItems()
    {
        yield return new WaitForSeconds(firstAnimDelay);

        int index = 0;
        while (index < receivedItems.Count)
        {
            Item item = this.uiItems[index];
            item.bgSprite.gameObject.SetActive(true);

            // Raised to 500 so the slot draws above its neighbours while it scales in, then set
            // back to the cached depths after the tween.
            item.bgSprite.depth = 500;
            item.iconTexture.depth = item.bgSprite.depth + 1;
            item.attrLabel.depth = item.iconTexture.depth + 1;

            TweenScale tween = item.bgSprite.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();

            if (item.isGoldItem)
            {
                // The shake starts at 40% of the pop-in, e.g. 0.2 s into a 0.5 s tween.
                this.Invoke("VibrateBoard", tween.duration * 0.4f);
                SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");
            }
            else
            {
                SoundManager.Instance.PlaySoundEffect("sfx_menu_drop");
            }
            yield return new WaitForSeconds(tween.duration);

            item.bgSprite.depth = bgDepth;
            item.iconTexture.depth = textureDepth;
            item.attrLabel.depth = labelDepth;
            index++;
        }
        AllAnimFinishedCallback();
    }

    private void VibrateBoard()
    {
        // Stopping first restarts the shake when another gold item triggers it mid-play.
        this.boardVibrateAnim.Stop();
        this.boardVibrateAnim.Play();
    }

    /// <summary>
    /// Shared end state for the normal finish and for skip: continue on, skip off, every reward
    /// slot shown with its collider and a detail touch callback.
    /// </summary>
    private void AllAnimFinishedCallback()
    {
        this.continueButton.SetActive(true);
        this.continueButton.GetComponent<UIButton>().isEnabled = true;

        this.skipButton.SetActive(false);

        for (int i = 0; i < receivedItems.Count; i++)
        {
            SetItemActive(this.uiItems[i], true);
            UIUtils.AddItemIconTouchCallbak(this.uiItems[i].bgSprite.gameObject, receivedItems[i]._itemID, null,
                receivedItems[i]._itemSlotIndex);
        }

        // gacha on animation all finished
        Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnGachaAnimAllFinished); 
    }

    private void SetItemActive(Item item, bool active)
    {
        item.bgSprite.gameObject.SetActive(active);
        item.bgSprite.collider.enabled = active;
    }

    private void StartGachaAnim()
    {
        // Hides the scene under level_root, found once by name and cached, plus the frame contents
        // until OnGachaAnimFinished brings them back.
        GameObject go = EWDataManager.Instance.LoadData("Assets/UI/UINodes/Gacha/UIGachaAnim.prefab") as GameObject;
        this.uiGachaAnim = (Instantiate(go) as GameObject).GetComponent<UIGachaAnim>();
        this.uiGachaAnim.onGachaAnimFinished = OnGachaAnimFinished;

        if (this.levelRoot == null)
        {
            this.levelRoot = GameObject.Find("level_root");
        }

        this.levelRoot.SetActive(false);

        this.decorations.SetActive(false);
        this.items.SetActive(false);
        this.continueButton.SetActive(false);
        this.skipButton.SetActive(true);
        // The skip button stays active, but its label shows only for multi-reward draws.
        this.skipButton.GetComponent<UILabel>().enabled = (receivedItems.Count > 1);
    }

    private void OnGachaAnimFinished()
    {
        StopGachaAnim();
        this.StartCoroutine("StartAnimation");
    }

    private void StopGachaAnim()
    {
        if (this.uiGachaAnim != null)
        {
            GameObject.Destroy(this.uiGachaAnim.gameObject);
            this.uiGachaAnim = null;
        }

        this.levelRoot.SetActive(true);

        this.decorations.SetActive(true);
        this.items.SetActive(true);

        if (!this.particleEffect.isPlaying)
        {
            this.particleEffect.Play();            
        }
    }

    /// <summary>
    /// Skip may come during the prefab or during the reveal; stopping by name works because both
    /// coroutines were started by name, and AllAnimFinishedCallback then shows every slot directly.
    /// </summary>
    private void Message_SkipButton()
    {
        StopGachaAnim();
        this.StopCoroutine("StartAnimation");
        this.StopCoroutine("AnimateItems");
        this.VibrateBoard();
        this.AllAnimFinishedCallback();
    }

    private void Message_ContinueButton()
    {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
        UIManager.Instance.CloseTopNode("UIGachaResultPage");
    }
}
