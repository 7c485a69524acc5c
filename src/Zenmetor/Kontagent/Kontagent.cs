using System.Collections.Generic;
using System.Text;

namespace Zenmetor.Kontagent
{
	/// <summary>
	/// Stand-in for the Kontagent analytics (not rebuilt): each event is written to the log with its
	/// parameters instead of being sent.
	/// </summary>
	public static class Kontagent
	{
		public static void StartSession(string apiKey, bool testMode)
		{
		}

		public static void LogEvent(string name, string st1, string st2, string st3, int? level, int? value, Dictionary<string, string> data)
		{
			StringBuilder builder = new StringBuilder();
			if (data != null)
			{
				foreach (KeyValuePair<string, string> pair in data)
				{
					builder.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
				}
			}
			Logger.Debug("{0} {1}/{2}/{3} l={4} v={5}{6}", name, st1, st2, st3, level, value, builder.ToString());
		}

		class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Package.Kontagent");
			}
		}
	}
}
