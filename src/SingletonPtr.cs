/// <summary>
/// Lazy singleton. T must derive from SingletonPtr&lt;T&gt; so its constructor stores itself in
/// _instance.
/// </summary>
public class SingletonPtr<T> where T : class, new()
{
	// Do not worry about thread synchronization
	protected static T _instance;

	protected SingletonPtr()
	{
		// Make sure same instance
		_instance = this as T;
	}

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				new T();
			}
			
			return _instance;
		}
	}

	protected void OnDestroy()
	{
		// Clearing the instance lets the next Instance access create a new one.
		_instance = null;
	}
}
