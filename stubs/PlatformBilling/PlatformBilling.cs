// Stand-in for the platform's in-app billing SDK (the store's purchase sheet): answers each purchase a frame later as not paid (the player left the sheet), and records each call. Only AnswerPaid, which a test calls itself, makes it answer paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public static class PlatformBilling
{
	/// <summary>
	/// The store this SDK sells through (the recharge shop of its products).
	/// </summary>
	public const string storeID = "platform";

	public static List<string> calls = new List<string>();

	static int s_paid;

	/// <summary>
	/// For tests only: the player pays for the next count purchases.
	/// </summary>
	public static void AnswerPaid(int count)
	{
		s_paid = count;
	}

	/// <summary>
	/// Sells the product for the order; onDone gets (error, receipt): "ok" and the store's receipt
	/// when paid, else "purchase_cancelled".
	/// </summary>
	public static IEnumerator Purchase(string productID, string orderID, Action<string, string> onDone)
	{
		calls.Add("Purchase " + productID + " " + orderID);
		yield return null;
		if (s_paid <= 0)
		{
			onDone("purchase_cancelled", null);
			yield break;
		}
		s_paid--;
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(productID + ":" + orderID));
		onDone("ok", Convert.ToHexString(hash, 0, 16).ToLowerInvariant());
	}
}
