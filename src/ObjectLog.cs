/// <summary>
/// Per-object logging: the object decides whether it logs and under which name.
/// </summary>
public interface ObjectLog
{
	bool LogEnabled { get; }

	string LogName { get; }

	void LogDebug(string format, params object[] args);

	void LogInfo(string format, params object[] args);

	void LogWarn(string format, params object[] args);

	void LogError(string format, params object[] args);
}
