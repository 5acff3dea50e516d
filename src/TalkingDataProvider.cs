/*
 * Wraps the TalkingData analytics SDK. LateStart starts a session with the analysis uid and a
 * channel label, registers listeners that turn game events into custom events, and finally sets
 * m_started. The session ends when the app pauses or the component is destroyed, and restarts on
 * resume. Account data is filled in when the main player is created. The charge, level, reward and
 * mission methods return without reporting until m_started is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class TalkingDataProvider : XSmartBehaviour {
    static TalkingDataProvider _inst;
    /// <summary>
    /// Set only at the end of LateStart. The pause, destroy and reporting guards read it so that
    /// nothing reaches the SDK before the session has started.
    /// </summary>
    bool m_started = false;
    TDGAAccount m_account = null;
    string m_talkingDataUID = string.Empty;
    string m_channelLabel = string.Empty;

    public TalkingDataProvider() {
    }

    void Awake() {
        _inst = this;
    }

    static public TalkingDataProvider instance {
        get {
            return _inst;
        }
    }

    public void LateStart() {
        Debug.Log("init talking data");
        // get config
        string uid = ResourceManager.serverConfig.GetString("analysis_uid");
        // A missing analysis_uid is only logged as an error, and m_talkingDataUID keeps its
        // current value.
        if (!string.IsNullOrEmpty(uid)){
            m_talkingDataUID = uid;
        }
        else{
            Debug.LogError("analysis uid not set!");
        }

        Debug.Log("talking uid: " + m_talkingDataUID);
        // A label already set through SetChannelLabel is kept. Otherwise the saved channel_label
        // preference is used, falling back to the platform name.
        if (m_channelLabel == string.Empty) {
            SetChannelLabel(PlayerPrefs.GetString("channel_label", Application.platform.ToString()));
        }
        TalkingDataGA.OnStart(m_talkingDataUID, m_channelLabel);

        // set event listener
        GlobalManager.instance.eventService.SetEventListener("main_player_create", this, delegate(XEvent e) {
            OnActorLogin();
        });

        //位置埋点
        GlobalManager.instance.eventService.SetEventListener("buy_stamina", this, delegate(XEvent e) {
            OnEventAnalytics("buy_stamina", new object[] { 
                "level", 
                GlobalManager.main_actor.GetPropController().GetString("level")
            });
        });

        GlobalManager.instance.eventService.SetEventListener("buy_energy", this, delegate(XEvent e) {
            OnEventAnalytics("buy_energy", new object[] { 
                "level", 
                GlobalManager.main_actor.GetPropController().GetString("level")
            });
        });

        // Builds the event data directly: each attacking hero's id becomes a key with value 1, so
        // duplicate hero ids collapse into one key. The player's level is added as well.
        GlobalManager.instance.eventService.SetEventListener("start_twm_combat", this, delegate(XEvent e) {
            List<JsonTree> heros = GlobalManager.main_actor.GetTwmController().GetAttackTeamHeros();
            Dictionary<string, object> ps = new Dictionary<string, object>();
            foreach (JsonTree hero in heros) {
                ps[hero.GetString("id")] = 1;
            }
            ps["level"] = GlobalManager.main_actor.GetPropController().GetString("level");
            TalkingDataGA.OnEvent("start_twm_combat", ps);
        });

        GlobalManager.instance.eventService.SetEventListener("do_lottery", this, delegate(XEvent e) {
            OnEventAnalytics("do_lottery", new object[] {
                "id",
                e.ps.GetString("id"),
                "type",
                e.ps.GetString("type"),
                });
        });

        GlobalManager.instance.eventService.SetEventListener("reset_mainline_boss_level", this, delegate(XEvent e) {
            OnEventAnalytics("reset_mainline_boss_level", new object[] {
                "level_id",
                e.ps.GetString("level_id"),
            });
        });

        GlobalManager.instance.eventService.SetEventListener("sweep_mainline_level", this, delegate(XEvent e) {
            OnEventAnalytics("sweep_mainline_level", new object[]{
                "level_id", 
                e.ps.GetString("level_id"),
                "multi",
                e.ps.GetBool("multi"),
            });
        });
        m_started = true;
    }

    /// <summary>
    /// A label is stored and saved to PlayerPrefs only when it changes, so the next launch reuses
    /// it.
    /// </summary>
    public void SetChannelLabel(string label) {
        if (m_channelLabel != label) {
            m_channelLabel = label;
            PlayerPrefs.SetString("channel_label", label);
            Debug.Log("change channel label to " + m_channelLabel);
        }
    }

    void OnActorLogin() {
        Debug.Log("main player login");
        MainActorController ac = GlobalManager.main_actor.GetMainActorController();
        m_account = TDGAAccount.SetAccount(ac.uid);
        m_account.SetAccountName(ac.actor_name);
        m_account.SetAccountType(AccountType.TYPE1);
        // The server name is internal_name if set, otherwise the first three characters of name,
        // otherwise the nation name. For example, name Alpha with nation_id 2 gives Alp_2.
        string serverName = ResourceManager.serverConfig.GetString("internal_name");
        if (string.IsNullOrEmpty(serverName)) {
        	serverName = ResourceManager.serverConfig.GetString("name");
        	if(string.IsNullOrEmpty(serverName))
        		serverName = ac.nation_name;
        	else if (serverName.Length > 3)
        		serverName = serverName.Substring(0, 3);
        }
        m_account.SetGameServer(serverName + "_" + ac.nation_id);
        m_account.SetLevel(ac.level);
    }

    void OnApplicationPause(bool pause) {
        if (!m_started) {
            return;
        }

        // Pausing ends the analytics session, and resuming starts it again with the same uid and
        // label, but only while the server config is loaded.
        if (pause) {
            TalkingDataGA.OnEnd();
        } else {
            if (ResourceManager.serverConfig != null) {
                TalkingDataGA.OnStart(m_talkingDataUID, m_channelLabel);
            }
        }
    }

    void OnDestroy() {
        if (!m_started) {
            return;
        }
        TalkingDataGA.OnEnd();
    }

    public void OnLevelChange(int level) {
        if (!m_started) {
            return;
        }

        // Level updates take effect only after OnActorLogin has created the account.
        if (m_account != null) {
            m_account.SetLevel(level);
        }
    }

    public void OnChargeRequest(JsonTree req) {
        if (!m_started) {
            return;
        }
        Debug.Log("start charge " + req.ToString());

        // Each charge needs a client order id, and OnChargeSuccess closes the charge using the
        // same c_order_id.
        Assert(!string.IsNullOrEmpty(req.GetString("c_order_id")));
        TDGAVirtualCurrency.OnChargeRequest(req.GetString("c_order_id"),
                                        req.GetString("recharge_id"),
                                        req.GetFloat("price"),
                                        req.GetString("currency_type"),
                                        req.GetFloat("diamond"),
                                        UserPlatformMgr.instance.curPayChannelID);
    }

    public void OnChargeSuccess(JsonTree req) {
        if (!m_started) {
            return;
        }
        Debug.Log("end charge " + req.ToString());

        TDGAVirtualCurrency.OnChargeSuccess(req.GetString("c_order_id"));
        // Besides closing the charge, a custom pay event records the nation, the sku and the
        // diamond count.
        OnEventAnalytics("pay", new object[]{
            "nation_id",
            GlobalManager.main_actor.GetMainActorController().nation_id,
            "sku_id",
            req.GetString("recharge_id"),
            "diamond",                                        
            req.GetInt("diamond"),
        });
    }

    /// <summary>
    /// Pairs the arguments into key, value, key, value entries. Keys must be distinct strings,
    /// because Dictionary.Add throws on a duplicate key, and an odd argument count fails the
    /// assert.
    /// </summary>
    public void OnEventAnalytics(string name, params object[] args) {
        Assert(args.Length % 2 == 0);

        Dictionary<string, System.Object> dict = new Dictionary<string, System.Object>();
        for (int i=0; i<args.Length-1; i+=2) {
            dict.Add(args[i] as string, args[i+1]);
        }
        TalkingDataGA.OnEvent(name, dict);
    }

    public void OnRewardDiamond(int count, string reason) {
        if (!m_started) {
            return;
        }
        TDGAVirtualCurrency.OnReward(count, reason);
    }

    public void OnLevelBegin(string level_id) {
        if (!m_started) {
            return;
        }
        TDGAMission.OnBegin(level_id);
    }

    public void OnLevelSuccess(string level_id) {
        if (!m_started) {
            return;
        }
        TDGAMission.OnCompleted(level_id);
    }

    public void OnLevelFail(string level_id, string cause) {
        if (!m_started) {
            return;
        }
        TDGAMission.OnFailed(level_id, cause);
    }
}
