/*
 * Runs one combat unit's AI as a state machine of XBehaviorState objects keyed by name. OnStart
 * loads the behavior config, registers the states, wires two freeze listeners and enters Idle.
 * States that move the unit are skipped when the config sets no_move. Think advances the machine's
 * logic, except while paused, and OnFrameUpdate forwards every frame. The public helpers pack
 * arguments into a JsonTree and request a transition. States read the flags and refTarget here to
 * choose what to do.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Collections;

[AddComponentMenu("Object/BehaviorController")]
public class BehaviorController : XObjectBehaviour, IEnumerable, IEnumerable<KeyValuePair<string, XBehaviorState>> {

	/// <summary>
	/// The non-generic enumerator forwards to the generic one, which yields the state machine's
	/// name-to-state pairs.
	/// </summary>
	System.Collections.IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	
	/// <summary>
	/// SetBehaviorID loads the auto and no_move flags from config, and the setters below can change
	/// them later; OnStart always resets m_bati, m_wudi and m_noMiss to false.
	/// </summary>
	private bool m_autoFindEnemy     = false;
	private bool m_autoUseActiveSkill= false;
	private bool m_autoUseAutoSkill  = false;
	private bool m_autoUseSkill      = false;
	private bool m_noMove            = false;
	private bool m_bati              = false;
	private bool m_wudi              = false;
	private bool m_noMiss            = false;
	
	private GameObject m_refTarget      = null;
	
	private EventController m_eventCtrl = null;
	private PropController m_psCtrl     = null;
	private FSM<XBehaviorState> m_fsm   = new FSM<XBehaviorState>();
	
	public bool autoFindEnemy { get { return m_autoFindEnemy; } }
	
	/// <summary>
	/// The target is looked up again only when the cached one is null or no longer trackable. With
	/// auto find off and no force, RefreshEnemy returns early, so the same cached value comes back
	/// and can still be null or untrackable.
	/// </summary>
	public GameObject refTarget { get {
			if(m_refTarget==null || !m_refTarget.IsTrackable()){
				RefreshEnemy(false);
			}
			return m_refTarget;
		} }
	
	/// <summary>
	/// isForce skips the auto-find check. The search radius comes from alert_radius in behaviorCfg,
	/// so a config must have loaded. The result replaces the cached target.
	/// </summary>
	public void RefreshEnemy(bool isForce){
		if(!m_autoFindEnemy && !isForce) return;
		
		float findRadius = behaviorCfg.GetFloat("alert_radius");
		m_refTarget = GlobalManager.instance.currentBattleState.FindEnemy(this.gameObject, findRadius);
	}
	
	/// <summary>
	/// XAlertState sets this to false when it sends the unit toward the front line, and to true
	/// when the unit cannot move forward and it falls back to SelectSkill.
	/// </summary>
	public bool skill_dist_ready { get; set; }
	
	public JsonTree behaviorCfg { get; private set; }
	
	public bool isAutoUseSkill { get { return m_autoUseSkill; } }
	public bool isAutoUseActiveSkill { get { return m_autoUseActiveSkill; } }
	public bool isAutoUseAutoSkill { get { return m_autoUseAutoSkill; } }
	public bool isNoMove { get { return m_noMove; } }
	public bool isBati { get { return m_bati; } }
	public bool isWudi { get { return m_wudi; } }
	public bool noMiss { get { return m_noMiss; } }
	
	public FSM<XBehaviorState> fsm { get { return m_fsm; } }

	protected override void OnStart ()
	{
		base.OnStart ();
		
		string behaviorID = this.gameObject.GetPropController().GetString("behavior_id");
		// This must run before the states are added, because the no_move check below reads the
		// flag it sets from behaviorCfg.
		SetBehaviorID(behaviorID);
		
		// These three flags do not come from config, so each start clears them before the states
		// are built.
		m_bati = false;
		m_wudi = false;
		m_noMiss = false;

		m_fsm.AddState(new XIdleState("Idle", this));
		m_fsm.AddState(new XAlertState("Alert", this));
		m_fsm.AddState(new XAlertWaitState("AlertWait", this));
		
		m_fsm.AddState(new XSkillExecuteState("SkillExecute", this));
		m_fsm.AddState(new XSkillPrepareState("SkillPrepare", this));
		
        // The no_move value read here decides once which states exist. LeanBack, Move, HitBack,
        // HitFly, Bounce, Charge, LeanBackAndDizzy and CircleMove are never registered for a unit
        // that cannot move.
        if (!m_noMove)
        {
            m_fsm.AddState(new XLeanBackState("LeanBack", this));
            m_fsm.AddState(new XMoveState("Move", this));
            AddCompatibleState(new XHitBackState("HitBack", this));
            AddCompatibleState(new XHitFlyState("HitFly", this));
            AddCompatibleState(new XBounceState("Bounce", this));
			m_fsm.AddState(new XChargeState("Charge", this));
			m_fsm.AddState(new XLeanBackAndDizzyState("LeanBackAndDizzy", this));
            m_fsm.AddState(new XCircleMoveState("CircleMove", this));
        }
		
		AddCompatibleState(new XFrozenState("Frozen", this));
		AddCompatibleState(new XDizzyState("Dizzy", this));
		AddCompatibleState(new XNightmareState("Nightmare", this));

		m_fsm.AddState(new XDeathState("Death", this));
		m_fsm.AddState(new XReliveState("Relive", this));
		m_fsm.AddState(new XHappyState("Happy", this));
		m_fsm.AddState(new XSleepState("Sleep", this));
		m_fsm.AddState(new XCombatOverState("CombatOver", this));
		
		m_fsm.AddState(new XHiddenState("Hidden", this));
		m_fsm.AddState(new XTongXinYiTiState("TongXinYiTi", this));
		m_fsm.AddState(new XJingShiYiBangState("JingShiYiBang", this));
		
		// Alert is set as the default state, but the unit first enters Idle at the end of OnStart.
		m_fsm.SetDefaultState("Alert");
		
		// These are cached for SetNoMove, OnDamage and the listener registration that follows.
		m_psCtrl = this.gameObject.GetPropController();
		m_eventCtrl = this.gameObject.GetEventController();
		
		// The "freeze" event pauses a living unit and never resumes it; resuming comes only from
		// the combat freeze listener below.
		m_eventCtrl.SetEventListener("freeze", this,
			delegate(XEvent xev)
			{
				if(!this.gameObject.IsDead()){
					Pause();
				}
			}
		);
		
        // For a combat-wide freeze, each notification re-checks this object and either pauses or
        // resumes it.
        CombatFreezeController.instance.SetListener(this, delegate(XEvent e)
        {
            if (CombatFreezeController.IsShouldBeFreeze(this.gameObject))
            {
                Pause();
            }
            else
            {
                Resume();
            }
        });

		// Idle is entered only after every state and listener is in place.
		m_fsm.GotoState("Idle");
	}
	
	/// <summary>
	/// Pause and Resume also reach the current state, so a state can stop or restart its own timers
	/// and tweens.
	/// </summary>
	public override void Pause ()
	{
		base.Pause ();
		m_fsm.PauseCurrentState();
	}
	
	public override void Resume ()
	{
		base.Resume ();
		m_fsm.ResumeCurrentState();
	}
	
	protected override void OnFrameUpdate ()
	{
        m_fsm.OnFrameUpdate();
    }

    /// <summary>
    /// Unlike OnFrameUpdate, Think does nothing while the controller is paused.
    /// </summary>
    public void Think()
	{
        if (IsPaused())
            return;
        m_fsm.Update();
    }

    /// <summary>
    /// Two states are registered per call: a composite under the plain name and the real state
    /// under a "_" prefix. For example, "Frozen" resolves to the XCompositeState and "_Frozen" to
    /// the XFrozenState. The composite must be built before the rename so that it takes the plain
    /// name.
    /// </summary>
    private void AddCompatibleState(XCompatibleState state) {
        m_fsm.AddState(new XCompositeState(state.name, this));
        state.name = "_" + state.name;
        m_fsm.AddState(state);
    }

    /// <summary>
    /// restartSame and pauseCurrent go straight to the FSM, and its success flag is returned.
    /// </summary>
    public bool GotoState(string name, bool restartSame,bool pauseCurrent, JsonTree cfg = null)
    {
        return m_fsm.GotoState(name, restartSame, pauseCurrent, cfg);
    }

    public bool GotoState(string name, JsonTree cfg = null)
    {
        return GotoState(name,false,false,cfg);
    }

    public XBehaviorState currentState
    {
        get { return m_fsm.current; }
    }

    /// <summary>
    /// Both name properties return "empty" when there is no state.
    /// </summary>
    public string currentStateName
    {
        get { return m_fsm.current == null ? "empty" : m_fsm.current.name; }
    }

    public string nextStateName
    {
        get { return m_fsm.nextState == null ? "empty" : m_fsm.nextState.name; }
    }

    //恢复上一个状态
    public void ResumeLastState() {
        m_fsm.ResumeLastState();
    }

    //移动到指定位置
    public void MoveTo(Vector3 pos) {
        // The "target" key holds a Vector3 here, but MoveToFrontLine stores a GameObject under the
        // same key.
        JsonTree cfg = new JsonTree();
        cfg.SetObject("target", pos);

        GotoState("Move", cfg);
    }
	
	/// <summary>
	/// XAlertState passes the unit's formation_row as the distance.
	/// </summary>
	public void MoveToFrontLine(GameObject go, float distance)
	{
		JsonTree cfg = new JsonTree();
        cfg.SetObject("target", go);
        cfg.SetFloat("distance", distance);
		cfg.SetString("name", "moveto");
		
        GotoState("Move", cfg);
	}

    public void SetAutoUseActiveSkill(bool b)
    {
        m_autoUseActiveSkill = b;
    }

    public void SetAutoUseAutoSkill(bool b)
    {
        m_autoUseAutoSkill = b;
    }
	
	public void SetAutoUseSkill(bool b)
	{
		m_autoUseSkill = b;
	}
	
	public void SetAutoBattle(bool b)
	{
		m_autoFindEnemy = b;
	}
	
	/// <summary>
	/// This is the only setter that fires a property change. It does not add or remove the movement
	/// states, which were fixed by the no_move value at OnStart.
	/// </summary>
	public void SetNoMove(bool b)
	{
		m_noMove = b;
		m_psCtrl.FirePropertyChangeEvent("no_move");
	}
	
	public void SetBati(bool b)
	{
		m_bati = b;
	}
	
	public void SetWudi(bool b)
	{
		m_wudi = b;
	}
	
	public void SetNoMiss(bool b)
	{
		m_noMiss = b;
	}

    //回复到搜寻状态
    public void Alert()
    {
        GotoState("Alert", false, false);
	}

    //进入IDLE状态
    public void Idle()
    {
        GotoState("Idle", false, false);
	}

    //进入靠后状态
    public void LeanBack()
    {
        JsonTree ps = null;
        GotoState("LeanBack", ps);
    }

	//收到被击飞的消息
	public void OnHitBack(float distance,float time)
	{
		JsonTree cfg = new JsonTree();
		cfg.SetFloat("distance",distance);
		cfg.SetFloat("time",time);
		// "HitBack" names the composite that AddCompatibleState registered.
		GotoState("HitBack", cfg);
	}

	public void OnDeath(GameObject killer)
	{
		GotoState("Death", JsonTree.Create("killer", killer));
	}
	
	//被冰冻
	public void OnFrozen(JsonTree cfg)
	{
		// Frozen is the only helper here that requests a transition with pauseCurrent set to true.
		GotoState("Frozen", false, true, cfg);
	}
	
	//设置Behavior ID
	public void SetBehaviorID(string behaviorid)
	{
		behaviorCfg = ConfigManager.GetConfig("behavior",behaviorid);
		
		// When no config is found, the error is logged and every flag keeps its previous value,
		// while behaviorCfg is left null.
		if(behaviorCfg==null){
			Debug.LogError("fail to find behavior config " + behaviorid);
			return;
		}
		
		m_autoFindEnemy   = behaviorCfg.GetBool("auto_find_enemy");
		m_autoUseSkill    = behaviorCfg.GetBool("auto_use_skill");
		m_autoUseAutoSkill= behaviorCfg.GetBool("auto_use_auto_skill");
		m_autoUseActiveSkill = behaviorCfg.GetBool("auto_use_active_skill");
		m_noMove          = behaviorCfg.GetBool("no_move");
	}
	
	//受到伤害
	public void OnDamage(DamageObject dmg)
	{
		// Bosses are excluded here, so only non-boss units show the combat blood bar when hit.
		if(m_psCtrl.GetString("monster_type") != "boss")
		{
			this.gameObject.GetAvatarController().ShowCombatBloodBar();
		}
	}

    public IEnumerator<KeyValuePair<string, XBehaviorState>> GetEnumerator()
    {
        return m_fsm.GetEnumerator();
    }

	private void OnDrawGizmos()
	{
	}

    /// <summary>
    /// Each of these three queries returns false when there is no current state; otherwise it asks
    /// that state.
    /// </summary>
    public bool IsTrackable() {
        if (m_fsm.current == null)
            return false;
        return m_fsm.current.IsTrackable();
    }

    public bool IsCanUseActivateSkill() {
        if (m_fsm.current == null)
            return false;
        return m_fsm.current.IsCanUseActivateSkill();
    }

    public bool IsCanPauseAnimation() {
        if (m_fsm.current == null)
            return false;
        return m_fsm.current.IsCanPauseAnimation();
    }

    public XCompatibleState GetCompatibleState(string name)
    {
        // To reach a state that AddCompatibleState registered, use the "_" prefixed name. The cast
        // yields null for a name that holds any other type.
        return m_fsm.GetState(name) as XCompatibleState;
    }
	
	#region for editor
	/// <summary>
	/// Available from the editor context menu; it logs the current state's name, or "null" when
	/// there is none.
	/// </summary>
	[ContextMenu("Execute")]
	private void __ShowTheCurrentState(){
		if(m_fsm.current==null){
			Debug.Log("null");
		}
		else{
			Debug.Log(m_fsm.current.name);
		}
	}
	#endregion
}
