/// <summary>
/// The battle's random numbers, drawn from the battle's seed (xorshift), so the same seed gives
/// the same battle.
/// </summary>
public class CombatRandom
{
	uint m_state;

	public CombatRandom(uint seed)
	{
		m_state = seed == 0 ? 0x6D2B79F5u : seed;
	}

	/// <summary>
	/// A number in [0, 1).
	/// </summary>
	public float value
	{
		get
		{
			m_state ^= m_state << 13;
			m_state ^= m_state >> 17;
			m_state ^= m_state << 5;
			return (m_state >> 8) / 16777216f;
		}
	}

	public float Range(float min, float max)
	{
		return min + (max - min) * value;
	}
}
