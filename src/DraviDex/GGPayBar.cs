/*
 * Shows the player's coin balance, username and reference number in three TextMesh fields. GGPay
 * calls UpdateCoin, which writes GGPay.coin_balance and then copies the profile values from
 * GG.instance. UpdateUserProfile fetches the same two profile values from a public profile request
 * keyed by GG.instance.uid.
 */
using UnityEngine;
using System.Collections;

namespace DraviDex
{
	public class GGPayBar : MonoBehaviour {

		public TextMesh coin;
		public TextMesh id;
		public TextMesh cus_no;

		public void UpdateCoin()
		{
			// Concatenating with an empty string turns the integer into text, such as "150".
			coin.text = string.Empty+GGPay.coin_balance;

			UpdateData();
		}

		void Start()
		{
			// Both fields stay blank until UpdateData or UpdateUserProfile fills them.
			id.text = string.Empty;
			cus_no.text = string.Empty;
		}

		public void UpdateData()
		{
			// Requires GG.instance.user_profile to be loaded already with a Data.Username entry.
			id.text = GG.instance.user_profile["Data"]["Username"].Value;
			cus_no.text = GG.instance.ref_id;
		}

		public IEnumerator UpdateUserProfile()
		{
			string url = "http://api.example/WCF_Platform_V2_PublicProfile/WCF_Platform_V2_PublicProfile.svc/get_PublicProfile_by_UID?";
			url = url + "UID=" + GG.instance.uid;
			
			WWW get = new WWW(url);
			
			yield return get;
			// On a network error the coroutine ends and the fields keep their previous text.
			if (get.error != null)
				yield break;

			JSONNode r_json = JSONNode.Parse(get.text); //Parse
			Debug.Log("re_json" + r_json.ToString());
			Debug.Log("re_json" + r_json["response"]["result"].ToString());

			id.text = r_json["Data"]["Username"].Value;
			cus_no.text = r_json["Data"]["RefID"].Value;

		}
	}
}
