/// <summary>
/// Skill numbers for descriptions.
/// </summary>
public class SkillController : XObjectBehaviour
{
	/// <summary>
	/// The value of the effect key (an "effect" config id) at the skill's level.
	/// </summary>
	public static float GetSkillEffectValue(JsonTree skillProp, string key)
	{
		JsonTree effect = ConfigManager.GetConfig("effect", key);
		return effect == null ? 0 : SkillNumericEffect.GetAddValue(effect, skillProp.GetInt("level", 1));
	}
}
