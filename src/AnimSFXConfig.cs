/*
 * Maps Animator state hashes to sound effect names: Init fills _animSFXParamDict from the
 * serialized list, keyed by the hash of "Base." plus each state name, and GetSFXName returns the
 * name for a hash, or an empty string when none is set. AnimationListAttribute is a property
 * attribute that only stores its constructor string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class AnimSFXParamSet
{
	[AnimStringEnumAttribute]
	public string _animStateName;
		
	public int _targetAnimStateHash
	{
		get
		{
			return Animator.StringToHash("Base." + _animStateName);
		}
	}
	public string _sfxName;
}

public class AnimSFXConfig : AnimStringEnumScriptableObject
{
	public AnimSFXParamSet[] _animSFXParamList;
	public Dictionary<int, string> _animSFXParamDict = new Dictionary<int, string>();

	//call this in game
	public void Init()
	{
		_animSFXParamDict.Clear();
		foreach (var targetAnimBlendParam in _animSFXParamList)
		{
			_animSFXParamDict[targetAnimBlendParam._targetAnimStateHash] = targetAnimBlendParam._sfxName;
		}
	}

	public string GetSFXName(int animHash)
	{
		var _sfxName = string.Empty;
		if (_animSFXParamDict.ContainsKey(animHash))
		{
			_sfxName = _animSFXParamDict[animHash];
		}
		return _sfxName;
	}
}

public class AnimationListAttribute : PropertyAttribute
{
	public string _input;

	public AnimationListAttribute(string matchineName = "")
	{
		_input = matchineName;
	}
}
