/*
 * Picks the hurt animation hash for a hit type. A configured entry whose hit type matches wins;
 * otherwise a built-in chain of cases picks a default. Init registers every configured name with
 * AnimHash so that hashes can be mapped back to names. The default path reads the agent's hurt
 * state and current animation to alternate or randomise normal hurts.
 */
using System;
using UnityEngine;

//-- data used when:
//		1.hp = 0
//		2.has configured changing animation for the current aistate
[Serializable]
public class HurtAnimConfig{
	public bool _random;
	[AnimStringEnumAttribute] public string[] _hitAnimList;
	
	/// <summary>
	/// Prefixes "Base." and hashes the result, so a null or empty list hashes just "Base.". The int
	/// overload of Random.Range excludes its max, so any index from 0 to Length-1 can be picked.
	/// </summary>
	public int HitAnimHash {
		get {
			string animName = string.Empty;
			if (_hitAnimList != null && _hitAnimList.Length > 0) {
				if (_random) {
					animName = _hitAnimList[UnityEngine.Random.Range(0, _hitAnimList.Length)];
				} else {
					animName = _hitAnimList[0];
				}
			}
			return Animator.StringToHash("Base."+animName);
		}
	}
}

[Serializable]
public class HitTypeHurtAnimMap{
	public EW_HIT_TYPE _hitType;
	public HurtAnimConfig _hurtAnimConfig;
}

public class ACHitTypeAnimConfigList : AnimStringEnumScriptableObject{
	public HitTypeHurtAnimMap[] _hitTypeHurtAnimMapList;
	
	//-- set when request agent scriptable config
	public void Init(){
		// Throws if the map array, any hurt config or any name list is null.
		foreach(HitTypeHurtAnimMap htam in _hitTypeHurtAnimMapList){
			foreach(string hurtAnimName in htam._hurtAnimConfig._hitAnimList){
				string animName = "Base."+hurtAnimName;
				AnimHash.RegisterMapping(Animator.StringToHash(animName),animName);
			}
		}
	}
	
	public int GetHurtAnim(EW_HIT_TYPE hitType, ActionController ac){
		int result = 0;
		// The first matching entry wins, so a later entry with the same hit type is never reached.
		foreach(HitTypeHurtAnimMap hurtAnimConfig in _hitTypeHurtAnimMapList){
			if(hurtAnimConfig._hitType == hitType){
				return hurtAnimConfig._hurtAnimConfig.HitAnimHash;
			}
		}
		result = GetHurtAnimDefault(hitType, ac);
		return result;
	}
	
	int GetHurtAnimDefault(EW_HIT_TYPE hitType, ActionController ac){
		int result = 0;
		if(hitType == EW_HIT_TYPE.BLACKHOLE){
			result = AnimHash.HURT_NOMAL;
		}else if(hitType==EW_HIT_TYPE.PARRYATT){
			result = AnimHash.HURT_PARRYBACK;
		}else if(hitType==EW_HIT_TYPE.HURT_FLASH){
			result = AnimHash.HURT_SHOCK;
		}else if(hitType==EW_HIT_TYPE.KNOCK){
			result = AnimHash.HURT_KNOCKBACK;
		}else if(hitType==EW_HIT_TYPE.UP){
			result = AnimHash.HURT_FLYSTART;
		}else if(hitType==EW_HIT_TYPE.LEVITATE){
			// On the first levitate combo hit, one of two start animations is picked at random.
			// Later hits use the continue animation.
			if(ac.agtAI.agtHurt.CurLevitateComboCount==1){
				int rn = UnityEngine.Random.Range(0,2);
				result = rn==0 ? AnimHash.HURT_LEVITATE1_START : AnimHash.HURT_LEVITATE2_START;
			}else{
				result = AnimHash.HURT_LEVITATE1_CONTINUE;
			}
		}else if(hitType==EW_HIT_TYPE.PARRY_FAIL){
			result = AnimHash.HURT_PARRYFAIL;
		}else if(hitType==EW_HIT_TYPE.DOWN){
			result = AnimHash.HURT_KNOCKDOWN;
		}else if(hitType==EW_HIT_TYPE.DIZZY){
			result = AnimHash.HURT_DIZZY;
		}else{
			//-- normal hurts
			if(ac.agtAI.agtHurt._haveRandomNormalHurt){
				// When a normal or extra hurt is already playing, the other one is chosen, so
				// consecutive hits alternate. Otherwise Random.Range(0,2) yields 0 or 1 to pick
				// either one.
				if(ac.ACCurAnimHash==AnimHash.HURT_NOMAL){
					result = AnimHash.HURT_EXTRA;
				}else if(ac.ACCurAnimHash==AnimHash.HURT_EXTRA){
					result = AnimHash.HURT_NOMAL;
				}else{
					int rn = UnityEngine.Random.Range(0,2);
					result = rn==0 ? AnimHash.HURT_NOMAL : AnimHash.HURT_EXTRA;
				}
			}else{
				result = AnimHash.HURT_NOMAL;
			}
		}
		return result;
	}
	
}
