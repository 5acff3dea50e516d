// Stand-in for UnityEngine.Application (Unity engine): platform and language from EngineHost; Quit is logged.
namespace UnityEngine {
	public static class Application {
		public static RuntimePlatform platform { get { return EngineHost.platform; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.systemLanguage; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void Quit() { Debug.Log("Application: quit"); }
	}
}
