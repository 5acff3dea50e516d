// Stand-in for UnityEngine.Screen (Unity engine): the size the host sets through EngineHost.
namespace UnityEngine {
	public static class Screen {
		public static int width { get { return EngineHost.screenWidth; } }
		public static int height { get { return EngineHost.screenHeight; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}
}
