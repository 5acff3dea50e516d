/// <summary>
/// Whether an effect's amount is a flat value or a percent.
/// </summary>
public enum UNIT
{
	VALUE,
	PERCENT,
}
