// Stand-in for UnityEngine's Debug: messages go to Console.Out, errors to Console.Error and are counted.
// Break (pause the editor) does nothing. Quiet (host-facing) drops ordinary and warning messages.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static int ErrorCount;
		public static bool Quiet;

		public static void Log(object message)
		{
			if (!Quiet) Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			if (!Quiet) Console.Out.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			ErrorCount++;
			Console.Error.WriteLine("Error: " + message);
		}

		public static void Break() { }
	}
}
