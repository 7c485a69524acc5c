/*
 * Base component whose virtual start and end hooks do nothing by default; EndEffect returns 0
 * unless a subclass overrides it.
 */
using UnityEngine;

public class BulletDisplayer : MonoBehaviour 
{
	public virtual void StartEffect()
	{
	}
	
	public virtual float EndEffect()
	{
		return 0f;
	}
}
