/*
 * Holds one skill's static fields and current level. Init resolves that level's config from cached
 * SkillLevelData, using the key skill ID + "_level" + level.
 */
using UnityEngine;

[System.Serializable]
public class SkillData
{	
	public string _enemyId;
	public string _skillId;
	public string _class;
	public string _nameIds;
	public string _name;
	public string _description;
	public string _iconName;
	public string _iconPath1;
	public string _iconPath2;
	public bool _isPassive;
	public int _isVisible;
	public int _showOrder;
	public int _uiPosition;

	private int _curLevel = -1;
	public int CurLevel
	{
		get{return _curLevel;}
		set{_curLevel = value;}
	}
	
	private SkillLevelData _curLevelConfig;
	public SkillLevelData CurLevelConfig{get{return _curLevelConfig;}}
	
	public void Init()
	{
		if (!_isPassive)
		{
			// Active skills rise to at least level 1, so the default -1 looks up "_level1"; a
			// passive skill keeps its level, so an unset one uses "_level-1".
			_curLevel = Mathf.Max(_curLevel, 1);
		}
		SkillLevelDataList levelData = EWDataManager.Instance.GetDataFromCache<SkillLevelDataList>("JsonData/SkillLevelData");
		string skillLevelId = _skillId + "_level" + _curLevel;
		_curLevelConfig = levelData.GetConfig(skillLevelId);
	}
	
	public void DEBUG_CreateLevelConfig()
	{
		_curLevelConfig = new SkillLevelData();
	}
}
