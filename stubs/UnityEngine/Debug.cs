// Stand-in for UnityEngine.Debug (the Unity engine is not rebuilt): messages go to the console
// (logs to standard output, warnings and errors to standard error); drawing helpers do nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_lock = new object();

		public static bool isDebugBuild
		{
			get { return true; }
		}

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

		public static void Log(object message, Object context)
		{
			Write("", message, false);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write("", string.Format(format, args), false);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message, true);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning: ", message, true);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write("Warning: ", string.Format(format, args), true);
		}

		public static void LogError(object message)
		{
			EngineHost.ErrorCount++;
			Write("Error: ", message, true);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			EngineHost.ExceptionCount++;
			EngineHost.LastException = exception;
			Write("Exception: ", exception, true);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void Break()
		{
		}
	}
}
