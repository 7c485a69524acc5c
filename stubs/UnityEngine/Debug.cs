// Stand-in for UnityEngine.Debug (the Unity engine is not rebuilt): messages go to the console
// (logs to standard output, warnings and errors to standard error); drawing helpers do nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_lock = new object();

		static void Write(string kind, object message, bool error)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (s_lock)
			{
				if (error)
					Console.Error.WriteLine(kind + text);
				else
					Console.Out.WriteLine(kind + text);
			}
		}

		public static void Log(object message)
		{
			Write("", message, false);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message, true);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning: ", message, true);
		}

		public static void LogError(object message)
		{
			EngineHost.ErrorCount++;
			Write("Error: ", message, true);
		}

		public static void LogException(Exception exception)
		{
			EngineHost.ExceptionCount++;
			EngineHost.LastException = exception;
			Write("Exception: ", exception, true);
		}
	}
}
