// Stand-in for GooglePlayerTemplate (Stan's Assets Android Native plugin): the signed-in player.
public class GooglePlayerTemplate
{
	public string playerId;
}
