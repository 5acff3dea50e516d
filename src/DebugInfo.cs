/// <summary>
/// Debug display switches.
/// </summary>
public static class DebugInfo
{
	public static bool isShowFps = false;
}
