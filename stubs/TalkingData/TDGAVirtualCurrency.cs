// Stand-in for TDGAVirtualCurrency (TalkingData Game Analytics SDK): records each call.
public static class TDGAVirtualCurrency
{
	public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
	{
		TalkingDataGA.Record("OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
	}

	public static void OnChargeSuccess(string orderId)
	{
		TalkingDataGA.Record("OnChargeSuccess", orderId);
	}

	public static void OnReward(double virtualCurrencyAmount, string reason)
	{
		TalkingDataGA.Record("OnReward", virtualCurrencyAmount, reason);
	}
}
