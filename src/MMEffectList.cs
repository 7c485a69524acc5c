/*
 * Groups inspector-set arrays of camera, sfx and sight effect info.
 */
using UnityEngine;

public class MMEffectList : MonoBehaviour
{
	public MMediaEffectInfoCemara[] _cameras;
	public MMediaEffectInfoSfx[] _sfxs;
	public MMediaEffectInfoSight[] _sights;
}
