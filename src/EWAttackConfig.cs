/*
 * Serializable entry that pairs an attack module name and its conditions with the resolved
 * AttackBase instance, and exposes that instance's energy cost.
 */
using System;

using UnityEngine;



[Serializable]
public class EWAttackConfig {
    public EWAttackConfig() {
    }


    public AttackBase AttackModule {
        get { return _attackModule; }
        set { _attackModule = value; }
    }


    public int EnergyCost {
        get { return _attackModule._energyCost;}
    }


    public string _attackModuleName;


    protected AttackBase _attackModule;


    public AttackConditions[] _attackConditions;
}
