/*
 * Keeps a list of material mod configs that can be looked up by name or by type.
 */
using System.Collections.Generic;
using UnityEngine;

public class ACMaterialModeConfig : ScriptableObject{
	
	public List<MaterialModConfig> _matModConfigList = new List<MaterialModConfig>();
	
	public ACMaterialModeConfig(){}
	
	public MaterialModConfig GetMatModConfig(string name){
		MaterialModConfig result = null;
		// Scans the whole list without stopping, so with duplicate names the last match is
		// returned. Returns null when none matches.
		foreach(MaterialModConfig matModConfig in _matModConfigList){
			if(matModConfig._name==name){
				result = matModConfig;
			}
		}
		return result;
	}
	
	public MaterialModConfig GetMatModConfig(MAT_MOD_TYPE type){
		MaterialModConfig result = null;
		// The same last-match rule applies when several entries share a type.
		foreach(MaterialModConfig matModConfig in _matModConfigList){
			if(matModConfig._type==type){
				result = matModConfig;
			}
		}
		return result;
	}
	
}
