/// <summary>
/// Log of the network layer: each line names the state or class that wrote it and, when given,
/// the error code.
/// </summary>
public class SydanoLogger : LoggerSingleton<SydanoLogger>
{
	public SydanoLogger()
	{
		SetLoggerName("Sydano");
	}

	public static void SydanoLogInfo(string callerName, string info, int errorCode = 0)
	{
		if (errorCode != 0)
		{
			Info("{0}: {1} (error code {2})", callerName, info, errorCode);
		}
		else
		{
			Info("{0}: {1}", callerName, info);
		}
	}
}
