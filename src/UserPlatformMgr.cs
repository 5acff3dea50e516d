using System.Collections;

/// <summary>
/// The platform's adapters: the sign-in in use.
/// </summary>
public class UserPlatformMgr
{
	static UserPlatformMgr s_instance = new UserPlatformMgr();

	public ILoginAdapter currentLoginAdapter = new PlatformLoginAdapter();

	public static UserPlatformMgr instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Leaves the game the way the sign-in does; without one, nothing happens.
	/// </summary>
	public IEnumerator StartExitGame()
	{
		if (currentLoginAdapter != null)
			yield return GlobalManager.instance.StartCoroutine(currentLoginAdapter.StartExitGame());
	}

	/// <summary>
	/// The pay channel of the pay adapter in use, for the analytics.
	/// </summary>
	public string curPayChannelID = string.Empty;

	// ---- payment ----

	public IPayAdapter currentPayAdapter = new PlatformPayAdapter();

	/// <summary>
	/// The recharge shop of the pay adapter in use: the "recharge" rows whose recharge_shop_id it is.
	/// </summary>
	public string curRechargeShopID = PlatformBilling.storeID;

	/// <summary>
	/// Whether the account (the signed-in one when uid is empty) is one of the server config's
	/// "test_accounts", whose payments stay out of the analytics.
	/// </summary>
	public bool IsTestAccount(string uid)
	{
		if (string.IsNullOrEmpty(uid))
			uid = GlobalManager.instance.userInfo.GetString("userID");
		return ResourceManager.serverConfig.GetStringList("test_accounts").Contains(uid);
	}
}
