// Stand-in for GooglePlayConnection (Stan's Assets Android Native plugin): the sign-in to Google Play games. connect()
// ends on the next frame as signInResult says: ActionConnectionResultReceived, then "player_connected" on success.
using System;

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	// The host's: how the next sign-in ends, and the account it signs in.
	public GP_ConnectionResultCode signInResult = GP_ConnectionResultCode.SUCCESS;
	public string accountPlayerId = "gp_player";

	public bool isConnected;

	public void connect()
	{
		Later(delegate
		{
			GooglePlayConnectionResult result = new GooglePlayConnectionResult();
			result.code = signInResult;
			isConnected = result.IsSuccess;
			if (isConnected)
			{
				GooglePlayManager.instance.player = new GooglePlayerTemplate();
				GooglePlayManager.instance.player.playerId = accountPlayerId;
			}
			if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(result);
			if (isConnected) dispatch("player_connected");
		});
	}
}
