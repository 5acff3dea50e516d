/*
 * Mirrors player progress into Google Play achievements on Android when the server config enables
 * it. OnStart subscribes to Google Play connection and achievement events and to property changes
 * for level, heroes and arena nobility. Each change calls SetAchievements, which compares the new
 * total with the step count last loaded from the service and sends only the difference. Nothing is
 * sent until a successful achievement load sets m_gc_ok; that load refills the step cache and
 * replays RefreshAchievements. ShowArchievementUI, when the service is not ready, logs in and
 * marks a deferred show that the connect and load callbacks complete.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GameCenterController : XActorBehaviour
{
    private MainActorController m_actorlCtrl;
    private EventController m_eventCtrl;
    private PropController m_psCtrl;
    private HeroController m_heroCtrl;
	// cached achievements mapping id->value
    private Dictionary<string, int> m_aMap = new Dictionary<string, int>();
	// is google game service inited
    private bool m_gc_ok = false;
	// wait show achievements
    private bool m_waitShowAchievements = false;

    /// <summary>
    /// True only on Android and only when the server config enables "support_gc".
    /// </summary>
    static private bool support_google_gc
    {
        get { 
            return Application.platform == RuntimePlatform.Android
                && ResourceManager.serverConfig.GetBool("support_gc"); 
        }
    }

    void Awake()
    {
        
    }

    void OnDestroy()
    {
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        GooglePlayManager.ActionAchievementUpdated -= OnGoogleAchievementsUpdated;
        GooglePlayManager.ActionAchievementsLoaded -= OnGoogleAchievementsLoaded;
    }


    protected override void OnStart()
    {
        base.OnStart();

        // Without support no Google callbacks are hooked, m_gc_ok never becomes true, and
        // SetAchievements always returns before sending.
        if (support_google_gc)
        {
            SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", this.OnPlayerConnected);
            SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", this.OnPlayerDisconnected);
            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
            GooglePlayManager.ActionAchievementUpdated += OnGoogleAchievementsUpdated;
            GooglePlayManager.ActionAchievementsLoaded += OnGoogleAchievementsLoaded;
        }

        m_actorlCtrl = this.gameObject.GetMainActorController();
        m_eventCtrl = this.gameObject.GetEventController();
        m_psCtrl = this.gameObject.GetPropController();
        m_heroCtrl = this.gameObject.GetHeroController();
        // At start m_gc_ok is still false, so this only logs; the real sync happens when a
        // successful load replays it.
        RefreshAchievements();

        m_psCtrl.SetPropertyChangeEventListener("level", this,delegate(XEvent e)
        {
            SetAchievements("level",m_actorlCtrl.level);
        });
        m_psCtrl.SetPropertyChangeEventListener("hero", this, delegate(XEvent e)
        {
            // Hero counts for qualities 3, 4 and 5 are each reported under their own achievement
            // type.
            int god_3_count = m_heroCtrl.GetHeroCountByQuality(3);
            int god_4_count = m_heroCtrl.GetHeroCountByQuality(4);
            int god_5_count = m_heroCtrl.GetHeroCountByQuality(5);
            SetAchievements("god_3_count", god_3_count);
            SetAchievements("god_4_count", god_4_count);
            SetAchievements("god_5_count", god_5_count);
        });
        m_psCtrl.SetPropertyChangeEventListener("arena.nobility", this, delegate(XEvent e)
        {
            SetAchievements("nobility_level", m_actorlCtrl.nobiltiy_level);
        });
    }

    void RefreshAchievements()
    {
        SetAchievements("level", m_actorlCtrl.level);
        SetAchievements("nobility_level", m_actorlCtrl.nobiltiy_level);


        int god_3_count = m_heroCtrl.GetHeroCountByQuality(3);
        int god_4_count = m_heroCtrl.GetHeroCountByQuality(4);
        int god_5_count = m_heroCtrl.GetHeroCountByQuality(5);
        SetAchievements("god_3_count", god_3_count);
        SetAchievements("god_4_count", god_4_count);
        SetAchievements("god_5_count", god_5_count);
    }

    private void LoginGameCenter()
    {   
        if (ResourceManager.serverConfig.GetBool("support_gc"))
        {
            Debug.Log("gc login");
            // Connecting also requires Android, through support_google_gc.
            if (support_google_gc)
            {
                SA_Singleton<GooglePlayConnection>.instance.connect();                
            }
        }
    }

    /// <summary>
    /// Sets the achievements.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="total">Total.</param>
    private void SetAchievements(string type,int total)
    {
        // Negative totals are ignored before anything is logged.
        if (total<0){
            return;
        }

        Debug.Log("SetAchievements "+type+" "+total);

        if (!m_gc_ok){
            return;
        }
        var agc = ConfigManager.GetConfig("gc_achievements");
        
        bool updateOK = false;
        foreach (var pair in agc)
        {
            JsonTree cfg = pair.Value as JsonTree;
            // Every config entry whose type matches is updated, so one type can drive several
            // achievements.
            if (cfg.GetString("type") == type)
            {
                int nowInGC = 0;
                if (support_google_gc)
                {
                    string ggs_id = cfg.GetString("ggs_id");
                    if (m_aMap.ContainsKey(ggs_id))
                    {
                        nowInGC = m_aMap[ggs_id];
                        // Sends only the gain over the cached steps. For example, cached 7 and
                        // total 10 increments by 3 and caches 10, while a total of 7 or less sends
                        // nothing. Ids missing from the cache are skipped.
                        int inc = total - nowInGC;
                        if (inc > 0)
                        {                          
                            Debug.Log("increment archievement " + cfg.GetString("id")+" , "+inc);
                            SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(ggs_id, inc);
                            m_aMap[ggs_id] = total;
                            updateOK = true;
                        }
                    }
                    else{
                        Debug.Log(ggs_id+"not found");
                    }       
                }
            }
        }

        if (updateOK)
        {
            // Reloads after sending, so m_aMap matches the service.
            LoadAchievements();
        }
        
        
    }

    public void ShowArchievementUI()
    {
        if (!m_gc_ok)
        {
            // The flag lets OnPlayerConnected load achievements, and the load handler then calls
            // back into this method to show the UI.
            m_waitShowAchievements = true;
            LoginGameCenter();
        } else
        {
            m_waitShowAchievements = false;
            if (support_google_gc)
            {
                SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
            }
        }
    }
    #region internal callbacks
    private void userSignedOutEvent()
    {
        Debug.Log("userSignedOutEvent");
        // SetAchievements stops sending until the next successful load sets m_gc_ok again.
        m_gc_ok = false;
    }

    private void LoadAchievements()
    {
        if (support_google_gc)
        {
            SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
        }
    }


    private void OnGoogleAchievementsLoaded (GooglePlayResult gpr)
	{
		Debug.Log ("OnGoogleAchievementsLoaded "+gpr.message);

		if (gpr.isSuccess) {
            
            foreach (KeyValuePair<string,GPAchievement> pair in SA_Singleton<GooglePlayManager>.instance.achievements) {
                GPAchievement ach = pair.Value;
                // Each loaded achievement overwrites its cached step count, keyed by the service
                // id that config entries use as "ggs_id".
                m_aMap [ach.id] = ach.currentSteps;
                Debug.Log(ach.id+" steps "+ach.currentSteps);
            }

            m_gc_ok = true;
            // Now that m_gc_ok is true, the current totals are replayed; any increment this sends
            // triggers another load to resync the cache.
            RefreshAchievements();
            Debug.Log("google achievements load ok");
            if (m_waitShowAchievements) {
                ShowArchievementUI();
            }

		}
	}


    private void OnGoogleAchievementsUpdated(GP_GamesResult r)
    {
    }
    void OnPlayerDisconnected()
    {
        Debug.Log("disconnected");
    }


    void OnPlayerConnected( ) {       
        
        Debug.Log(" connected userID "+SA_Singleton<GooglePlayManager>.instance.player.playerId);
        // After connecting, achievements are loaded only when a show is pending.
        if (m_waitShowAchievements) {
            LoadAchievements();
        }
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
        if(!result.IsSuccess) {
            Debug.Log("Cnnection failed with code: " + result.code.ToString());
        } else {
            Debug.Log("Cnnection ok with code: " + result.code.ToString());
            // A successful connection also shows its result code as a message.
            UIMgr.instance.ShowMessage(result.code.ToString());
        }
    }
    #endregion

    public void ResetAllAchievements()
    {
        if (support_google_gc)
        {
            SA_Singleton<GooglePlayManager>.instance.ResetAllAchievements();
            // Reloads after the reset so the cached steps follow the service.
            LoadAchievements();
        }
    }
}
