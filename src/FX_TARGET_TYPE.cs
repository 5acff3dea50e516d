/// <summary>
/// Where a skill's execute fx plays.
/// </summary>
public enum FX_TARGET_TYPE
{
	SELF,
	TARGET,
	TARGET_POINT,
	AREA_FRONT,
	AREA_CENTER,
	AREA_FAR,
	AREA_SELECTED_POINT,
}
