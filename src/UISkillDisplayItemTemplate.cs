/*
 * Displays one skill row: name, level against maximum, icon, and an arrow. The arrow is green when
 * an upgrade is possible now and red when the skill is unlocked but the upgrade is unaffordable.
 * ApplyData caches child widgets once, clears the selection highlight and fills the row from
 * DataObject. Select and UnSelect play or stop the highlight fade and shift every child widget's
 * depth up or down by 10.
 */
using UnityEngine;

public class UISkillDisplayItemTemplate : UIListItemBase
{
	private UILabel skillName;
	private UILabel skillLevel;
	private UITexture skillIcon;
	private UISprite selectedBg;
	private TweenAlpha selectedBgAlpha;
	private UIWidget red;
	private UIWidget green;
	
	private bool isInit = false;
	
	private float alphaFrom;
	private float alphaTo;

	private SkillLevelDataList levelDataList;
	
	private static int depthOffset = 10;
	
	public string SkillLevelId
	{
		get
		{
			SkillLevelData data = DataObject as SkillLevelData;
			if (data != null) return data._skillLevelId;
			return null;
		}
		private set {}
	}
	
	public override void ApplyData(object dataObject)
	{
		// Init must run before ResetState and RefreshProps, which use the widgets it caches.
		Init();
		ResetState();
		RefreshProps();
	}
	
	public void RefreshProps()
	{
		SkillLevelData skillLevelData = DataObject as SkillLevelData;
		if (skillLevelData != null) SkillLevelId = skillLevelData._skillLevelId;
		if(skillLevelData != null && !string.IsNullOrEmpty(skillLevelData._skillId))
		{
			SkillDataList skillDataList = EWDataManager.Instance.GetDataFromCache<SkillDataList>("JsonData/SkillData");
			SkillData skillData = skillDataList.GetSkillData(skillLevelData._skillId);

			skillName.text = Localization.instance.Get(skillData._nameIds);
			// The text is the localized title followed by level and maximum, so level 3 of 5 reads
			// as the title then 3/5.
			string levelTemplate = Localization.instance.Get("IDS_LEVEL_TITLE") + "{0}/{1}";
			skillLevel.text = string.Format(levelTemplate, skillLevelData._level, levelDataList.GetMaxSkillLevel(skillLevelData._skillId));

			Texture2D tex = EWDataManager.Instance.LoadData(skillData._iconName) as Texture2D;
			if(tex != null)
			{
				skillIcon.mainTexture = tex;
			}
			
			RefreshArrowState();
		}
	}
	
	public void RefreshArrowState()
	{
		SkillLevelData skillLevelData = DataObject as SkillLevelData;
		RoleInfo ri = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
		InventoryStorage storage = Singleton<SkillUpgradeManager>.Instance.GetInventoryStorage();
		InventoryItemMaterial mat = storage.GetMat(skillLevelData._costItem);
		// A skill is unlocked once the role level reaches _unlockLevel, and a maxed skill shows no
		// arrow. A _costItemCount of 0 needs no material; otherwise the stored count must cover
		// it. For example, with unlock level 10, role level 12, cost 500 and 400 sc, the arrow is
		// red.
		if(ri.level >= skillLevelData._unlockLevel && !skillLevelData._isMaxLevel)
		{
			if(skillLevelData._costSc <= ri.sc && 
				(skillLevelData._costItemCount == 0 || (mat != null && mat.count >= skillLevelData._costItemCount)))
			{
				NGUITools.SetActive (red.gameObject, false);
				NGUITools.SetActive (green.gameObject, true);
			}
			else
			{
				NGUITools.SetActive (red.gameObject, true);
				NGUITools.SetActive (green.gameObject, false);
			}
		}
		else
		{
			NGUITools.SetActive (red.gameObject, false);
			NGUITools.SetActive (green.gameObject, false);
		}
	}
	
	private void Init()
	{
		if(!isInit)
		{
			isInit = true;
			Transform tr = transform;
			skillName = tr.FindChild("Name").GetComponent<UILabel>();
			skillLevel = tr.FindChild ("Level").GetComponent<UILabel>();
			skillIcon = tr.FindChild ("Icon").GetComponent<UITexture>();
			selectedBg = tr.FindChild("bg/selected").GetComponent<UISprite>();
			selectedBgAlpha = selectedBg.GetComponent<TweenAlpha>();
			// The tween endpoints are saved so Select can restore them each time.
			alphaFrom = selectedBgAlpha.from;
			alphaTo = selectedBgAlpha.to;
			red = tr.FindChild ("Red").GetComponent<UIWidget>();
			green = tr.FindChild ("Green").GetComponent<UIWidget>();
			levelDataList = EWDataManager.Instance.GetDataFromCache<SkillLevelDataList>("JsonData/SkillLevelData");
		}
	}
	
	private void ResetState()
	{
		selectedBg.alpha = 0;
		selectedBgAlpha.enabled = false;
	}
	
	public void Select()
	{
		selectedBgAlpha.from = alphaFrom;
		selectedBgAlpha.to = alphaTo;
		selectedBgAlpha.ResetToBeginning();
		selectedBgAlpha.enabled = true;
		// Select and UnSelect shift depths by the same amount, so they must alternate or the
		// depths drift.
		SetAllDepthOffset(depthOffset);
	}
	
	public void UnSelect()
	{
		selectedBg.alpha = 0;
		selectedBgAlpha.enabled = false;
		SetAllDepthOffset(-depthOffset);
	}
	
	private void SetAllDepthOffset(int offset)
	{
		UIWidget[] widgetArray = transform.GetComponentsInChildren<UIWidget>(true);
		foreach(var widget in widgetArray)
		{
			if(widget != null)
			{
				widget.depth += offset;
			}
		}
	}
}
