/*
 * Controls Unity's target frame rate: it uses the configured rate normally and halves it while the
 * player is in the city. LateInit has to run after config is loaded. It reads show_fps,
 * max_frame_rate and fixed_interval, then listens for the city enter and leave events.
 */
using UnityEngine;

public class BatteryMgr : XSmartBehaviour {

    static BatteryMgr _inst;

    /// <summary>
    /// Full frame rate. Low-performance mode uses half of it with integer division, so 30 gives 15
    /// and 25 gives 12.
    /// </summary>
    int m_maxFps = 30;

    void Awake() {
        _inst = this;
    }

    public void LateInit() {
        // init by config start
        DebugInfo.isShowFps = ConfigManager.misc.GetBool("show_fps", false);
        m_maxFps = ConfigManager.misc.GetInt("max_frame_rate", 30);
        Application.targetFrameRate = m_maxFps;

        // set event listener
        GlobalManager.instance.eventService.SetEventListener("enter_City_state", this, delegate(XEvent e) {
            OnEnterCity(true);
        });

        GlobalManager.instance.eventService.SetEventListener("leave_City_state", this, delegate(XEvent e) {
            OnEnterCity(false);
        });

        Time.fixedDeltaTime = ConfigManager.misc.GetFloat("fixed_interval", 0.03f);
        Debug.Log("fixed delta time " + Time.fixedDeltaTime);
    }

    static public BatteryMgr instance{
        get{
            return _inst;
        }
    }

    //-----event---

    void OnEnterCity(bool enter) {
        if (enter) {
            StartLowPerfMode();
        }else{
            StartHighPerfMode();
        }
    }

    //-----public method---

    public void StartHighPerfMode() {
        Application.targetFrameRate = m_maxFps;
    }

    public void StartLowPerfMode() {
        Application.targetFrameRate = m_maxFps / 2;
    }
}
