// Stand-in for GP_ConnectionResultCode (Stan's Assets Android Native plugin): how a sign-in ended.
public enum GP_ConnectionResultCode
{
	SUCCESS
}
