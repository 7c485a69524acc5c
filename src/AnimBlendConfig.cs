/*
 * Looks up how long to crossfade from one Animator state to another. Each AnimBlendMapping names a
 * source state and lists target states with blend durations. AnimBlendConfig.Init turns both
 * levels into dictionaries keyed by "Base."-prefixed state hashes, and it must run before
 * GetBlendDuration, which returns 0 when either the source or the target has no entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class AnimBlendMapping
{
	[AnimStringEnumAttribute]
	public string _animStateName;
		
	public int _animStateHash
	{
		get
		{
			return Animator.StringToHash("Base." + _animStateName);
		}
	}

	public AnimBlendParamSet[] _targetAnimBlendParamList;

	public Dictionary<int, float> _targetAnimBlendParamDict = new Dictionary<int, float>();

	public void Init()
	{
		_targetAnimBlendParamDict.Clear();
		foreach (var targetAnimBlendParam in _targetAnimBlendParamList)
		{
			// A target listed twice keeps the duration of its last entry.
			_targetAnimBlendParamDict[targetAnimBlendParam._targetAnimStateHash] = targetAnimBlendParam._blendDuration;
		}
	}

	public float GetBlendDuration(int targetAnimHash)
	{
		var _blendDuration = 0f;
		if (_targetAnimBlendParamDict.ContainsKey(targetAnimHash))
		{
			_blendDuration = _targetAnimBlendParamDict[targetAnimHash];
		}
		return _blendDuration;
	}
}

public class AnimStringEnumScriptableObject : ScriptableObject
{
	[ObjectToPath(typeof(RuntimeAnimatorController), false)]
	public string _animCtrlPath;
}

public class AnimBlendConfig : AnimStringEnumScriptableObject
{
	public AnimBlendMapping[] _blendMappingList;

	public Dictionary<int, AnimBlendMapping> _blendMappingDict = new Dictionary<int, AnimBlendMapping>();

	//call this in game
	public void Init()
	{
		_blendMappingDict.Clear();
		foreach (var mapping in _blendMappingList)
		{
			mapping.Init();
			// A duplicated source state likewise keeps only its last mapping.
			_blendMappingDict[mapping._animStateHash] = mapping;
		}
	}


	public float GetBlendDuration(int sourceAnimHash, int targetAnimHash)
	{
		var _blendDuration = 0f;
		if (_blendMappingDict.ContainsKey(sourceAnimHash))
		{
			_blendDuration =_blendMappingDict[sourceAnimHash].GetBlendDuration(targetAnimHash);
		}
		return _blendDuration;
	}
}
