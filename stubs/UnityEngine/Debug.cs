// Stand-in for UnityEngine.Debug (Unity engine): "[log] msg" lines on standard output, also raised as EngineHost.logMessageReceived.
using System;

namespace UnityEngine {
	public static class Debug {
		static void Write(string type, object message) {
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine("[" + type + "] " + text);
			EngineHost.RaiseLog(type, text);
		}

		public static void Log(object message) { Write("log", message); }
		public static void Log(object message, Object context) { Write("log", message); }
		public static void LogWarning(object message) { Write("warning", message); }
		public static void LogWarning(object message, Object context) { Write("warning", message); }
		public static void LogError(object message) { Write("error", message); }
		public static void LogError(object message, Object context) { Write("error", message); }
		public static void LogException(Exception exception) { Write("error", Describe(exception)); }
		public static void LogException(Exception exception, Object context) { Write("error", Describe(exception)); }

		static string Describe(Exception e) {
			string s = e.GetType().FullName + ": " + e.Message;
			// The trace stops at the first reflection frame, leaving out the reflective call that
			// reached the game code and every frame below it.
			foreach (string line in (e.StackTrace ?? "").Split('\n')) {
				if (line.Contains("System.Reflection.") || line.Contains("InvokeStub_")) {
					break;
				}
				s += "\n" + line.TrimEnd();
			}
			return s;
		}
	}
}
