/// <summary>
/// An effect's "buff_type": 1 helps the unit, 2 harms it.
/// </summary>
public enum BUFF_TYPE
{
	BUFF = 1,
	DEBUFF = 2,
}
