using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells which skills of the current role can be upgraded. A skill counts when the role has reached
/// its unlock level and it is below max level: GREEN when the coins and cost items suffice, NORMAL
/// when something is short. When coins, materials, role level or skill levels change, or the skill
/// screen opens, it pushes _TYPE_ON_NEW_SKILL_UPGRADABLE with the passive mark in the low byte and
/// the active mark in the next byte.
/// </summary>
public class SkillUpgradeManager : Singleton<SkillUpgradeManager>
{
	private SkillLevelData _curUpgradableActive = null;
	private SkillLevelData _curUpgradablePassive = null;

	/// <summary>First affordable active skill level, in GetVisibleDataList order; null when none.</summary>
	public SkillLevelData curUpgradableActive
	{
		get { Refresh(); return _curUpgradableActive; }
	}

	/// <summary>First affordable passive skill level, in GetVisibleDataList order; null when none.</summary>
	public SkillLevelData curUpgradablePassive
	{
		get { Refresh(); return _curUpgradablePassive; }
	}

	protected override void Awake()
	{
		base.Awake();
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_SC, OnEventMessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UPDATE_ROLE_LEVEL, OnEventMessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_NEW_BUY_MATERIAL, OnEventMessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_NEW_SKILL_LEVELUPED, OnEventMessage, this);
		UIEventManager.RegEventObject(UIEventType._TYPE_ON_UISKILLUPGRADE_SHOW, OnEventMessage, this);
	}

	protected override void OnDestroy()
	{
		UIEventManager.UnRegObject(this);
		base.OnDestroy();
	}

	/// <summary>
	/// The materials the current role owns, loaded now.
	/// </summary>
	public InventoryStorage GetInventoryStorage()
	{
		return new InventoryStorage(RoleInfo.ItemTypes.ItemMaterial);
	}

	/// <summary>
	/// Skills marked visible, in their show order.
	/// </summary>
	public List<SkillData> GetVisibleDataList()
	{
		SkillDataList skillDataList = EWDataManager.Instance.GetDataFromCache<SkillDataList>("JsonData/SkillData");
		List<SkillData> list = new List<SkillData>();
		foreach (SkillData data in skillDataList._dataList.Values)
		{
			if (data._isVisible != 0)
			{
				list.Add(data);
			}
		}
		// Stable, so equal orders keep the table order.
		List<SkillData> sorted = new List<SkillData>(list.Count);
		foreach (SkillData data in list)
		{
			int i = sorted.Count;
			while (i > 0 && sorted[i - 1]._showOrder > data._showOrder)
			{
				--i;
			}
			sorted.Insert(i, data);
		}
		return sorted;
	}

	/// <summary>
	/// True when the role can upgrade some skill now; also pushes the tab marks.
	/// </summary>
	public bool CheckUpgradableSkill()
	{
		int marks = Refresh();
		UIEventManager.PushEvent(UIEventType._TYPE_ON_NEW_SKILL_UPGRADABLE, marks);
		return _curUpgradableActive != null || _curUpgradablePassive != null;
	}

	void OnEventMessage(UIEventType eventType)
	{
		if (PlayerAccountManager.Instance == null || PlayerAccountManager.Instance.accountInfo == null
			|| PlayerAccountManager.Instance.accountInfo.curRoleInfo == null)
		{
			return;
		}
		CheckUpgradableSkill();
	}

	/// <summary>
	/// Recomputes the first affordable skills; returns the tab marks (passive | active &lt;&lt; 8).
	/// </summary>
	private int Refresh()
	{
		_curUpgradableActive = null;
		_curUpgradablePassive = null;
		int activeMark = 0;
		int passiveMark = 0;

		RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		SkillLevelDataList levelDataList = EWDataManager.Instance.GetDataFromCache<SkillLevelDataList>("JsonData/SkillLevelData");
		InventoryStorage storage = GetInventoryStorage();
		foreach (SkillData data in GetVisibleDataList())
		{
			if (role.roleType != RoleInfo.ConvertRoleTypeFromStrToEnum(data._class))
			{
				continue;
			}
			int curLevel = 0;
			if (role.skillsDict.ContainsKey(data._skillId))
			{
				curLevel = role.skillsDict[data._skillId].skillLv;
			}
			SkillLevelData levelData = levelDataList.GetDataWithIdLevel(data._skillId, curLevel);
			if (levelData == null || role.level < levelData._unlockLevel || levelData._isMaxLevel)
			{
				continue;
			}
			InventoryItemMaterial mat = storage.GetMat(levelData._costItem);
			bool enough = levelData._costSc <= role.sc
				&& (levelData._costItemCount == 0 || (mat != null && mat.count >= levelData._costItemCount));
			int mark = enough ? (int)UpgradableType.GREEN : (int)UpgradableType.NORMAL;
			if (data._isPassive)
			{
				passiveMark = Mathf.Max(passiveMark, mark);
				if (enough && _curUpgradablePassive == null)
				{
					_curUpgradablePassive = levelData;
				}
			}
			else
			{
				activeMark = Mathf.Max(activeMark, mark);
				if (enough && _curUpgradableActive == null)
				{
					_curUpgradableActive = levelData;
				}
			}
		}
		return passiveMark | (activeMark << 8);
	}
}
