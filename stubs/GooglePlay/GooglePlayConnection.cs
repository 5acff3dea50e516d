// Stand-in for GooglePlayConnection (Stan's Assets Android Native plugin): the sign-in to Google Play games. connect()
// signs the player in on the next frame: ActionConnectionResultReceived, then "player_connected".
using System;

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public bool isConnected;

	public void connect()
	{
		Later(delegate
		{
			isConnected = true;
			GooglePlayManager.instance.player = new GooglePlayerTemplate();
			GooglePlayManager.instance.player.playerId = "gp_player";
			if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(new GooglePlayConnectionResult());
			dispatch("player_connected");
		});
	}
}
