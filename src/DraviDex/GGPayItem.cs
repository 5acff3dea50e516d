/*
 * Represents one purchasable coin pack. Init stores the four strings and shows them in the text
 * meshes. A mouse-down while GGPay is not loading opens a confirmation popup and waits for its
 * answer; on confirmation it starts GGPay.DeductCoin with the stored strings, and otherwise it
 * turns the loader off.
 */
using UnityEngine;
using System.Collections;

namespace DraviDex
{
    public class GGPayItem : MonoBehaviour
    {

        public GameObject bg;

        public TextMesh amount_t;
        public TextMesh currency_t;
        public TextMesh game_money_amount_t;
        public TextMesh game_currency_t;

        public string amount;
        public string currency;
        public string game_money_amount;
        public string game_currency;

        public void Init(string amount, string currency, string game_money_amount, string game_currency)
        {
            this.amount = amount;
            this.currency = currency;
            this.game_money_amount = game_money_amount;
            this.game_currency = game_currency;

            amount_t.text = amount;
            currency_t.text = currency;
            game_money_amount_t.text = game_money_amount;
            game_currency_t.text = game_currency;
        }

        void OnMouseDown()
        {

            // This check blocks a second purchase while a request or popup keeps is_loading true.
            if (!GGPay.instance.is_loading)
            {
                StartCoroutine(Confirm());
            }
        }

        IEnumerator Confirm()
        {
            Debug.Log("Confirm...");
            // Set before the popup opens, so other items ignore taps while this confirmation is
            // pending.
            GGPay.instance.Loading(true);

            GGPayPopup popup = GameObject.FindObjectOfType<GGPayPopup>();

            popup.Pop("Are you sure to purchase " + amount + "  Coin?");

            // Pop resets return_value to 0; the loop polls each frame until it changes, and only 2
            // counts as confirmation.
            while (popup.return_value == 0)
            {
                yield return 0;
            }

            if (popup.return_value == 2)
            {
                Debug.Log("Confirm...Y");

                StartCoroutine(GGPay.instance.DeductCoin(amount, currency, game_money_amount, game_currency, "unity|niran"));
            }
            else
            {
                Debug.Log("Confirm...N");
                GGPay.instance.Loading(false);
            }
            
        }
    }
}
