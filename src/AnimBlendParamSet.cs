using UnityEngine;
using System;

/// <summary>
/// One target state of an AnimBlendMapping and the crossfade time into it.
/// </summary>
[Serializable]
public class AnimBlendParamSet
{
	[AnimStringEnumAttribute]
	public string _animStateName;

	/// <summary>
	/// Full-path hash of the target state on the Base layer, recomputed on every read.
	/// </summary>
	public int _targetAnimStateHash
	{
		get
		{
			return Animator.StringToHash("Base." + _animStateName);
		}
	}
	public float _blendDuration;
}
