/// <summary>
/// Placeholder for src/ArenaController.cs while that file is still off the build (issue 13): only
/// the member issue 4's files call. Game.csproj drops it once the real file builds.
/// </summary>
public class ArenaController : XActorBehaviour
{
	public JsonTree nobility
	{
		get { return ConfigManager.GetConfig("nobility", gameObject.GetPropController().GetString("arena.nobility")); }
	}
}
