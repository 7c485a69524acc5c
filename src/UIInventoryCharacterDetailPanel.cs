/*
 * Fills the character detail panel. ShowWithContent activates it and writes account and role data:
 * VIP, icon, name, level, experience fill, base stats and power score. It then builds a grouped
 * attribute list for the list container. Attribute totals are kept in a dictionary seeded with
 * every name from the CharacterAttributeList asset. They are summed from the role's display
 * properties, each equipped gear's property list, and the activated set-gear attributes. Names
 * absent from the asset are dropped. Awake must run first, since it caches every child reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIInventoryCharacterDetailPanel : MonoBehaviour {

    UILabel vipLevelLabel;
    UISprite roleIconSprite;
    UILabel nicknameLabel;
    UILabel guildnameLabel;
    UILabel levelLabel;
    UIProgressBar xpProgressBar;
    UILabel attackLabel;
    UILabel defenceLabel;
    UILabel hpLabel;
    UILabel psLabel;
    UIListContainer charInfoListContainer;

    void Awake() {
        var trans = this.transform;

        vipLevelLabel = trans.FindChild("VIP/Label").GetComponent<UILabel>();
        roleIconSprite = trans.FindChild("RoleIcon").GetComponent<UISprite>();
        nicknameLabel = trans.FindChild("RoleIcon/NickNameLabel").GetComponent<UILabel>();
        guildnameLabel = trans.FindChild("RoleIcon/GuildNameLabel").GetComponent<UILabel>();
        levelLabel = trans.FindChild("BasicInfo/Level").GetComponent<UILabel>();
        xpProgressBar = trans.FindChild("BasicInfo/EXP/XPProgress").GetComponent<UIProgressBar>();
        attackLabel = trans.FindChild("BasicInfo/Attack/ValueLabel").GetComponent<UILabel>();
        defenceLabel = trans.FindChild("BasicInfo/Defence/ValueLabel").GetComponent<UILabel>();
        hpLabel = trans.FindChild("BasicInfo/HP/ValueLabel").GetComponent<UILabel>();
        psLabel = trans.FindChild("BasicInfo/PS/Label").GetComponent<UILabel>();
        charInfoListContainer = trans.FindChild("AttributeListGroup/AttributeList").GetComponent<UIListContainer>();

        // The three stat titles are written once here with a trailing colon; ShowWithContent only
        // writes the values.
        trans.FindChild("BasicInfo/Attack/Title").GetComponent<UILabel>().text = Localization.instance.Get("IDS_ATTRIBUTE_PHYSICAL_DAMAGE") + ":";
        trans.FindChild("BasicInfo/Defence/Title").GetComponent<UILabel>().text = Localization.instance.Get("IDS_ATTRIBUTE_PHYSICAL_RESIST") + ":";
        trans.FindChild("BasicInfo/HP/Title").GetComponent<UILabel>().text = Localization.instance.Get("IDS_ATTRIBUTE_HP") + ":";
    }

    public void ShowWithContent(InventoryStorage storage) {
        this.gameObject.SetActive(true);

        // top
        var roleInfo = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        vipLevelLabel.text = PlayerAccountManager.Instance.accountInfo.vip.ToString();
        roleIconSprite.spriteName = UIUtils.GetRoleIconSpriteName(roleInfo.roleType);

        nicknameLabel.text = PlayerAccountManager.Instance.accountInfo.nickName;
        var clanName = string.Empty;
        // A non-empty clan name would be wrapped in angle brackets, as "<Name>"; an empty one
        // clears the label.
        guildnameLabel.text = string.IsNullOrEmpty(clanName) ? string.Empty : string.Format("<{0}>", clanName);

        levelLabel.text = Localization.instance.Get("IDS_LEVEL_TITLE") + roleInfo.level.ToString();

        var levelXpDataList = EWDataManager.Instance.GetDataFromCache<PlayerLevelAttributesDataList>("JsonData/PlayerLevelAttributesData");
        var allNeedXp = levelXpDataList.GetPlayerLevelXp(roleInfo.level);
        // The bar's fill is the current exp divided by the XP figure that GetPlayerLevelXp returns
        // for the role's level.
        xpProgressBar.value = roleInfo.exp / allNeedXp;

        // base attr
        var baseAttrs = storage.GetCurTotalBaseAttr();
        attackLabel.text = baseAttrs.attack.ToString();
        defenceLabel.text = baseAttrs.defence.ToString();
        hpLabel.text = baseAttrs.hp.ToString();

        // power score
        var ps = roleInfo.TotalPowerScore;
        psLabel.text = ps.ToString();

        // Character attributes
        var attributeLists = EWDataManager.Instance.GetObjFromCache<UICharacterAttributeList>("Assets/UI/ScriptObjects/CharacterAttributeList.asset");
        var attributeNames = attributeLists.GetAllAttrNames();
        // Only names seeded here are summed. Any role, gear or set property whose name is not in
        // the asset is skipped by the ContainsKey checks below.
        var attrDict = new Dictionary<string, float>();
        for (var j = 0; j < attributeNames.Count; j++) {
            attrDict[attributeNames[j]] = 0.0f;
        }

        // Role base values are added first. Each source only adds, so the order of the three
        // passes does not change the totals.
        for (var i = 0; i < roleInfo.RoleDisplayPropertyList.Count; i++) {
            var rolePr = roleInfo.RoleDisplayPropertyList[i];
            if (attrDict.ContainsKey(rolePr.propertyName)) {
                attrDict[rolePr.propertyName] += rolePr.propertyValue;
            }
        }

        var allEquipedItems = storage.AllEquipedItems;
        var values = allEquipedItems.Values;
        foreach (var slot in values) {
            // Each value from AllEquipedItems is used as a slot. The lookup result is cast to
            // gear, so non-gear or missing entries become null and are skipped.
            var item = storage.GetItemWithSlot(slot) as InventoryItemGear;

            if (item != null) {
                for (var j = 0; j < item._propertyList.Count; j++) {
                    var itemPr = item._propertyList[j];
                    if (attrDict.ContainsKey(itemPr.propertyName)) {
                        attrDict[itemPr.propertyName] += itemPr.propertyValue;
                    }
                }
            }
        }

        // Activated set bonuses, keyed by attribute name, are added on top of role and gear
        // values.
        var setAttributes = storage.GetCurActivatedSetGearAttrs();
        foreach (KeyValuePair<string, float> kv in setAttributes) {
            if (attrDict.ContainsKey(kv.Key)) {
                attrDict[kv.Key] += kv.Value;
            }
        }

        // Builds a flat list in display order: for each group of the asset, one title entry
        // followed by one entry per attribute name of that group.
        var allPrList = new ArrayList();
        for (var i = 0; i < attributeLists.groups.Length; i++) {
            var group = attributeLists.groups[i];

            // group title
            var count = new RoleInfo.RoleDisplayProperty();
            count.isGroupTitle = true;
            count.propertyName = group._groupName;
            allPrList.Add(count);

            for (var j = 0; j < group._attributeNames.Length; j++) {
                var title = group._attributeNames[j];
                var pr = new RoleInfo.RoleDisplayProperty();
                pr.isGroupTitle = false;
                pr.propertyName = title;
                // The indexer throws KeyNotFoundException if a group lists a name that
                // GetAllAttrNames did not return, because that name was never seeded above.
                pr.propertyValue = attrDict[pr.propertyName];
                allPrList.Add(pr);
            }
        }

        charInfoListContainer.InitList(allPrList, true);
    }

    public void Hide() {
        this.gameObject.SetActive(false);
    }
}
