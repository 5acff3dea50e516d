/*
 * Drives an in-game payment panel: Open refreshes the coin balance, starts ViewUpdate to slide the
 * panel into view and starts the coroutine named "Page" plus the page number, while Close only
 * flags the panel to slide away. Page1 fetches a price plan that every GGPayCoinItemList turns
 * into items, whose confirmation calls DeductCoin; Page2 requests a transaction id and loads a web
 * view, and DoRequestDLPResult later asks for that transaction's outcome. Each server request is
 * signed by joining values with "|", ending with GG.instance.app_secret, and hashing the result
 * with GG.GetMD5, after the timestamp and IP coroutines it depends on have finished. Outcomes
 * leave through the static events, popups and Loading, whose is_loading flag GGPayItem checks
 * before starting a purchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

namespace DraviDex
{
    public class GGPay : MonoBehaviour
    {

        /// <summary>
        /// Assigned in Awake, so the most recently awakened GGPay is the one that GGPayItem and
        /// GGPayPopup reach.
        /// </summary>
        public static GGPay instance;
        public static bool use_il2cpp;

        /// <summary>
        /// Static so GGPayBar.UpdateCoin can read it; GetCoinBalance writes it as a whole number.
        /// </summary>
        public static int coin_balance;

        #region Event Delegate
        public delegate void GGPayOpen();
        public static event GGPayOpen didGGPayOpen;

        public delegate void GGPayClose();
        public static event GGPayClose didGGPayClose;

        /// <summary>
        /// Argument order matches the order in which DeductCoin reads the result fields from the
        /// response.
        /// </summary>
        public delegate void deductCoinSuccess(string transaction_id, string reference_id, string charged_amount, string coin_balance, string game_money_amount, string game_currency, string other, string unixtimestamp, string hash_value, string result, string remark);
        public static event deductCoinSuccess didDeductCoinSuccess;

        public delegate void deductCoinFail(string msg);
        public static event deductCoinFail didDeductCoinFail;

        public delegate void dlpSuccess(string transaction_id, string reference_id, string payment_code, string price, string currency, string ggcoin_amount, string game_money_amount, string game_currency, string other, string unixtimestamp, string hash_value, string result, string remark);
        public static event dlpSuccess didDlpSuccess;

        public delegate void dlpFail(string msg);
        public static event dlpFail didDlpFail;

        /// <summary>
        /// Raised only by DoGoogle; this class sends no request for it.
        /// </summary>
        public delegate void openGoogleIAP();
        public static event openGoogleIAP didOpenGoogleIAP;
        #endregion

        public Loader loader;
        public GGPayPopup popup;
        public WebViewController webview_ctrl;
        
		public Transform slider;
        /// <summary>
        /// Index 0 is the portrait visual and index 1 the landscape one, as Open and Close switch
        /// them.
        /// </summary>
        public GameObject[] visual;
        /// <summary>
        /// The first half holds the portrait pages and the second half the landscape pages (see
        /// SetPage), so the array length must be twice the page count.
        /// </summary>
        public GameObject[] page;

        /// <summary>
        /// Each Page coroutine keeps looping while this equals its own number, so starting another
        /// page ends the previous loop on its next frame.
        /// </summary>
        public int current_page;

        /// <summary>
        /// Set by RequestDLPTransactionID and read by RequestDLPResult, so a result request only
        /// refers to the last transaction that was requested.
        /// </summary>
        public string transaction_id;
        /// <summary>
        /// This file reads it but never assigns it; the enumerables passed to
        /// SetReferenceIDGenerator run right before each read.
        /// </summary>
        public string reference_id;
        /// <summary>
        /// Sent, and included in the signed string, by DeductCoin and RequestDLPTransactionID;
        /// SetOtherParameter replaces it.
        /// </summary>
        public string other = "Unity4|Niran|is|really|handsome";
        /// <summary>
        /// Chooses the target of the ViewUpdate slide: on screen while true, 20 units below while
        /// false.
        /// </summary>
        bool is_open;

        /// <summary>
        /// Holds the running ViewUpdate so that Open can stop it before starting a new one;
        /// otherwise two loops would move the slider at once.
        /// </summary>
        private Coroutine update = null;
        public GGPayButtonAligner[] button_aligner;
        /// <summary>
        /// The three flags default to true, are stored by ShowButton and take effect only when
        /// InitButtonAligner passes them on.
        /// </summary>
        bool btn_coin = true;
        bool btn_more = true;
        bool btn_google = true;

        /// <summary>
        /// Default Params for payment API
        /// </summary>
        #region Default Params
        private static class API
        {
            /// <summary>
            /// Each base URL ends in "?", so callers append the first "name=value" pair directly
            /// and join the rest with "&amp;".
            /// </summary>
            public static string get_price_plan
            {
                get { return "http://payment.example/payment_gateway/sdkv2/getpriceplan.ashx?"; }
            }
            public static string deduct_coin
            {
                get { return "http://payment.example/payment_gateway/sdkv2/deductcoin/deductcoinapi.ashx?"; }
            }
            public static string get_deduct_coin_result
            {
                get { return "http://payment.example/payment_gateway/sdkv2/deductcoin/getdeductresultAPI.ashx?"; }
            }
            public static string request_dlp_transaction_id
            {
                get { return "http://payment.example/payment_gateway/sdkv2/PaymentService/RequestDLPtransactionID.ashx?"; }
            }
            public static string request_dlp
            {
                get { return "http://payment.example/payment_gateway/sdkv2/PaymentService/RequestDLP.aspx?"; }
            }
            public static string request_dlp_result
            {
                get { return "http://payment.example/payment_gateway/sdkv2/PaymentService/RequestDLPResult.ashx?"; }
            }
        }
        #endregion

        /// <summary>
        /// Set by Loading and by GGPayPopup, which holds it true while a popup is open; GGPayItem
        /// ignores taps while it is true.
        /// </summary>
        public bool is_loading;

		void Awake ()
        {
            instance = this;
            is_open = false;
		}

        /// <summary>
        /// Open GGPay.
        /// </summary>
        /// <param name="page_no">The Number Of Page You Want To Open, Default Is 0.</param>
        public void Open(int page_no = 0)
        {
            #region SetLayer
            // The layer is applied before the culling mask, so this camera draws only objects on
            // GG.layer, including every child of the panel.
            GG.SetLayerRecursively(gameObject, GG.layer);
            camera.cullingMask = 1 << LayerMask.NameToLayer(GG.layer);
            #endregion

            #region DidGGPayOpen
            // Only page 0 raises didGGPayOpen, so DoMore's call to Open(2) does not raise it a
            // second time.
            if (page_no == 0) if (didGGPayOpen != null) didGGPayOpen();
            #endregion

            // The balance request runs alongside the page coroutine; neither waits for the other.
            StartCoroutine(GetCoinBalance());

            is_open = true;

            if (update != null) StopCoroutine(update);
            update = StartCoroutine( ViewUpdate() );

            if (ViewController.isPortrait() )
            {
                visual[0].SetActive(true);
                visual[1].SetActive(false);
            }
            if (!ViewController.isPortrait() )
            {
                visual[0].SetActive(false);
                visual[1].SetActive(true);
            }

            // The page coroutine is found by its name, so page_no must be 0, 1 or 2, the only Page
            // methods here.
            StartCoroutine("Page" + page_no);
        }

        public void Close()
        {
            #region DidGGPayClose
            // Close leaves ViewUpdate running; with is_open false, that loop slides the panel out
            // of view.
            if (didGGPayClose != null) didGGPayClose();
            #endregion

            is_open = false;

            if (ViewController.isPortrait() )
            {
                visual[0].SetActive(true);
                visual[1].SetActive(false);
            }
            if (!ViewController.isPortrait() )
            {
                visual[0].SetActive(false);
                visual[1].SetActive(true);
            }

        }

        /// <summary>
        /// Show Buttons in BarButtonAligner
        /// </summary>
        /// <param name="coin">Coin To Show.</param>
        /// <param name="more">More Option To Show.</param>
        /// <param name="google">Google IAP To Show.</param>
        public void ShowButton(bool coin, bool more, bool google)
        {
            // Only stores the choice; the buttons change on the next InitButtonAligner, which
            // Page0 calls.
            btn_coin = coin;
            btn_more = more;
            btn_google = google;
        }

        /// <summary>
        /// Init Compontent After ShowButton
        /// </summary>
        public void InitButtonAligner()
        {
            // Aligners that are inactive, such as those on the other orientation's page, are
            // skipped and keep their earlier layout.
            foreach(GGPayButtonAligner b in button_aligner)
                if (b.isActiveAndEnabled) b.Init(btn_coin, btn_more, btn_google);
        }
        
        #region Page
        IEnumerator Page0()
        {
            current_page = 0;
            SetPage(current_page);
            InitButtonAligner();

            // Does no work; it only keeps this page's coroutine alive until current_page changes.
            while (current_page == 0)
            {
                yield return 0;
            }

        }
        IEnumerator Page1()
        {
            current_page = 1;
            SetPage(current_page);
            DoCoin();

            while (current_page == 1)
            {
                yield return 0;
            }
        }
        IEnumerator Page2()
        {
            current_page = 2;

            SetPage(current_page);

            // Waits for the whole transaction request, including the web view load, before idling.
            yield return StartCoroutine(RequestDLPTransactionID(other));

            while (current_page == 2)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name. With six pages, landscape page 1
        /// activates index 1 + 6 / 2 = 4.
        /// </summary>
        void SetPage(int current_page)
        {
            foreach (GameObject g in page) g.SetActive(false);
            if ( ViewController.isPortrait() )
                page[current_page].SetActive(true);
            else
                page[current_page + page.Length / 2].SetActive(true);

        }

        #endregion

        IEnumerator ViewUpdate()
        {
            while (true)
            {
                if (is_open)
                {
                    // Each frame the slider covers the fraction 9 * deltaTime of the remaining
                    // distance, about 0.15 at 60 frames per second; hiding uses the slower factor
                    // 6. The loop ends only when Open stops it.
                    slider.position = Vector3.Lerp(slider.position, transform.position + new Vector3(0, 0, 0), ( 9 * Time.deltaTime));
                }
                else
                {
                    slider.position = Vector3.Lerp(slider.position, transform.position + new Vector3(0, -20, 0), (6 * Time.deltaTime));
                }
                yield return 0;
            }
        }

        public void Loading(bool is_loading)
        {
            this.is_loading = is_loading;
            // The loader object is shown exactly while is_loading is true.
            loader.gameObject.SetActive(is_loading);
        }

        public void PopupWithText(string description)
        {
            popup.Pop(description);
        }

        public void SetOtherParameter(string other)
        {
            this.other = other;
        }

        #region Button Methods
        public void DoCoin()
        {
            StartCoroutine( GetPricePlan() );
        }

        public void DoMore()
        {
            Debug.Log("DoMore Clicked");

            // Reopening on page 2 requests the balance again and restarts the slide loop.
            Open(2);
        }

        public void DoGoogle()
        {
            if (didOpenGoogleIAP != null) didOpenGoogleIAP();
        }

        public void DoRequestDLPResult()
        {
            StartCoroutine( RequestDLPResult() );
        }
        #endregion

        #region Delegate
        /// <summary>
        /// Kept as IEnumerable rather than IEnumerator: GetEnumerator returns a new enumerator on
        /// each call, so the same generator can run before every request.
        /// </summary>
        System.Collections.IEnumerable SetGGCoinReferenceID;
        System.Collections.IEnumerable SetDlpReferenceID;

        /// <summary>
        /// Set Method Enumerator For Generate ReferenceID when 1.Deduct_Coin 2.RequestDLP
        /// </summary>
        /// <param name="SetGGCoinReferenceID">Set GGCoin reference_id</param>
        /// <param name="SetDlpReferenceID">Set Dlp reference_id.</param>
        public void SetReferenceIDGenerator(System.Collections.IEnumerable SetGGCoinReferenceID, System.Collections.IEnumerable SetDlpReferenceID)
        {
            this.SetGGCoinReferenceID = SetGGCoinReferenceID;
            this.SetDlpReferenceID = SetDlpReferenceID;
        }
        #endregion

        /// <summary>
        /// Get remain coin balance from api
        /// </summary>
        
        #region Coin Balance

        IEnumerator GetCoinBalance()
        {
            // Posts token, app_id and a hash of token|app_id|app_secret as a JSON body; on any
            // answer other than "success" it waits 3 seconds and starts a new attempt, with no
            // limit on retries.
            Debug.Log("4. GetCoinBalance...");

            string hash_param = GG.instance.token + "|" + GG.instance.app_id + "|" + GG.instance.app_secret;
            string hash_value = GG.GetMD5(hash_param);

            string url = "http://paymentapi.example/GG_wallet/GG_WalletService.svc/GG_Wallet/GetCoinBalanceAPI";

            JSONClass json_param = new JSONClass();
            json_param["token"] = GG.instance.token;
            json_param["app_id"] = GG.instance.app_id;
            json_param["hash_value"] = hash_value;

            Debug.Log("URL : " + url);

            WWW request = new WWW(url, EncodeJSON(json_param), PostHeader());

            yield return request;

            JSONNode r_json = JSONNode.Parse(request.text); //Parse

            Debug.Log("re json : " + r_json.ToString());

            if (r_json["resp_msg"].Value == "success".ToString())
            {
                // The float is truncated toward zero, so a balance of 12.9 is stored as 12.
                coin_balance = (int)r_json["coin_balance"].AsFloat;

                UpdateCoin();
            }
            else
            {
                yield return new WaitForSeconds(3);
                // A new coroutine takes over the retry and this one ends.
                StartCoroutine( GetCoinBalance() );
			}
        }

		public void UpdateCoin()
		{
			// FindObjectsOfType returns only active objects, so a bar that is inactive now keeps
			// its old text until the next update.
			GGPayBar[] bar = FindObjectsOfType<GGPayBar>();
			foreach( GGPayBar b in bar)
			{
				b.UpdateCoin();
			}
		}

        #endregion

        #region Price Plan
        /// <summary>
        /// Get the list of coin to purchase
        /// </summary>
        /// <returns></returns>
        IEnumerator GetPricePlan()
        {
            // Signs app_id|GGCOIN|timestamp|app_secret; both branches turn the loader off, and a
            // failure shows the server remark in a single-button popup.
            Loading(true);

            Debug.Log("GetPricePlan...");

            string payment_code = "GGCOIN";

			// The timestamp is part of the signature, so it is refreshed before the hash is built.
			yield return StartCoroutine( GG.instance.UpdateUnixTimestamp() );
			string unixtimestamp = GG.instance.unixtimestamp;

            string hash_param = GG.instance.app_id + "|" + payment_code + "|" + unixtimestamp + "|" + GG.instance.app_secret;
            string hash_value = GG.GetMD5(hash_param);

            string url = API.get_price_plan;
            url = url + "app_id=" + GG.instance.app_id;
            url = url + "&payment_code=" + payment_code;
            url = url + "&unixtimestamp=" + unixtimestamp;
            url = url + "&hash_value=" + hash_value;
            
            Debug.Log("URL : " + url);

            WWW request = new WWW(url);
            yield return request;
            JSONNode r_json = JSONNode.Parse(request.text); //Parse
            Debug.Log("re json :" + r_json.ToString());

            if(r_json["result"].Value == "true")
            {
                JSONArray data = r_json["data"].AsArray;

                // Every active list receives the same data array.
                GGPayCoinItemList[] list = FindObjectsOfType<GGPayCoinItemList>();
                foreach (GGPayCoinItemList l in list)
                {
                    l.Generate(data);
                }
                
                Loading(false);
            }
            else
            {
                popup.Pop(r_json["remark"].Value, true);
                Loading(false);
            }
        }


        #endregion

        #region Deduct Coin

        /// <summary>
        /// Started by GGPayItem.Confirm after the user accepts. The reference id generator, the
        /// timestamp and the IP lookup all run first because their values enter the signature. The
        /// signature and the URL take other from the field set by SetOtherParameter. On success,
        /// each entry in data is looked up again by its transaction_id; whatever the outcome, the
        /// coin balance is fetched at the end.
        /// </summary>
        public IEnumerator DeductCoin(String charge_amount, String currency, String game_money_amount, String game_currency,String other = "unity|niran")
        {
            Loading(true);

            Debug.Log("DeductCoin...");

            //Additional DeductCoin
            //Generate referenceID
            if(SetGGCoinReferenceID != null)
                yield return StartCoroutine( SetGGCoinReferenceID.GetEnumerator() );

            yield return StartCoroutine(GG.instance.UpdateUnixTimestamp());
            string unixtimestamp = GG.instance.unixtimestamp;

            yield return StartCoroutine(UpdateIP());

            // The fields are hashed in the same order as they appear in the URL; app_secret is
            // hashed last and never sent.
            string hash_param
            = GG.instance.token + "|"
            + GG.instance.app_id + "|"
            + reference_id + "|"
            + charge_amount + "|"
            + game_money_amount + "|"
            + game_currency + "|"
            + this.other + "|"
            + unixtimestamp + "|"
            + GG.instance.ip_address + "|"
            + GG.instance.app_secret;

            string hash_value = GG.GetMD5(hash_param);

            string url = API.deduct_coin;
            url = url + "token=" + GG.instance.token;
            url = url + "&app_id=" + GG.instance.app_id;
            url = url + "&reference_id=" + reference_id;
            url = url + "&charge_amount=" + charge_amount;
            url = url + "&game_money_amount=" + game_money_amount;
            url = url + "&game_currency=" + game_currency;
            url = url + "&other=" + this.other;
            url = url + "&unixtimestamp=" + unixtimestamp;
            url = url + "&ipaddress=" + GG.instance.ip_address;
            url = url + "&hash_value=" + hash_value;

            Debug.Log("URL : " + API.deduct_coin);

            WWW request = new WWW(url);
            yield return request;
            JSONNode r_json = JSONNode.Parse(request.text); //Parse
            Debug.Log("re json :" + r_json.ToString());

            if (r_json["result"].Value == "true")
            {
                JSONNode deduct_json = r_json;
                // Keeps the first response, because r_json is overwritten by each result request
                // inside the loop.
                for (int i = 0; i < deduct_json["data"].Count; i++)
                {
                    Debug.Log("GetDeductCoinResult..." + i);

                    // Each result request gets a fresh timestamp and its own signature over
                    // app_id|transaction_id|timestamp|app_secret.
                    yield return StartCoroutine(GG.instance.UpdateUnixTimestamp());
                    unixtimestamp = GG.instance.unixtimestamp;

                    hash_param = GG.instance.app_id + "|" + deduct_json["data"][i]["transaction_id"].Value + "|" + unixtimestamp + "|" + GG.instance.app_secret;
                    hash_value = GG.GetMD5(hash_param);

                    url = API.get_deduct_coin_result;
                    url = url + "app_id=" + GG.instance.app_id;
                    url = url + "&transaction_id=" + deduct_json["data"][i]["transaction_id"].Value;
                    url = url + "&unixtimestamp=" + unixtimestamp;
                    url = url + "&hash_value=" + hash_value;

                    Debug.Log("URL : " + url);

                    request = new WWW(url);
                    yield return request;
                    r_json = JSONNode.Parse(request.text);
					
					Debug.Log("re json :" + r_json.ToString());

                    if (r_json["result"].Value == "true")
                    {
                        //Deduct coin success
                        if (didDeductCoinSuccess != null)
                            didDeductCoinSuccess(
                                r_json["data"][i]["transaction_id"].Value,
                                r_json["data"][i]["reference_id"].Value,
                                r_json["data"][i]["charged_amount"].Value,
                                r_json["data"][i]["coin_balance"].Value,
                                r_json["data"][i]["game_money_amount"].Value,
                                r_json["data"][i]["game_currency"].Value,
                                r_json["data"][i]["other"].Value,
                                r_json["data"][i]["unixtimestamp"].Value,
                                r_json["data"][i]["hash_value"].Value,
                                r_json["result"].Value,
                                r_json["remark"].Value);

                        // Pop stops any popup coroutine still running, so each entry's popup
                        // replaces the previous one.
                        popup.Pop(r_json["remark"].Value, true);
                    }
                    else
                    {
                        //Deduct coin fail
                        if (didDeductCoinFail != null)
                            didDeductCoinFail(r_json["remark"].Value);
                    }


                }
                
                // Shows the remark of the last response read: the last result response, or the
                // deduct response when data is empty.
                popup.Pop(r_json["remark"].Value, true);
                Loading(false);
            }
            else
            {
                if (didDeductCoinFail != null)
                    didDeductCoinFail(r_json["remark"].Value);
                    
                popup.Pop( r_json["remark"].Value, true );
                Loading(false);
            }

            // Runs after both branches, so the bars are refreshed after a failed deduction as
            // well.
            StartCoroutine( GetCoinBalance() );
        }

        #endregion

        #region DLP Payment

        /// <summary>
        /// Runs the DLP reference id generator, then the timestamp, then the IP lookup, and signs
        /// app_id|reference_id|other|timestamp|ip|app_secret. The loader is turned off only in the
        /// failure branch; on success it stays on while the web view is shown, and RequestDLPResult
        /// turns it off when it ends.
        /// </summary>
        IEnumerator RequestDLPTransactionID(string other="")
        {
           Loading(true);

            Debug.Log("RequestDLPTransactionID...");

            //Additional
            //Generate referenceID
            if (SetDlpReferenceID != null)
                yield return StartCoroutine(SetDlpReferenceID.GetEnumerator());

			yield return StartCoroutine( GG.instance.UpdateUnixTimestamp() );
			string unixtimestamp = GG.instance.unixtimestamp;
            yield return StartCoroutine( UpdateIP() );

 
            string hash_param
            = GG.instance.app_id+"|"
            + reference_id+"|"
            + this.other+"|"
            + unixtimestamp+"|"
            + GG.instance.ip_address + "|"
            + GG.instance.app_secret;

            string hash_value = GG.GetMD5(hash_param);

 

            string url = API.request_dlp_transaction_id;
            url = url + "app_id=" + GG.instance.app_id;
            url = url + "&reference_id=" + reference_id;
            url = url + "&other=" + this.other;
            url = url + "&unixtimestamp=" + unixtimestamp;
            url = url + "&ipaddress="+GG.instance.ip_address;
            url = url + "&hash_value=" + hash_value;

 

            Debug.Log("URL : " + url);

 
            WWW request = new WWW(url);
            yield return request;
            JSONNode r_json = JSONNode.Parse(request.text); //Parse
            Debug.Log("re json :" + r_json.ToString());

 

            if (r_json["result"].Value == "true")
            {
                Debug.Log("transaction_id : " + r_json["data"]["transaction_id"].Value);

                // Stored so that RequestDLPResult can sign and query this same transaction.
                transaction_id = r_json["data"]["transaction_id"].Value;


                // Reuses the timestamp from the first request instead of fetching a new one.
                hash_param = GG.instance.app_id + "|" + transaction_id + "|" + unixtimestamp + "|" + GG.instance.app_secret;
                hash_value = GG.GetMD5(hash_param);
                
				string url1 = "http://203.0.113.10/platform/requestdlp.php?";

                url1 = url1 + "app_id=" + GG.instance.app_id;
                url1 = url1 + "&transaction_id=" + transaction_id;
                url1 = url1 + "&unixtimestamp=" + unixtimestamp;
                url1 = url1 + "&hash_value=" + hash_value;

				// The web page gets its own signed query built from the new transaction_id.
				webview_ctrl.Load(url1, true);
            }
            else 
            {
                popup.Pop(r_json["remark"].Value, true);
 
                Loading(false);
            }
        }

        /// <summary>
        /// Signs app_id|transaction_id|timestamp|app_secret using the transaction_id stored by the
        /// last RequestDLPTransactionID. Loading is switched off after both branches.
        /// </summary>
        IEnumerator RequestDLPResult()
        {
            Loading(true);

            Debug.Log("RequestDLPResult...");

            //Additional
			yield return StartCoroutine( GG.instance.UpdateUnixTimestamp() );
			string unixtimestamp = GG.instance.unixtimestamp;

            string hash_param
            = GG.instance.app_id + "|"
            + transaction_id + "|"
            + unixtimestamp + "|"
            + GG.instance.app_secret;

            string hash_value = GG.GetMD5(hash_param);

            string url = API.request_dlp_result;
            url = url + "app_id=" + GG.instance.app_id;
            url = url + "&transaction_id=" + transaction_id;
            url = url + "&unixtimestamp=" + unixtimestamp;
            url = url + "&hash_value=" + hash_value;


            Debug.Log("URL : " + url);

            WWW request = new WWW(url);
            yield return request;
            JSONNode r_json = JSONNode.Parse(request.text); //Parse
            Debug.Log("re json :" + r_json.ToString());

            if (r_json["result"].Value == "true")
            {

                // Raises didDlpSuccess once for each entry in data; if data is empty, none is
                // raised.
                for (int i = 0; i < r_json["data"].Count; i++)
                {
                    //didRequestDLPResultSuccess
                    if (didDlpSuccess != null)
                        didDlpSuccess(
                            r_json["data"][i]["transaction_id"].Value,
                            r_json["data"][i]["reference_id"].Value,
                            r_json["data"][i]["payment_code"].Value,
                            r_json["data"][i]["price"].Value,
                            r_json["data"][i]["currency"].Value,
                            r_json["data"][i]["ggcoin_amount"].Value,
                            r_json["data"][i]["game_money_amount"].Value,
                            r_json["data"][i]["game_currency"].Value,
                            r_json["data"][i]["other"].Value,
                            r_json["data"][i]["unixtimestamp"].Value,
                            r_json["data"][i]["hash_value"].Value,
                            r_json["result"].Value,
                            r_json["remark"].Value);
                }

                popup.Pop(r_json["remark"].Value, true);

                // Only redraws the bars with the stored coin_balance; no new balance is requested
                // here.
                UpdateCoin();
            }
            else
            {
                //didRequestDLPResultFail
                if (r_json["remark"].Value != "Data not found")
                {
                    popup.Pop(r_json["remark"].Value, true);
                }

                if (didDlpFail != null)
                    didDlpFail(r_json["remark"].Value);
            }

            Loading(false);
        }
        #endregion

        #region Extend Feature

        #region UpdateIP

        /// <summary>
        /// Stores the response body as GG.instance.ip_address; after an error it starts again at
        /// once, with no delay or limit, and callers waiting on it do not resume until an attempt
        /// succeeds.
        /// </summary>
        IEnumerator UpdateIP()
        {
            WWW www = new WWW("http://203.0.113.10/platform/getip.php");
            yield return www;
            // check for errors
            if (www.error == null)
            {
                GG.instance.ip_address = www.text;
            }
            else
            {
                yield return StartCoroutine( UpdateIP() ); 
            }
        }
        #endregion

        #region WWW

        public Dictionary<string, string> PostHeader()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The request body is JSON text, labelled with this content type.
            parameters.Add("Content-Type", "text/json");
            return parameters;
        }

        public byte[] EncodeJSON(JSONClass c)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            // Serializes the JSONClass to a string and returns its UTF-8 bytes as the POST body.
            return encoding.GetBytes(c.ToString());
        }

        #endregion
        #endregion
    }
}
