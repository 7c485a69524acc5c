using UnityEngine;

/// <summary>
/// Component singleton. The component that wakes up stores itself as Instance (GlobalManager adds
/// the managers by name at boot); Instance is null until then and again after it is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;

	public static T Instance
	{
		get
		{
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		_instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		// Only the current instance clears the slot, so a later one is kept.
		if (_instance == this as T)
		{
			_instance = null;
		}
	}
}
