// Stand-in for the engine's Debug: one line per message on standard output.
using System;

namespace UnityEngine {

public sealed class Debug {
	static void Write(string prefix, object message) {
		string s = message == null ? "Null" : message.ToString();
		Console.Out.WriteLine(prefix + s.Replace("\r\n", "\\n").Replace("\n", "\\n"));
	}
	public static void Log(object message) { Write("", message); }
	public static void Log(object message, Object context) { Write("", message); }
	public static void LogWarning(object message) { Write("WARNING: ", message); }
	public static void LogWarning(object message, Object context) { Write("WARNING: ", message); }
	public static void LogError(object message) { Write("ERROR: ", message); }
	public static void LogError(object message, Object context) { Write("ERROR: ", message); }
	/// <summary>
	/// Only prints a line, unlike Unity, which pauses the Editor here.
	/// </summary>
	public static void Break() { Write("", "Debug.Break"); }
}

}
