/// <summary>
/// The client's version.
/// </summary>
public static class VersionNo
{
	public static string core_version_string = "1.0.0";
}
