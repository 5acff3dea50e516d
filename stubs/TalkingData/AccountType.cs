// Stand-in for AccountType (TalkingData Game Analytics SDK): the kind of account.
public enum AccountType
{
	TYPE1,
}
