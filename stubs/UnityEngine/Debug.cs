// Stand-in for the Unity engine's Debug (UnityEngine), written for this project: Log, LogWarning and LogError
// write to the console (errors and warnings to standard error).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object consoleLock = new object();

		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }

		static void Write(string prefix, object message)
		{
			string text = prefix + (message == null ? "Null" : message.ToString());
			lock (consoleLock)
			{
				if (prefix.Length == 0) Console.Out.WriteLine(text);
				else Console.Error.WriteLine(text);
			}
		}
	}
}
