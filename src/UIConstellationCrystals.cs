/*
 * Shows the crystal inventory for one socket. UpdateContent lists the player's crystals of the
 * socket's type, highest level first, in pooled table cells, and sets the name, attribute and hint
 * labels and the embed and upgrade buttons. Clicking a cell runs CrystalItemSelected, which
 * records selectedId for the owning screen to embed or upgrade, moves the highlight and recomputes
 * the buttons. Selection relies on the storage and the starmap and socket ids stored by the last
 * UpdateContent, so that call must come first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UIConstellationCrystals : UIConstellationBaseAnimPanel
{
    UILabel nameLabel;
    UILabel attrLabel;
    UILabel upgradeHintLabel;
    UILabel emptyHintLabel;
    UITable table;
    UISprite highlight;
    UIButton embedButton;
    UIButton upgradeButton;
    UILabel upgradeCountLabel;
    UIButton shopButton;

    /// <summary>
    /// Set by UpdateContent, read by CrystalItemSelected, and cleared by OnCloseNode.
    /// </summary>
    InventoryStorage storage;
    string starmapId;
    string socketId;

    /// <summary>
    /// Item id of the clicked cell, since each cell is renamed to its item id. It is null until a
    /// cell is chosen and after close.
    /// </summary>
    public string selectedId { get; private set; }

    /// <summary>
    /// Holds one cell's widgets. The constructor expects a texture with a sprite under it, plus
    /// children named CountLabel and UpLabel.
    /// </summary>
    class UICrystal
    {
        public GameObject root;
        public UISprite bgSprite;
        public UITexture texture;
        public UISprite extraSprite;
        public UILabel countLabel;
        public UILabel upLabel;

        public UICrystal(GameObject go)
        {
            root = go;
            bgSprite = root.GetComponent<UISprite>();
            texture = root.GetComponentInChildren<UITexture>();
            extraSprite = texture.GetComponentInChildren<UISprite>();
            countLabel = root.transform.FindChild("CountLabel").GetComponent<UILabel>();
            upLabel = root.transform.FindChild("UpLabel").GetComponent<UILabel>();
        }
    }
    /// <summary>
    /// Cell pool. The first entry is the template cell from the prefab; extra cells are cloned from
    /// it on demand and are only deactivated, never removed.
    /// </summary>
    List<UICrystal> crystals = new List<UICrystal>();


    protected override void Awake()
    {
        base.Awake();

        Transform t = this.transform;
        nameLabel = t.FindChild("Container/BasicInfo/NameLabel").GetComponent<UILabel>();
        attrLabel = t.FindChild("Container/BasicInfo/AttrLabel").GetComponent<UILabel>();
        upgradeHintLabel = t.FindChild("Container/BasicInfo/UpgradeHintLabel").GetComponent<UILabel>();

        emptyHintLabel = t.FindChild("Container/Crystals/HintLabel").GetComponent<UILabel>();
        table = t.FindChild("Container/Crystals/Table").GetComponent<UITable>();

        embedButton = t.FindChild("Container/EmbedButton").GetComponent<UIButton>();
        upgradeButton = t.FindChild("Container/UpgradeCrystalButton").GetComponent<UIButton>();
        upgradeCountLabel = t.FindChild("Container/UpgradeCrystalButton/CountLabel").GetComponent<UILabel>();

        shopButton = t.FindChild("Container/Crystals/CrystalShopButton").GetComponent<UIButton>();

        // init table template        
        GameObject go = table.transform.FindChild("Crystal").gameObject;
        UICrystal c = new UICrystal(go);
        crystals.Add(c);

        highlight = t.FindChild("Container/Crystals/Highlight").GetComponent<UISprite>();
    }
	
    /// <summary>
    /// Releases the cell textures and forgets the storage, ids and selection, while the cells stay
    /// in the pool for reuse.
    /// </summary>
    public void OnCloseNode()
    {
        for (int i = 0; i < crystals.Count; ++i)
            crystals[i].texture.mainTexture = null;

        storage = null;

        selectedId = null;
        starmapId = null;
        socketId = null;
    }

    public void UpdateContent(InventoryStorage storage, string starmapId, string socketId)
    {
        this.starmapId = starmapId;
        this.socketId = socketId;
        highlight.gameObject.SetActive(false);

        this.storage = storage;
        ConstellationConfig config = ConstellationManager.Instance.configMap[starmapId];
        ConstellationConfig.Socket socket = config.GetSocket(socketId);

        // check level unlocked
        bool isUnlocked = socket.enableLevel <= PlayerAccountManager.Instance.accountInfo.curRoleInfo.level;
        // If the socket's enableLevel is above the role's level, no crystals and no shop button
        // are shown, only the unlock-level hint below.
        shopButton.gameObject.SetActive(isUnlocked);
        
        int type = socket.type;
        List<InventoryItemCrystal> crystalsOfType = isUnlocked ? storage.GetCrystalsOfType(type) : new List<InventoryItemCrystal>();
        // sort by level high to low
        crystalsOfType.Sort( (InventoryItemCrystal x, InventoryItemCrystal y) =>{
            // Sorts by _level in descending order. Equal levels compare as 0, and List.Sort is not
            // stable, so their relative order can vary.
            if(x._level > y._level)
            {
                return -1;
            }
            else if(x._level < y._level)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }   );

        string currSocketedCrystalId = socket.socketedId;
        // -1 marks an empty socket, in which case no cell shows the up label.
        int currSocketedCrystalLevel = -1;
        if (!string.IsNullOrEmpty(currSocketedCrystalId))
        {
            ItemDisplayData data = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(currSocketedCrystalId);
            currSocketedCrystalLevel = data.level;
        }
        // display items and upLabels
        for (int i = 0; i < crystalsOfType.Count; i++)
        {
            UICrystal c = null;

            if (i < crystals.Count)
            {
                c = crystals[i];
            }
            else
            {
                // Cells beyond the pool size are cloned from the template cell.
                GameObject go = NGUITools.AddChild(table.gameObject, crystals[0].root);
                c = new UICrystal(go);
                crystals.Add(c);
            }

            c.root.SetActive(true);

            // The up label flags crystals above the socketed level; for example, socketed level 3
            // flags levels 4 and higher.
            bool showUpLabel = currSocketedCrystalLevel == -1 ? false : crystalsOfType[i]._level > currSocketedCrystalLevel;
            UpdateCrytalItemUI(c, crystalsOfType[i], showUpLabel);
        }
        // hide rest
        for (int i = crystalsOfType.Count; i < crystals.Count; i++)
        {
            crystals[i].root.SetActive(false);
        }

        // Reposition is skipped when there are no cells to show.
        if(crystalsOfType.Count > 0)
        {
            table.Reposition();
        }


        if (isUnlocked)
        {
            emptyHintLabel.text = Localization.instance.Get("IDS_CRYSTAL_NONE");
            emptyHintLabel.enabled = crystalsOfType.Count <= 0;
        }
        else
        {
            emptyHintLabel.enabled = true;
            emptyHintLabel.text = string.Format(Localization.instance.Get("IDS_SOCKET_UNLOCK_LEVEL"), socket.enableLevel);
        }

        if (string.IsNullOrEmpty(socket.socketedId))
        {
            // smart select
            if (crystalsOfType.Count > 0 && !TutorialManager.Instance.IsTutorialActive("StarMap"))
            {
                // With an empty socket and crystals on hand, the first cell (highest level) is
                // selected automatically, unless the StarMap tutorial is active. Otherwise the
                // panel describes the socket type and hides both buttons.
                CrystalItemSelected(crystals[0].root);
            }
            else
            {
                HideButton(embedButton);
                HideButton(upgradeButton);

                upgradeHintLabel.text = string.Empty;
                nameLabel.text =  Localization.instance.Get("IDS_SOCKET_TYPE_" + socket.type);
                attrLabel.text =  string.Format(Localization.instance.Get("IDS_SOCKET_DESCRIPTION"), Localization.instance.Get("IDS_CRYSTAL_" + socket.type));
            }
        }
        else
        {
            // A filled socket shows embed but disabled. The upgrade count includes the socketed
            // copy: no loose copies gives 1, two loose copies give 3.
            DisableButton(embedButton);
            
            InventoryItemCrystal c = storage.GetCrystal(socket.socketedId);
            int count = c == null ? 1 : c.count + 1;
            UpdateUpgradeCountLabel(count, EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(currSocketedCrystalId).compoundNum);
            UpdateCrystalInfo(socket.socketedId);
            // Upgrade is enabled only when loose copies exist in storage and they have a compound
            // result.
            if (c == null || string.IsNullOrEmpty(c._compoundResult))
            {
                DisableButton(upgradeButton);
            }
            else
            {
                EnableButton(upgradeButton);
            }
        }
    }

    /// <summary>
    /// Selects the active cell whose name equals crystalId. If none matches, only the highlight is
    /// hidden, and selectedId keeps its previous value.
    /// </summary>
    public void SelectCrystal(string crystalId)
    {
        foreach (Transform child in table.transform)
        {
            if (child.gameObject.activeSelf && child.gameObject.name == crystalId)
            {
                CrystalItemSelected(child.gameObject);
                return;
            }
        }

        highlight.gameObject.SetActive(false);
    }

    public void PlayAnimationForCrystal(string crystalId)
    {
        foreach (Transform child in table.transform)
        {
            if (child.gameObject.activeSelf && child.gameObject.name == crystalId)
            {
                return;
            }
        }
    }

    void CrystalItemSelected(GameObject go)
    {
        selectedId = go.name;
        highlight.gameObject.SetActive(true);
        // The highlight is parented to the cell to take its position, then moved under the table's
        // parent. Since reparenting keeps world position, it stays on the cell but outside the
        // table's layout.
        highlight.transform.parent = go.transform;
        highlight.transform.localPosition = Vector3.zero;
        highlight.transform.parent = table.transform.parent;

        UpdateCrystalInfo(selectedId);
        InventoryItemCrystal c = storage.GetCrystal(selectedId);
        EnableButton(embedButton);

        // Upgrade needs a compound result, and the top level has none. Embed is disabled again
        // below when the selection is the crystal already in the socket.
        if (string.IsNullOrEmpty(c._compoundResult))
        {
            DisableButton(upgradeButton);
        }
        else
        {
            EnableButton(upgradeButton);
        }

        bool socketedCrystal = ConstellationManager.Instance.configMap[starmapId].GetSocket(socketId).socketedId == selectedId;
        if(socketedCrystal)
        {
            DisableButton(embedButton);
        }

        // Adds one for the socketed copy, matching the count the owning screen checks before
        // upgrading.
        UpdateUpgradeCountLabel(c.count + (socketedCrystal ? 1 : 0), c._compoundNum);
        // tuto
        TutorialManager.Instance.CheckCondition(TriggerConditions.OnClickStartMapStone);
    }

    /// <summary>
    /// Fills in the name with its level, and the attribute as a percentage or a rounded whole
    /// number depending on the attribute list asset. The hint is green top-level text when there is
    /// no compound result; otherwise it is the tip with compoundNum.
    /// </summary>
    void UpdateCrystalInfo(string crystalId)
    {
        ItemDisplayData data = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(crystalId);

        string name = Localization.instance.Get(data.nameId);
        string displayName = String.Format("{0} {1}", name, Localization.instance.Get(String.Concat("IDS_LEVEL_",data.level)));
        nameLabel.text = displayName;

        // update attributes
        UIAttributeList attrList = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset");
        string attrNumStr = attrList.IsAttributePercentage(data.attributeId) ? UIUtils.GetPercentageString(data.attributeNum) : Mathf.RoundToInt(data.attributeNum).ToString();
        attrLabel.text = UIUtils.GetAttributeWithTitle(data.attributeId, attrNumStr);

        
        if(string.IsNullOrEmpty(data.compoundResult))
        {
            upgradeHintLabel.text = Localization.instance.Get("IDS_CRYSTAL_REACHED_TOP_LEVEL");
            upgradeHintLabel.color = Color.green;
        }
        else
        {
            upgradeHintLabel.text = string.Format(Localization.instance.Get("IDS_UPGRADE_CRYSTAL_TIP"), data.compoundNum);
            upgradeHintLabel.color = UIUtils.grayTextColor;
        }
    }

    void UpdateCrytalItemUI(UICrystal crystal, InventoryItemCrystal myCrystal, bool showUpLabel)
    {
        // Renaming the cell to the item id is how selection and the owning screen identify
        // crystals by GameObject name.
        crystal.root.name = myCrystal.itemID;
        crystal.bgSprite.spriteName = UIUtils.GetItemBgSpriteName(myCrystal.rareLevel);
        crystal.texture.mainTexture = EWDataManager.Instance.LoadData(myCrystal.iconName) as Texture2D;
        crystal.extraSprite.spriteName = myCrystal.grooveIconName;
        crystal.countLabel.text = myCrystal.count.ToString();
        crystal.upLabel.enabled = showUpLabel;

        UIEventListener.Get(crystal.root).onClick = CrystalItemSelected;
    }

    void UpdateUpgradeCountLabel(int count1, int count2)
    {
        // A count2 of zero or less shows the max text. The color turns green once count1 reaches
        // count2, so 3/3 is green and 2/3 is red.
        string hint = count2 > 0 ? String.Format("{0}/{1}", count1, count2) : Localization.instance.Get("IDS_MAX");
        upgradeCountLabel.text = hint;
        upgradeCountLabel.color = count1 >= count2 ? Color.green : Color.red;
    }

    void EnableButton(UIButton button)
    {
        button.gameObject.SetActive(true);
        button.isEnabled = true;
    }

    /// <summary>
    /// Disabled buttons stay visible, while HideButton removes a button from view.
    /// </summary>
    void DisableButton(UIButton button)
    {
        button.gameObject.SetActive(true);
        button.isEnabled = false;
    }

    void HideButton(UIButton button)
    {
        button.gameObject.SetActive(false);
    }

    // avoid touching collider in batching methods
    public override void Show(float animLength)
    {
        // Same as the base version, except the UIPanel is looked up at each call and checked for
        // null instead of using the field cached in Awake.
        if (animLength > 0)
        {
            TweenPosition t = UITweener.Begin<TweenPosition>(container.gameObject, animLength);
            t.from = hiddenPos;
            t.to = shownPos;
            t.method = UITweener.Method.EaseIn;
            t.PlayForward();
            t.SetOnFinished(() =>
            {
                isShown = true;
                UIPanel p = GetComponent<UIPanel>();
                if (p != null)
                {
                    p.SetDirty();
                }
            });
        }
        else
        {
            isShown = true;
            container.transform.localPosition = shownPos;
            UIPanel p = GetComponent<UIPanel>();
            if (p != null)
            {
                p.SetDirty();
            }
        }
    }
}
