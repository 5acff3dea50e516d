/*
 * Starts the analytics providers. InitTrackingSystem adds TalkingDataProvider to the SDK node and
 * runs its LateStart. When the server config has an appsflyer section, it reads
 * QuavenorAppsFlyerProvider.instance, which adds that component so its Awake and Start set it up.
 */
using UnityEngine;

public class TrackingMgr : XSmartBehaviour {
    
    static TrackingMgr _inst;
    bool m_started = false;

    void Awake() {
        _inst = this;
    }

    public void InitTrackingSystem() {
        Debug.Log("init tracking system");

        GlobalManager.sdk_node.CheckAddComponent<TalkingDataProvider>().LateStart();

        JsonTree cfg_AppsFlyer = ResourceManager.serverConfig.GetSubJsonTree("appsflyer");
        if (cfg_AppsFlyer != null)
        {
            QuavenorAppsFlyerProvider appsFlyer = QuavenorAppsFlyerProvider.instance;
        }
    }

    static public TrackingMgr instance {
        get {
            if (_inst == null) {
                _inst = GlobalManager.sdk_node.CheckAddComponent<TrackingMgr>();
            }   
            return _inst;
        }
    }
};
