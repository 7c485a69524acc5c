/*
 * Base component that registers under a fresh OBJECT_ID with ObjectManager in Awake, and
 * unregisters and marks itself destroyed in OnDestroy. Start builds a log name from the data
 * config's type name, the ID and a prefab suffix, and renames the GameObject with it, so the
 * config must be set before Start for this to happen. The Log methods forward to a shared logger
 * named "AI" only while LogEnabled is true.
 */
using UnityEngine;

/// <summary>
/// A EWObject is an object that has a defined name and ID. EWObjects are usually registered with an ObjectManager.
/// 一个EWObject 是一个对象的定义名称和ID。EWObjects通常与一个ObjectManager注册
/// </summary>


[AddComponentMenu("EW3/Logic/EWObject")]
public class EWObject : MonoBehaviour, CommandComponent, ObjectLog, ParamCallBack
{
	//派生类通过覆盖LogEnabled(日志开关选项)、 LogName（日志名称）
	//添加自己的LOG方法

	//inspector可设置属性，用于直接控制对象日志开关（依赖于LogEnabled属性）
    public bool						_logEnabled;
    /// <summary>
    /// Stays null until Start finds a data config with a non-empty type name, so LogName is null
    /// before then.
    /// </summary>
    protected string				_logName;

    private OBJECT_ID				_objectID;					// ID for this agent in the system

    /// <summary>
    /// Cached once in Awake; before Awake runs, ThisTransform and ThisObject return null.
    /// </summary>
    private Transform				_thisTransform;
    private GameObject				_thisObject;
    protected bool                  _isDestroyed;
    protected ObjectDataConfig      _dataConfig = null;

    
	public virtual bool LogEnabled { get { return _logEnabled; } }
	public virtual string  LogName { get { return _logName; } }

	public virtual void LogDebug(string format, params object[] args)
	{
		if(LogEnabled)
		{
			Logger.Debug(format, args);
		}
	}
	public virtual void LogInfo(string format, params object[] args)
	{
		if(LogEnabled)
		{
			Logger.Info(format, args);
		}
	}
	public virtual void LogWarn(string format, params object[] args)
	{
		if(LogEnabled)
		{
			Logger.Warn(format, args);
		}
	}
	public virtual void LogError(string format, params object[] args)
	{
		if(LogEnabled)
		{
			Logger.Error(format, args);
		}
	}

	public void CastME()
	{}

    /// <summary>
    /// Accepts every command by returning true without acting on it.
    /// </summary>
    public virtual bool HandleCommand(ref EWCommand ewd)
	{
        return true;
    }

    public OBJECT_ID ObjectID{get{return _objectID;}}
    public Transform ThisTransform{get{return _thisTransform;}}
    public GameObject ThisObject { get { return _thisObject; } }
    public bool IsDestroyed { get { return _isDestroyed; } }
    public ObjectDataConfig DataConfig
    {
        get { return _dataConfig; }
        set { _dataConfig = value; }
    }

    private class Logger : LoggerSingleton<EWObject.Logger>
    {
        public Logger()
        {
            Logger.SetLoggerName("AI");
        }
    }

    protected virtual void Awake() {
        _isDestroyed = false;

		_thisTransform = transform;
        _thisObject = gameObject;

        _objectID = new OBJECT_ID(this, EW_OBJECT_TYPE.OBJ_NORMAL);

		ObjectManager.Instance.RegisterObject(_objectID);
	}

    protected virtual void OnDestroy()
    {
        // If the manager instance is null, unregistering is skipped but the object is still marked
        // destroyed.
        if (ObjectManager.Instance != null)
        {
            ObjectManager.Instance.DisRegisterObject(_objectID);
        }

        _isDestroyed = true;
	}

    protected virtual void Start()
    {
        if (null != _dataConfig && !string.IsNullOrEmpty(_dataConfig.typeName))
        {
			// For type name "Orc", ID 5 and a prefab config this gives "[Orc5_prefab]"; a
			// non-prefab config gives "[Orc5]".
			_logName = "["+_dataConfig.typeName +_objectID.ID + (_dataConfig._isPrefab?"_prefab":string.Empty)+"]";
		    name = _logName;
        }
    }

    public virtual void ResetObject()
    { 
        // Clears only the config; the ID, cached references and log name keep their values.
        _dataConfig = null;
    }
}
