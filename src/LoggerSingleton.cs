using System;

/// <summary>
/// Named logger. Each logger class derives from LoggerSingleton of itself and names itself in its
/// constructor; the static Debug/Info/Warn/Error write through UnityEngine.Debug with that name.
/// </summary>
public class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
{
	public enum LogLevel
	{
		kLogLevelDebug,
	}

	private static T _instance;
	private static string _loggerName = typeof(T).Name;
	private static LogLevel _level = LogLevel.kLogLevelDebug;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				// The constructor may call SetLoggerName, which only touches the static name.
				_instance = new T();
			}
			return _instance;
		}
	}

	public static void SetLoggerName(string name)
	{
		_loggerName = name;
	}

	public static LogLevel GetLevel()
	{
		return _level;
	}

	public static void Debug(string format, params object[] args)
	{
		UnityEngine.Debug.Log(Compose("DEBUG", format, args));
	}

	public static void Info(string format, params object[] args)
	{
		UnityEngine.Debug.Log(Compose("INFO", format, args));
	}

	public static void Warn(string format, params object[] args)
	{
		UnityEngine.Debug.LogWarning(Compose("WARN", format, args));
	}

	public static void Error(string format, params object[] args)
	{
		UnityEngine.Debug.LogError(Compose("ERROR", format, args));
	}

	/// <summary>
	/// Without arguments the text is taken as it is, so braces in a payload do not break it.
	/// </summary>
	private static string Compose(string level, string format, object[] args)
	{
		T logger = Instance;
		string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
		return "[" + _loggerName + "][" + level + "] " + text;
	}
}
