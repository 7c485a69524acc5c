/*
 * A slide-in panel from the left that shows another player's name, guild, VIP level, friend and
 * guild buttons, plus one table row per role. Rows come from a pool whose first entry is the
 * template row itself. Extra rows are cloned from the template, and surplus rows are hidden
 * instead of destroyed. Each row is named after its role type, so HighlightRoleItem can match rows
 * by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerRolesPanel : UIPlayerBaseAnimPanel {

    private UILabel vipLabel;
    private UILabel playerNameLabel;
    private UILabel guildNameLabel;

    private UIButton addButton;
    private UIButton deleteButton;
    private UIButton guildButton;

    private UITable itemsTable;
    private GameObject itemTemplate;
    private List<GameObject> itemsPool;

    protected override void Awake() {
        base.Awake();

        Transform trans = transform;
        vipLabel = trans.FindChild("Container/BG/Top/VIPLabel").GetComponent<UILabel>();
        playerNameLabel = trans.FindChild("Container/BG/Top/PlayerNameLabel").GetComponent<UILabel>();
        guildNameLabel = trans.FindChild("Container/BG/Top/GuildNameLabel").GetComponent<UILabel>();

        addButton = trans.FindChild("Container/Buttons/AddFriendButton").GetComponent<UIButton>();
        deleteButton = trans.FindChild("Container/Buttons/DeleteFriendButton").GetComponent<UIButton>();
        guildButton = trans.FindChild("Container/Buttons/InviteToGuildButton").GetComponent<UIButton>();

        itemsTable = trans.FindChild("Container/ScrollView/Table").GetComponent<UITable>();
        itemsPool = new List<GameObject>();
        itemTemplate = trans.FindChild("Container/ScrollView/Table/Item").gameObject;
        // The template is pool entry 0 and serves as the first role row.
        itemsPool.Add(itemTemplate);
    }

    void Start() {
        float width = this.GetComponent<UIPanel>().GetViewSize().x;
        // With a view width of 1000, the shown x is -250 and the hidden x is -750, mirroring the
        // gear panel on the left side.
        shownPos = new Vector3(-width / 4, 0f, 0f);
        hiddenPos = new Vector3(shownPos.x - width / 2, 0f, 0f);

        RemoveContainerAnchor();
        Hide(0f);
    }
    
    public void RefreshContent(PlayerDetailData playerData) {
        RefreshButtons(playerData);

        playerNameLabel.text = playerData.nickname;
        guildNameLabel.text = playerData.guildname;
        vipLabel.text = playerData.vipLevel.ToString();

        List<PlayerRoleData> roles = playerData.roles;
        // Pool entries are reused by index, and the template is cloned under the table only when
        // there are more roles than pooled rows, so the pool never shrinks.
        for (int i = 0; i < roles.Count; i++) {
            GameObject item = null;
            if (i < itemsPool.Count) {
                item = itemsPool[i];
            } else {
                item = NGUITools.AddChild(itemsTable.gameObject, itemTemplate);
                itemsPool.Add(item);
            }

            item.SetActive(true);
            item.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = string.Format("LV.{0}", roles[i].level);
            item.transform.FindChild("GSLabel").GetComponent<UILabel>().text = string.Format("PS: {0}", roles[i].ps);
            item.transform.FindChild("RoleIcon").GetComponent<UISprite>().spriteName = UIUtils.GetRoleIconSpriteName(roles[i].roleType);
            item.name = RoleInfo.ConvertRoleTypeFromEnumToStr(roles[i].roleType);
        }

        // For example, showing 3 roles after 5 deactivates entries 3 and 4.
        for (int i = roles.Count; i < itemsPool.Count; i++) {
            itemsPool[i].SetActive(false);
        }

        // The table is repositioned after rows are toggled, so hidden rows leave no gaps.
        itemsTable.Reposition();
        container.SetDirty();
    }

    public void RefreshButtons(PlayerDetailData playerData) {
        // Add and delete are mutually exclusive, decided by whether the player is a friend.
        addButton.gameObject.SetActive(!Singleton<FriendManager>.Instance.IsMyFriend(playerData.id));
        deleteButton.gameObject.SetActive(Singleton<FriendManager>.Instance.IsMyFriend(playerData.id));

        guildButton.gameObject.SetActive(true);
        // The invite button is always visible but enabled only when the viewer has invite access,
        // the target has no guild name and the target is not a guild member.
        guildButton.isEnabled = Singleton<GuildManager>.Instance.HasInviteAccess() 
            && string.IsNullOrEmpty(playerData.guildname) && !Singleton<GuildManager>.Instance.isGuildMember(playerData.id) && string.IsNullOrEmpty(playerData.guildname);
    }

    public void HighlightRoleItem(string role) {
        UITable table = itemsTable;
        foreach (Transform item in table.transform) {
            // Inactive rows are skipped and keep any earlier highlight. Among active rows only the
            // row named after the role is highlighted, and none is when no name matches.
            if (item.gameObject.activeSelf) {
                if (item.gameObject.name == role) {
                    item.FindChild("Highlight").gameObject.SetActive(true);
                }
                else {
                    item.FindChild("Highlight").gameObject.SetActive(false);
                }
            }
        }
    }
        
}
