/// <summary>
/// How long an actor built by ObjectBuilder lives. This client loads no scenes, so a
/// DONT_DELETE actor lives until it is destroyed.
/// </summary>
public enum ACTOR_LIFE
{
	DONT_DELETE,
}
