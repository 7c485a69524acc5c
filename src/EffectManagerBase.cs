/*
 * Base MonoBehaviour for effect managers: subclasses get a living-effect list that InstantiatePool
 * creates and DestroyPool empties, plus a root transform; Start does nothing here and Update is an
 * empty virtual.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManagerBase : MonoBehaviour
{
	protected class LivingEffect
	{
		public AvatarController _avatar;
		public EffectInstance _effect;
        public int _effID = -1;

	}
    //------------------------
	protected List<EffectInstance> _livingEffects;

    protected Transform _myRoot;


    protected virtual void InstantiatePool()
    {
        _livingEffects = new List<EffectInstance>();
    }
    
    public virtual void DestroyPool()
    {
        _livingEffects.Clear();
    }

    //------------------------

    // Use this for initialization
    void Start()
    {
    }

    protected virtual void Update()
    {
    }
}
