using UnityEngine;

namespace DraviDex
{
	/// <summary>
	/// The pay popup's 3D buttons: a tap answers the popup (yes; no or ok) or acts on GGPay (coin, more, google; result: check the DLP payment).
	/// </summary>
	public class GGPayButton : MonoBehaviour
	{
		public string action;

		void OnMouseDown()
		{
			switch (action)
			{
				case "yes":
					GGPay.instance.popup.return_value = 2;
					break;
				case "no":
				case "ok":
					GGPay.instance.popup.return_value = 1;
					break;
				case "coin":
					GGPay.instance.Open(1);
					break;
				case "more":
					GGPay.instance.DoMore();
					break;
				case "google":
					GGPay.instance.DoGoogle();
					break;
				case "result":
					GGPay.instance.DoRequestDLPResult();
					break;
			}
		}
	}
}
