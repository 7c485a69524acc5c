/*
 * A slide-in panel that shows a role's equipped gear in a fixed grid of slots, with a detail
 * sub-panel for the slot the user clicks. Awake collects the slot sprites and attaches the detail
 * panel component, and Start works out the shown and hidden positions from the view width and then
 * hides the panel. RefreshContent fills the slots in equipment-part order, names each slot after
 * its gear id and rebuilds the id-to-gear map. OnItemClicked reads that name to find the gear and
 * count its set pieces. Show and Hide also keep the detail sub-panel closed whenever the main
 * panel moves.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerGearsPanel : UIPlayerBaseAnimPanel {
    private List<UISprite> gearItems;
    private GameObject highlighted;

    private UIPanel rootPanel;
    private UIPanel detailPanel;
    private UIPanel detailScrollViewPanel;

    private UIPlayerGearDetailPanel gearDetailPanel;
    private Dictionary<string, PlayerRoleData.Gear> gearsMap;

    private float gearDetailAnimLength = 0.2f;

    protected override void Awake() {
        base.Awake();
        gearItems = new List<UISprite>();

        Transform trans = transform;
        // Slots follow the grid's child order. More equipped parts than slots would make
        // gearItems[ii] in RefreshContent throw.
        foreach (Transform item in trans.FindChild("Container/ContentBG/Grid")) {
            gearItems.Add(item.GetComponent<UISprite>());
        }

        gearDetailPanel = trans.FindChild("Container/GearDetailPanel").gameObject.AddComponent<UIPlayerGearDetailPanel>();

        rootPanel = GetComponent<UIPanel>();
        detailPanel = trans.FindChild("Container/GearDetailPanel").GetComponent<UIPanel>();
        detailScrollViewPanel = trans.FindChild("Container/GearDetailPanel/Container/DescList").GetComponent<UIPanel>();
    }

    void Start() {
        float width = this.GetComponent<UIPanel>().GetViewSize().x;
        // With a view width of 1000, the shown x is 250 and the hidden x is 750, half a view
        // further right.
        shownPos = new Vector3(width / 4, 0f, 0f);
        hiddenPos = new Vector3(shownPos.x + width / 2, 0f, 0f);

        RemoveContainerAnchor();
        Hide(0f);
    }

    #region Panel depth, debug

    /// <summary>
    /// Depths are offsets from shownPanelMinDepth, giving detail 0, scroll list 1 and root 2, so
    /// the root draws on top. The hidden layout keeps the same order below hiddenPanelMaxDepth.
    /// </summary>
    protected override void SetPanelsShownDepth() {
        detailPanel.depth = shownPanelMinDepth + 0;
        detailScrollViewPanel.depth = shownPanelMinDepth + 1;
        rootPanel.depth = shownPanelMinDepth + 2;
    }

    protected override void SetPanelsHiddenDepth() {
        rootPanel.depth = hiddenPanelMaxDepth - 0;
        detailScrollViewPanel.depth = hiddenPanelMaxDepth - 1;
        detailPanel.depth = hiddenPanelMaxDepth - 2;
    }

    #endregion

    public void RefreshContent(Dictionary<RoleInfo.EquipmentPartTypes, PlayerRoleData.Gear> gears, EW_CONST.ROLETYPE roleType) {
        // The map is rebuilt on every refresh, so ids from an earlier refresh no longer resolve.
        gearsMap = new Dictionary<string, PlayerRoleData.Gear>();
        
        string[] gearParts = RoleInfo.equipmentPartNames;
        ItemDisplayDataList itemDisplayData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
        int ii = 0;
        // Parts without gear are skipped, so filled slots pack from the front. For example, gear
        // in the second and fourth parts lands in slots 0 and 1.
        foreach(string part in gearParts) {
            RoleInfo.EquipmentPartTypes type = RoleInfo.GetEquipmentPartTypeByName(part);
            if(gears.ContainsKey(type)) {

                PlayerRoleData.Gear gear = gears[type];
                ItemDisplayData p = itemDisplayData.GetItemDisplayData(gear.id);

                // Item's display image
                UISprite img = gearItems[ii];
                // The object name is the key OnItemClicked uses to look up gearsMap, and a
                // repeated id overwrites the earlier map entry.
                img.gameObject.name = gear.id;
                img.spriteName = UIUtils.GetItemBgSpriteName(p.itemRareLevel);
                img.GetComponentInChildren<UITexture>().mainTexture = EWDataManager.Instance.LoadData(p.GetIconPath(roleType)) as Texture2D;

                SetHighlight(img.gameObject, false);
                UIEventListener.Get(img.gameObject).onClick = OnItemClicked;
                
                gearsMap[gear.id] = gear;

                ii++;
            }
        }

        GameObject go;
        // Leftover slots lose their icon and click handler, but keep their previous sprite and
        // name.
        for (; ii < gearItems.Count; ii++) {
            go = gearItems[ii].gameObject;
            go.GetComponentInChildren<UITexture>().mainTexture = null;
            UIEventListener.Get(go).onClick = null;
        }
    }

    private void OnItemClicked(GameObject go) {
        // On the first click, highlighted is null and SetHighlight ignores it.
        SetHighlight(highlighted, false);
        SetHighlight(go, true);
        highlighted = go;

        string id = go.name;
        PlayerRoleData.Gear gear = gearsMap[id];
        int setCount = 0;
        // The count includes the clicked piece. Three equipped pieces sharing a set id give 3, and
        // an empty set id gives 0.
        if (!string.IsNullOrEmpty(gear.setGearId))
        {
            foreach (var pair in gearsMap)
            {
                if (pair.Value.setGearId == gear.setGearId)
                    ++setCount;
            }
        }
        UpdateGearDetailPanel(gear, setCount);
        // If the detail panel is already open, its content is just replaced in place.
        if (!gearDetailPanel.isShown) {
            gearDetailPanel.Show(gearDetailAnimLength);
        }
    }
    
    private void SetHighlight(GameObject go, bool active) {
        if (go == null) {
            return;
        }
        go.transform.FindChild("Highlight").gameObject.SetActive(active);
    }

    private void UpdateGearDetailPanel(PlayerRoleData.Gear gear, int setGearCount) {
        gearDetailPanel.UpdateContent(gear, setGearCount);
    }

    public override void Show(float animLength) {
        // The detail sub-panel is closed instantly, so the main panel always opens without it.
        gearDetailPanel.Hide(0f);
        base.Show(animLength);
    }

    public override void Hide(float animLength) {
        if (gearDetailPanel.isShown || gearDetailPanel.isAnimating) {
            // An animated hide uses the detail panel's own 0.2-second length, and an instant hide
            // stays instant.
            gearDetailPanel.Hide(animLength > 0f ? gearDetailAnimLength : 0f);
        }

        SetHighlight(highlighted, false);

        base.Hide(animLength);
    }
}
