/*
 * Serializable per-character setup record: asset paths, class name, config type, faction and elite
 * type. ParseData reads only the NameIds and Type columns from a Hashtable, and each field changes
 * only when its key is present. ConvertEliteType maps the Type text to an elite enum.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.RuntimeDataProtection;
using System;

/// <summary>
/// 人物配置信息
/// </summary>
[Serializable]
public class ACBasicConfig
{
	/// <summary>
	/// 是否进行收集SkinObj
	/// </summary>
	public bool _combineSkinnedObj = false;
	
	/// <summary>
	/// SkinObj怪物的combineDataTable的path
	/// </summary>
	[ObjectToPath (typeof (ACAssetData))]
	public string _skinnedObjDataPath;
	
	/// <summary>
	/// 模型路径。
	/// </summary>
	[ObjectToPath (typeof (GameObject))]
	public string _modelPath;

	[ObjectToPath (typeof (GameObject))]
	public string _logicPath;
	
	///< summary>
	///人物的类名
	///</summary>
	public string	_class;

	/// <summary>
	/// Set by ParseData from the NameIds column, if present.
	/// </summary>
	public string _nameIds;

	/// <summary>
	/// 人物配置类型：创建人物配置文件，动态修改人物配置数据，最后使用动态数据创建人物
	/// </summary>
	public AC_BASECONF_TYPE _configType;

	/// <summary>
	/// 人物类型：用于判断是玩家，还是怪物（以备市场不时之需，不要随意覆盖或修改）
	/// </summary>
	public EW_AC_FACTIOH_TYPE _faction;

	/// <summary>
	/// Set by ParseData through ConvertEliteType when the table has a Type key.
	/// </summary>
	public EW_ELITE_TYPE _eliteType;

	public void ParseData( Hashtable attrTable )
	{
		// Absent keys leave the current values, so the table can override only part of the record.
		if( attrTable.ContainsKey( "NameIds" ) )
			_nameIds = Convert.ToString( attrTable["NameIds"] );

		if(attrTable.ContainsKey("Type"))
		{
			 _eliteType = ConvertEliteType(attrTable["Type"].ToString());
		}
	}

	public static EW_ELITE_TYPE ConvertEliteType( string typeStr )
	{
		EW_ELITE_TYPE etype = EW_ELITE_TYPE.Normal;
		// Matching is exact and case-sensitive, and the entries differ in case ("boss" but
		// "Chest"). Any other string, such as "Boss" or "chest", falls back to Normal.
		if( typeStr == "easy" )
			etype = EW_ELITE_TYPE.Easy;
		else if( typeStr == "normal" )
			etype = EW_ELITE_TYPE.Normal;
		else if( typeStr == "hard" )
			etype = EW_ELITE_TYPE.Hard;
		else if( typeStr == "elite" )
			etype = EW_ELITE_TYPE.Elite;
		else if( typeStr == "miniboss" )
			etype = EW_ELITE_TYPE.MiniBoss;
		else if( typeStr == "boss" )
			etype = EW_ELITE_TYPE.Boss;
		else if( typeStr == "epic" )
			etype = EW_ELITE_TYPE.Epic;
		else if( typeStr == "Chest" )
			etype = EW_ELITE_TYPE.Chest;
		else if( typeStr == "Bigchest" )
			etype = EW_ELITE_TYPE.Bigchest;
		else if( typeStr == "Obj" )
			etype = EW_ELITE_TYPE.Obj;
		else if( typeStr == "BigObj" )
			etype = EW_ELITE_TYPE.BigObj;
		return etype;
	}
}
