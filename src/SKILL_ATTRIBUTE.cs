/// <summary>
/// A skill's kind, the number in its "skill_attr". The kinds are config numbers; the code names
/// none of them.
/// </summary>
public enum SKILL_ATTRIBUTE
{
}
