/// <summary>
/// What a skill or effect does to the units it reaches: damage, heal, or damage to enemies and
/// heal to allies.
/// </summary>
public enum DAMAGE_TYPE
{
	INVALID = -1,
	PHYSICAL_ATTACK = 0,
	MAGICAL_ATTACK = 1,
	HEAL = 2,
	PHYSICAL_AND_HEAL = 3,
	MAGICAL_AND_HEAL = 4,
}
