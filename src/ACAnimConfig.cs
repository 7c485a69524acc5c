/*
 * Serializable holder pairing an animation blend config with an animation sound-effect config.
 */
using UnityEngine;

[System.Serializable]
public class ACAnimConfig
{
	public AnimBlendConfig _animBlendConfig;
	public AnimSFXConfig _animSFXConfig;
}
