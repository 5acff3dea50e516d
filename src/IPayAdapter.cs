using System.Collections;

/// <summary>
/// A platform's payment.
/// </summary>
public interface IPayAdapter
{
	/// <summary>
	/// Pays for the order; yields a JsonTree last, for StartCoroutine&lt;JsonTree&gt;, whose "error" is
	/// "ok" (paid: the server is polled), "purchase_cancelled", "event_mode" (the result comes
	/// later, as events) or a message key.
	/// </summary>
	IEnumerator StartPay(JsonTree order);
}
