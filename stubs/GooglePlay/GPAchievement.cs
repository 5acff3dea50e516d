// Stand-in for GPAchievement (Stan's Assets Android Native plugin): an achievement as last loaded.
public class GPAchievement
{
	public string id;
	public int currentSteps;
}
