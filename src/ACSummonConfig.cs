/*
 * Summon data: per-summon actor configs with count caps and stat multipliers, and named groups
 * listing how many of each to place and how to position them. The groups refer to actor entries by
 * id, and both are found through id lookups.
 */
using System;
using UnityEngine;

[Serializable]
public class SummonACInfo{
	public string _id;
	public ACDataConfig _acConfig;
	public int _maxCount;
	public float _HPPerc = 1;
	public float _attackPerc = 1;
	public float _defensePerc = 1;
}

[Serializable]
public class SummonInfo{
	/// <summary>
	/// Refers to a SummonACInfo._id, which GetACInfo resolves.
	/// </summary>
	public string _acInfoID;
	public int _count;
	public SUMM_POS_TYPE _posType;
	public float _randomRadiusMin = 1f;
	public float _randomRadiusMax = 5f;
}

[Serializable]
public class SummonInfoGroup{
	public string _id; //-- each id contains one summon
	public SummonInfo[] _infoList;
}

public class ACSummonConfig : ScriptableObject{
	
	public int _countMax;
	public SummonACInfo[] _summonACInfoList;
	public SummonInfoGroup[] _summonInfoGroupList;
	
	public SummonACInfo GetACInfo(string id){
		SummonACInfo result = null;
		// Returns the first entry with a matching id, or null. Throws if the array is null.
		for(int i=0;i<_summonACInfoList.Length;i++){
			SummonACInfo si = _summonACInfoList[i];
			if(si._id==id){
				result = si;
				break;
			}
		}
		return result;
	}
	
	public SummonInfoGroup GetInfoGroup(string id){
		SummonInfoGroup result = null;
		// Same first-match rule for groups, with null when no id matches.
		for(int i=0;i<_summonInfoGroupList.Length;i++){
			SummonInfoGroup silg = _summonInfoGroupList[i];
			if(silg._id==id){
				result = silg;
				break;
			}
		}
		return result;
	}
}
