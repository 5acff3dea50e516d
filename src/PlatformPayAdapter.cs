using System;
using System.Collections;

/// <summary>
/// Pays through the platform's billing SDK. The receipt of a paid order goes to the game server
/// for verification (a GET of &lt;server&gt;/pay/verify, see PayController.RequestServerVerification),
/// which settles the order later, so StartPay then answers "event_mode".
/// </summary>
public class PlatformPayAdapter : IPayAdapter
{
	public IEnumerator StartPay(JsonTree order)
	{
		string orderID = order.GetString("c_order_id");
		string error = null;
		string receipt = null;
		yield return PlatformBilling.Purchase(order.GetString("recharge_id"), orderID, delegate(string e, string r)
		{
			error = e;
			receipt = r;
		});
		if (error == "ok")
		{
			string url = GlobalManager.instance.settings.GetString("server") + "/pay/verify?c_order_id=" + Uri.EscapeDataString(orderID) + "&receipt=" + receipt;
			GlobalManager.main_actor.GetPayController().RequestServerVerification(orderID, url);
			error = "event_mode";
		}
		yield return JsonTree.Create("error", error);
	}
}
