// Stand-in for TDGAAccount (TalkingData Game Analytics SDK): keeps the account's fields and records each call.
public class TDGAAccount
{
	public static TDGAAccount current;

	public string accountId;
	public string accountName;
	public AccountType accountType;
	public string gameServer;
	public int level;

	public static TDGAAccount SetAccount(string accountId)
	{
		TalkingDataGA.Record("SetAccount", accountId);
		current = new TDGAAccount { accountId = accountId };
		return current;
	}

	public void SetAccountName(string accountName)
	{
		TalkingDataGA.Record("SetAccountName", accountName);
		this.accountName = accountName;
	}

	public void SetAccountType(AccountType type)
	{
		TalkingDataGA.Record("SetAccountType", type);
		accountType = type;
	}

	public void SetGameServer(string gameServer)
	{
		TalkingDataGA.Record("SetGameServer", gameServer);
		this.gameServer = gameServer;
	}

	public void SetLevel(int level)
	{
		TalkingDataGA.Record("SetLevel", level);
		this.level = level;
	}
}
