/// <summary>
/// The result of one hit. The target's "damage_modify" listeners may change value before it is
/// taken off the target's hp.
/// </summary>
public class DamageCalContext
{
	public DAMAGE_TYPE damageType;
	public float value;

	public static DamageCalContext Allocate()
	{
		return new DamageCalContext();
	}

	public static void Free(DamageCalContext ctx)
	{
		ctx.value = 0;
	}
}
