/*
 * Asset holding despawn options: pooling, when to swap materials, and the effect material.
 */
using UnityEngine;

public class ACDespawnConfig : ScriptableObject{

	public bool _returnToPool = true;
	public bool _changeMatWhenDespawn;
	public bool _changeMatAfterDeadAnim = true;
	public MAT_TYPE _fxMatType;
	public MaterialModConfig _fxMatMod;

	public ACDespawnConfig(){}
	
}
