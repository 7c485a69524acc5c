using System;
using UnityEngine;

/// <summary>
/// A sound effect entry of an MMediaEffect group: plays the named sound through SoundManager.
/// </summary>
[Serializable]
public class MMediaEffectInfoSfx : MMediaEffectInfoAll
{
	public string _sfxName = string.Empty;

	public override void PlayEffect()
	{
		base.PlayEffect();
		if (!string.IsNullOrEmpty(_sfxName) && SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySoundEffect(_sfxName);
		}
	}

	public override void StopEffect()
	{
		// A sound effect plays to its end; only the flag is cleared.
		_isPlaying = false;
	}
}
