/// <summary>
/// The application-wide logger, for messages that belong to no single class.
/// </summary>
public class AppLogger : LoggerSingleton<AppLogger>
{
	public AppLogger()
	{
		SetLoggerName("App");
	}
}
