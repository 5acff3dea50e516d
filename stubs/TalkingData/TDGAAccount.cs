// Stand-in for TDGAAccount (TalkingData Game Analytics SDK): records each call.
public class TDGAAccount
{
	public static TDGAAccount SetAccount(string accountId)
	{
		TalkingDataGA.Record("SetAccount", accountId);
		// A new, empty object on each call, so the records from later setters do not name the
		// account.
		return new TDGAAccount();
	}

	public void SetAccountName(string accountName)
	{
		TalkingDataGA.Record("SetAccountName", accountName);
	}

	public void SetAccountType(AccountType type)
	{
		TalkingDataGA.Record("SetAccountType", type);
	}

	public void SetGameServer(string gameServer)
	{
		TalkingDataGA.Record("SetGameServer", gameServer);
	}

	public void SetLevel(int level)
	{
		TalkingDataGA.Record("SetLevel", level);
	}
}
