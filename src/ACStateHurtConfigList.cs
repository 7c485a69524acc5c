/*
 * Chooses the hurt animation list for the agent's current AI state and falls back to a default
 * list. Init must run first so that every list registers its animation names.
 */
using System;
using UnityEngine;

public class ACStateHurtConfigList : ScriptableObject {
	
	public ACHitTypeAnimConfigList _defaultHitTypeAnimMap;
	public StateHurtConfigMapping[] _mapList;

	//-- set when request agent scriptable config
	public void Init(){
		foreach(StateHurtConfigMapping shcm in _mapList){
			shcm.Init();
		}
		
		_defaultHitTypeAnimMap.Init();

	}
	
	public int GetHurtAnim(EW_HIT_TYPE hitType,  ActionController ac){
		foreach(StateHurtConfigMapping shcm in _mapList){
			// The first mapping for the current state wins. Mappings whose list is null are
			// skipped, so that state falls through to the default.
			if(shcm._state == ac.agtAI.AIStateAgent.CurrentStateID && shcm._hitTypeAnimConfigList != null){
				return shcm._hitTypeAnimConfigList.GetHurtAnim(hitType,  ac);
			}
		}
		return _defaultHitTypeAnimMap.GetHurtAnim(hitType,  ac);
	}

}

[Serializable]
public class StateHurtConfigMapping{
	public AIAgent.STATE _state;
	public ACHitTypeAnimConfigList _hitTypeAnimConfigList;
	
	public void Init(){
		// Throws if the mapping has no list assigned.
		_hitTypeAnimConfigList.Init();
	}
	
}
