/*
 * Reports game events to the AppsFlyer SDK. The instance getter adds this component to the SDK
 * node on first use. Awake then registers listeners for payment, patch, login, tutorial, role and
 * main-player events, and Start configures the SDK and tracks the app launch. Most events carry
 * the core version string as their value, and payments are sent as a purchase.
 */
using UnityEngine;

public class QuavenorAppsFlyerProvider : MonoBehaviour {
    static QuavenorAppsFlyerProvider _inst;

    JsonTree m_cfg;

    void Awake() {
        // set event listener
        GlobalManager.instance.eventService.SetEventListener("pay_server_ok", this, (XEvent ev) => {
            var req = ev.ps;
            // The parameters of the pay_server_ok event are passed on as the charge request.
            this.OnChargeSuccess(req);
        });

        GlobalManager.instance.eventService.SetEventListener("patch_on_success", this, OnPatchSuccess);

        GlobalManager.instance.eventService.SetEventListener("third_party_login_on_success", this, OnThirdPartyLoginSuccess);

        GlobalManager.instance.eventService.SetEventListener("tutorial_completed", this, OnTutorialSuccess);

        GlobalManager.instance.eventService.SetEventListener("role_created", this, OnNewRole);

        GlobalManager.instance.eventService.SetEventListener("main_player_create", this, delegate (XEvent e) {
            OnActorLogin(); 
        });
    }

    static public QuavenorAppsFlyerProvider instance {
        get {
            if (_inst == null) {
                _inst = GlobalManager.sdk_node.CheckAddComponent<QuavenorAppsFlyerProvider>();
            }   
            return _inst;
        }
    }

    public void Start() {
        Debug.Log("init appsflyer provider");
        // Needs an appsflyer subtree in the server config that holds key and android_package_name.
        // The debug flag is read from the top level of the config.
        m_cfg = ResourceManager.serverConfig.GetSubJsonTree("appsflyer");
        AppsFlyer.setAppsFlyerKey(m_cfg.GetString("key"));
        AppsFlyer.setAppID(m_cfg.GetString("android_package_name"));
        AppsFlyer.trackAppLaunch();
        AppsFlyer.setIsDebug(ResourceManager.serverConfig.GetBool("debug"));
    }

    void OnActorLogin() {
        Debug.Log("appsflyer main player login");
        MainActorController ac = GlobalManager.main_actor.GetMainActorController();
        // Sets the main actor's uid as the customer id before character creation is reported, so
        // later events carry that id.
        AppsFlyer.setCustomerUserID(ac.uid);
        AppsFlyer.trackEvent("character_created", VersionNo.core_version_string);
    }
    void OnThirdPartyLoginSuccess(XEvent ev)
    {
        Debug.Log("appsflyer OnThirdPartyLoginSuccess ");
        AppsFlyer.trackEvent("login_success", VersionNo.core_version_string);
    }
    void OnPatchSuccess(XEvent ev)
    {
        Debug.Log("appsflyer OnPatchSuccess ");
        AppsFlyer.trackEvent("patch_success", VersionNo.core_version_string);
    }

    void OnTutorialSuccess(XEvent ev)
    {
        Debug.Log("appsflyer OnTutorialSuccess ");
        AppsFlyer.trackEvent("tutorial_completed", VersionNo.core_version_string);
    }
    void OnNewRole(XEvent ev)
    {
        Debug.Log("appsflyer OnNewRole ");
        AppsFlyer.trackEvent("role_created", VersionNo.core_version_string);
    }
    /// <summary>
    /// Sends the charged price as revenue in the request's currency, with a quantity of 1.
    /// </summary>
    void OnChargeSuccess(JsonTree req) {
        Debug.Log("track revenue");
        Debug.Log(req.ToString());
        System.Collections.Generic.Dictionary<string, string> p = new System.Collections.Generic.Dictionary<string, string>();
        string currency = req.GetString("currency_type");
        float price = req.GetFloat("price");
        p.Add("af_currency", currency);
        p.Add("af_revenue", price.ToString());
        p.Add("af_quantity", "1");
        AppsFlyer.trackRichEvent("af_purchase", p);
    }
}
