/*
 * Holds behavior states that a BehaviorController drives: Start runs on entry, Update each frame,
 * End on exit, and CanTransferTo decides which state requests are accepted. Most states time their
 * phases as deadlines, each being GetTime() plus an animation length or a configured duration, and
 * hand control back with ResumeLastState or GotoState. XSkillExecuteState resolves targets through
 * its static FindTarget and WrapRefPos helpers, then passes an AttackContext to AttackMgr. Every
 * static query shares one FindParam object, and each use calls Reset on it before filling it in.
 */
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Plays Damage, then Idle2Stun, then Stun with an attached FX for keep_time, and then resumes the
/// previous state. Each phase ends only when GetTime passes that phase's deadline.
/// </summary>
public class XLeanBackAndDizzyState : XBehaviorState
{
	
	/// <summary>
	/// The three deadlines below are absolute times on the GetTime clock, not durations.
	/// </summary>
	private float m_leanBackOverTime;

	
	private float m_idle2StunOverTime;

	
	private float m_dizzyOverTime;

	
	/// <summary>
	/// Set only in Dizzy; End removes whatever FX handle this field holds.
	/// </summary>
	private string m_fx_uid;

	
	private XLeanBackAndDizzyState.STATE m_state;

	#region 构造

	public XLeanBackAndDizzyState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	#endregion
	#region 初始化
	
	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);

		LeanBack();
	}

	void LeanBack()
	{
		m_animCtrl.Play("Damage");
		// For example, a 1.2 s clip started at time 10 gives a deadline of 11.2. Update compares
		// with a strict greater-than, so the phase changes on the first frame after 11.2.
		m_leanBackOverTime = m_animCtrl.GetAnimationLength("Damage") + GetTime();

		m_state = XLeanBackAndDizzyState.STATE.LEAN_BACK;
	}

	void Idle2Stun()
	{
		m_animCtrl.Play("Idle2Stun");
		m_idle2StunOverTime = m_animCtrl.GetAnimationLength("Idle2Stun") + GetTime();

		m_state = XLeanBackAndDizzyState.STATE.IDLE2STUN;
	}

	void Dizzy()
	{
		m_animCtrl.Play("Stun");
		
		
		m_fx_uid = m_avatarCtrl.AddFX(gameObject, this.fx_id);
		// With keep_time absent it defaults to 3, so a stun entered at time 20 ends after 23.
		m_dizzyOverTime = this.keep_time + GetTime();

		m_state = XLeanBackAndDizzyState.STATE.DIZZY;
	}

	#endregion
	#region 基础行为方法
	
	public override void Update()
	{
		// Each case advances at most one phase per frame, and only after that phase's deadline.
		switch (m_state) {
			case XLeanBackAndDizzyState.STATE.LEAN_BACK:
				if (GetTime() > m_leanBackOverTime)
					Idle2Stun();
				break;

			case XLeanBackAndDizzyState.STATE.IDLE2STUN:
				if (GetTime() > m_idle2StunOverTime)
					Dizzy();
				break;

			case XLeanBackAndDizzyState.STATE.DIZZY:
				if (GetTime() > m_dizzyOverTime) {
					// FINISH is set before resuming, so any later Update falls to the default case
					// and does not resume a second time.
					m_state = XLeanBackAndDizzyState.STATE.FINISH;
					m_behaviorCtrl.ResumeLastState();
				}
				break;

			default:
				break;
		}
	}

	
	public override void End()
	{
		// Runs on every exit, including a transfer to Happy, CombatOver or Death partway through
		// the sequence.
		m_avatarCtrl.RemoveFX(m_fx_uid);
		base.End();
	}
	#endregion
	#region 属性
	
	public float keep_time {
		get {
			return state_ps.GetFloat("keep_time", 3);
		}
	}

	
	public string fx_id {
		get {
			return state_ps.GetString("fx_id");
		}
	}

	
	public override bool IsCanUseActivateSkill()
	{
		return false;
	}
	#endregion
	#region 转换方法
	
	/// <summary>
	/// Only these three state names are accepted; every other request is refused until the sequence
	/// finishes.
	/// </summary>
	public override bool CanTransferTo(string next_state, JsonTree ps)
	{
		if ("Happy" == next_state || "CombatOver" == next_state || next_state == "Death") {
			return true;
		}

		return false;
	}
	#endregion

	#region 私有类型定义

	enum STATE
	{
		LEAN_BACK,  
		IDLE2STUN,  
		DIZZY,	  
		FINISH	  
	}
	#endregion
}


/// <summary>
/// Plays the Damage clip once and resumes the previous state after the clip's length has passed; it
/// accepts any transfer.
/// </summary>
public class XLeanBackState : XBehaviorState
{
	
	private float m_timeOver;

	#region 构造

	public XLeanBackState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}
	#endregion

	#region 初始化
	
	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);

		m_animCtrl.Play("Damage");
		m_timeOver = m_animCtrl.GetAnimationLength("Damage") + GetTime();
	}
	#endregion
	#region 基础行为方法
	
	public override void Update()
	{
		if (GetTime() > m_timeOver)
			m_behaviorCtrl.ResumeLastState();
	}
	#endregion
	#region 转换方法
	
	public override bool CanTransferTo(string new_state, JsonTree ps)
	{
		return true;
	}
	#endregion
}


/// <summary>
/// Start picks a destination from cfg "target": a GameObject means the front line at "distance",
/// and a Vector3 means a fixed position. Update ends the move when the mover stops or when a skill
/// becomes usable at the current grid distance to refTarget, and plays occasional Jump clips along
/// the way.
/// </summary>
public class XMoveState : XBehaviorState
{
	
	private XMoveState.STATE m_state;

	
	/// <summary>
	/// Written only for GameObject targets. A fixed-position move keeps the value from an earlier
	/// Start, or 0, and 0 blocks jumping.
	/// </summary>
	private int m_dist;

	
	private UnityEngine.Vector3 m_targetPos;

	
	/// <summary>
	/// Starts at 0, so the cooldown in CanJump lets the first jump happen once GetTime reaches 2.
	/// </summary>
	private float m_jumpOverTime;

	#region 构造
	
	public XMoveState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}
	#endregion
	#region 初始化
	
	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);

		m_state = XMoveState.STATE.IDLE;

		object target = cfg.GetObject("target");
		if (target is GameObject) {
			GameObject tgt = target as GameObject;
			m_dist = cfg.GetInt("distance");
			// When the mover returns false, the state resumes straight away instead of playing
			// Run.
			if (!m_movCtrl.MoveToFrontLine(tgt, m_dist)) {
				OnMoveOver();
			} else {
				m_animCtrl.Play("Run");
			}
		} else if (target is UnityEngine.Vector3) {
			m_targetPos = (UnityEngine.Vector3)target;
			if (!m_movCtrl.MoveToFixedPos(m_targetPos)) {
				OnMoveOver();
			} else {
				m_animCtrl.Play("Run");
			}
		} else {
			// Reached when "target" is missing or is neither a GameObject nor a Vector3.
			Debug.LogError("bad move state paras");
			m_behaviorCtrl.ResumeLastState();
		}
	}

	
	public override void Restart(JsonTree cfg)
	{
		// A new move request while moving re-runs Start, which replaces the destination and resets
		// the phase to IDLE.
		Start(cfg);
	}
	#endregion
	#region 基础行为方法
	
	public override void Update()
	{
		// Checked first, so a finished or stopped move ends the state before any skill or jump
		// logic runs.
		if (m_movCtrl.state != MoveController.STATE.MOVING) {
			OnMoveOver();
			return;
		}

		GameObject refTarget = m_behaviorCtrl.refTarget;
		if (refTarget != null) {
			// The Z distance in grid cells is passed to SelectBvrSkill. A non-null skill means
			// something can be cast from here, so the move stops early.
			int dist = GridManager.instance.GetGridZDistance(gameObject.transform.position, refTarget.transform.position);
			string skillID = m_combatCtrl.SelectBvrSkill(dist);
			if (skillID != null) {
				
				OnMoveOver();
				return;
			}
		}

		// While jumping, only the end of the clip is checked; no new jump can start.
		if (m_state == XMoveState.STATE.JUMP) {
			if (GetTime() > m_jumpOverTime)
				EndJump();
		} else {
			if (this.CanJump())
				StartJump();
		}
	}

	void OnMoveOver()
	{
		m_behaviorCtrl.ResumeLastState();
	}

	
	public override void End()
	{
		base.End();
		m_movCtrl.StopMove();
	}
	#endregion
	#region 内部方法
	
	private void StartJump()
	{
		m_state = XMoveState.STATE.JUMP;
		m_animCtrl.Play("Jump");
		m_jumpOverTime = GetTime() + m_animCtrl.GetAnimationLength("Jump");
	}

	
	private bool CanJump()
	{
		if (m_state == XMoveState.STATE.JUMP)
			return false;

		if (!m_animCtrl.HaveState("Jump"))
			return false;

		// Cooldown counted from the end of the previous jump. For example, a jump ending at 5
		// allows the next one only from 7.
		if (GetTime() < m_jumpOverTime + 2)
			return false;

		// Limits jumping to front-line moves with a distance of at least 8.
		if (m_dist < 8)
			return false;

		return true;
	}

	
	private void EndJump()
	{
		m_state = XMoveState.STATE.IDLE;
		m_animCtrl.Play("Run");
	}
	#endregion

	#region 私有类型定义

	enum STATE
	{
		IDLE,   
		JUMP,   
	}
	#endregion
}


/// <summary>
/// Hides the avatar and optionally moves it to a relive point. It waits arena_relive_time from the
/// misc config, then restores HP and switches to Alert, the only transfer it accepts.
/// </summary>
public class XReliveState : XBehaviorState
{
	
	private float m_overTime;

	#region 构造

	public XReliveState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}
	#endregion
	#region 转换方法
	
	public override bool CanTransferTo(string next_state, JsonTree ps)
	{
		if ("Alert" == next_state) {
			return true;
		}

		return false;
	}
	#endregion
	#region 初始化

	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);

		// With the default of 10, a state entered at time 30 relives on the first frame after 40.
		m_overTime = GetTime() + ConfigManager.GetConfig("misc").GetFloat("arena_relive_time", 10);
		m_avatarCtrl.SetVisible(false);
		// With a null cfg or no relive_sp object, the unit respawns where it stands.
		if (cfg != null) {
			GameObject relivePoint = cfg.GetObject("relive_sp") as GameObject;
			if (relivePoint != null) {
				gameObject.SyncTransform(relivePoint);
			}
		}
	}

	public override void End()
	{
		// Visibility comes back on every exit, not only after Relive.
		m_avatarCtrl.SetVisible(true);
		base.End();
	}

	

	#endregion

	#region 基础行为方法
	public override void Update()
	{
		if (GetTime() > m_overTime)
			Relive();
	}
	#endregion
	#region 内部方法

	private void Relive()
	{
		m_combatCtrl.RestoreHP(true);
		m_behaviorCtrl.GotoState("Alert", null);
	}

	public override bool IsTrackable()
	{
		return false;
	}

	public override bool IsCanUseActivateSkill()
	{
		return false;
	}

	public override bool IsCanPauseAnimation()
	{
		return false;
	}

#endregion
}


/// <summary>
/// Runs to the front line at refTarget's formation_row, then absorbs damage for keep_time with Bati
/// and NoMiss on. After that it plays the attack clip and hits enemies in a line, adding a capped
/// share of the damage it absorbed.
/// </summary>
public class XJingShiYiBangState : XBehaviorState
{
	
	private XJingShiYiBangState.STATE m_state;

	
	private int m_dist;

	
	private float m_overTime;

	
	/// <summary>
	/// The "radius" list: entries 0 and 1 are the line's range bounds and an optional entry 2 is
	/// its near value. Update and Attack index entry 1, so the list needs at least two entries.
	/// </summary>
	private List<int> m_range;

	
	private float m_depth;

	
	/// <summary>
	/// Summed by BeDamage from damage_modify events while the listener is registered.
	/// </summary>
	private int m_totalDamage;

	
	private int m_addDmgLimit;

	
	private float m_addDmgPercent;

	#region 构造

	public XJingShiYiBangState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}
	#endregion

	protected Vector3 pos {
		get {
			return gameObject.GetPosition();
		}
	}

	#region 初始化
	
	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);

		this.m_totalDamage = 0;
		gameObject.GetEventController().SetEventListener("damage_modify", null, new CsCallbackFunc(this.BeDamage));
		m_range = cfg.GetIntList("radius");
		m_overTime = GetTime() + cfg.GetFloat("keep_time");

		m_state = XJingShiYiBangState.STATE.ABSORB;
		m_depth = cfg.GetFloat("depth");
		m_addDmgLimit = cfg.GetInt("damage_limit");
		m_addDmgPercent = cfg.GetFloat("damage_percent");

		GameObject tgt = m_behaviorCtrl.refTarget;
		// Without a reference target the state ends before moving or setting any flags.
		if (tgt == null) {
			OnEnd();
			return;
		}

		m_dist = tgt.GetPropController().GetInt("formation_row");

		m_animCtrl.Play("Attack2_Run");
		m_movCtrl.MoveToFrontLine(tgt, m_dist);
		// Bati and NoMiss stay on until the state ends.
		gameObject.GetBehaviorController().SetBati(true);
		gameObject.GetBehaviorController().SetNoMiss(true);

		m_state = XJingShiYiBangState.STATE.ABSORB;

	}

	private void BeDamage(XEvent xev)
	{
		DamageCalContext o = xev.ps.GetObject("damage_result") as DamageCalContext;
		// Each event's damage_result value is added to the total that Attack later scales.
		this.m_totalDamage += System.Convert.ToInt32(o.value);
	}
	#endregion
	#region 基础行为方法
	
	public override void Restart(JsonTree cfg)
	{
		Start(cfg);
	}

	
	public override void Update()
	{
		// ABSORB waits for keep_time, and ATTACK lasts exactly one frame. EXPLODE, DMG and END all
		// key off the attack clip's end time stored in m_overTime.
		if (m_state == XJingShiYiBangState.STATE.ABSORB) {
			if (m_behaviorCtrl.refTarget == null) {
				OnEnd();
				return;
			}

			if (GetTime() > m_overTime)
				m_state = XJingShiYiBangState.STATE.ATTACK;
		} else if (m_state == XJingShiYiBangState.STATE.ATTACK) {
			m_state = XJingShiYiBangState.STATE.EXPLODE;
			m_animCtrl.Play("Attack2_Attack");
			// From here on m_overTime is the end of the attack clip, no longer the absorb
			// deadline.
			m_overTime = m_animCtrl.GetAnimationLength("Attack2_Attack") + GetTime();
			gameObject.GetAvatarController().AddFX(gameObject, state_ps.GetString("fx_id"));
		} else if (m_state == XJingShiYiBangState.STATE.EXPLODE) {
			// For example, a 2.0 s clip started at 10 ends at 12. The completion FX spawns once
			// time passes 11.2, damage lands once time passes 11.4, and the state ends after 12.
			if (GetTime() + 0.8f > m_overTime) {
				// The FX is placed at the area center along the attack direction, between near 0
				// and far radius[1].
				Vector3 hit_pos = GlobalManager.instance.GetAreaCenterPoint(GlobalManager.GetAttackDirection(gameObject), pos, 0f, m_range[1]);
				JsonTree jo = JsonTree.AllocateJsonTree();
				jo.SetString("fx_id", state_ps.GetString("complete_fx_id"));
				jo.SetObject("src_pos", hit_pos);
				jo.SetObject("sender", gameObject);
				ObjectBuilder.CreateFxEffect(jo);

				m_state = XJingShiYiBangState.STATE.DMG;
			}
		} else if (m_state == XJingShiYiBangState.STATE.DMG) {
			if (GetTime() + 0.6f > m_overTime) {
				Attack();
				m_state = XJingShiYiBangState.STATE.END;
			}
		} else if (m_state == XJingShiYiBangState.STATE.END) {
			if (GetTime() > m_overTime) {
				OnEnd();
			}
		}
	}

	private void Attack()
	{
		// The near bound is the third radius entry when present, otherwise 0.
		int near = m_range.Count <= 2 ? 0 : m_range[2];
		List<GameObject> affectedObjs = GlobalManager.instance.FindXObjectsByLineMode(
			                                gameObject.GetCombatController().camp,
			                                TARGET_CAMP.ENEMY,
			                                pos,
			                                m_range[0], m_range[1], near, null, 0, gameObject);
		
		// May be null; the loop below checks for that before adding effects.
		List<string> effectIDs = state_ps.GetStringList("attach_effect_id");

		foreach (var xobj in affectedObjs) {

			
			
			// These attacker fields come from state_ps and are the same for every target.
			string attacker_id = state_ps.GetString("attacker_id");
			string attacker_uid = state_ps.GetString("attacker_uid");

			GameObject sender = state_ps.GetObject("sender") as GameObject;

			JsonTree cp = state_ps.GetSubJsonTree("attacker_naked_ncp");
			string attacker_camp = state_ps.GetString("camp");
			int attacker_level = state_ps.GetInt("attacker_level");
			JsonTree skillProp = state_ps.GetSubJsonTree("skill_prop");
			JsonTree naked_ncp = state_ps.GetSubJsonTree("attacker_naked_ncp");
			JsonTree ecp = state_ps.GetSubJsonTree("effect_ecp");
			JsonTree ecpPercent = state_ps.GetSubJsonTree("effect_ecp_p");

			DamageContext context;
			context.attackerUID = attacker_uid;
			context.attackerID = attacker_id;
			context.attacker = sender;
			context.attackerLevel = attacker_level;
			context.attackerNcp = cp;
			context.camp = attacker_camp;
			context.damageType = state_ps.GetEnum<DAMAGE_TYPE>("damage_type");
			context.attackerEcp = ecp;
			context.attackerEcpPercent = ecpPercent;
			context.skillProp = skillProp;
			context.directDmgValue = -1;
			// The bonus is the same for every target. For example, 5000 absorbed × 0.2 = 1000,
			// which a limit of 800 caps to 800.
			context.addDmgValue = Mathf.Min(System.Convert.ToInt32(this.m_totalDamage * this.m_addDmgPercent), this.m_addDmgLimit);

			CombatController.DoDamage(xobj, context, m_depth);

			if (effectIDs != null) {
				foreach (var eid in effectIDs) {
					EffectBuilder.AddXObjectEffect(gameObject, xobj,
						                  eid,
						                  skillProp, attacker_camp,
						                  attacker_id, attacker_uid,

						                  naked_ncp, ecp, ecpPercent, attacker_level);
				}
			}
		}

		
		
		{
			// Spawned once after the loop, whether or not any target was hit.
			string fx_id = state_ps.GetString("hit_fx_id");
			if (!string.IsNullOrEmpty(fx_id)) {
				var ps = JsonTree.Create(
					         "fx_id", fx_id);

				ObjectBuilder.CreateFxEffect(ps);
			}
		}
	}

	private void OnEnd()
	{
		// When the unit is dead, nothing here runs; End still clears the listener and the flags.
		if (!this.gameObject.IsNullOrDead()) {
			gameObject.GetEventController().RemoveEventListener("damage_modify", null, new CsCallbackFunc(this.BeDamage));
			gameObject.GetBehaviorController().SetBati(false);
			gameObject.GetBehaviorController().SetNoMiss(false);
	
			m_behaviorCtrl.ResumeLastState();
		}
	}

	
	/// <summary>
	/// Repeats the cleanup from OnEnd, so every exit path stops the move and clears the listener,
	/// Bati and NoMiss.
	/// </summary>
	public override void End()
	{
		base.End();
		m_movCtrl.StopMove();
		gameObject.GetEventController().RemoveEventListener("damage_modify", null, new CsCallbackFunc(this.BeDamage));
		gameObject.GetBehaviorController().SetBati(false);
		gameObject.GetBehaviorController().SetNoMiss(false);
	}
	#endregion

	#region 私有类型定义

	enum STATE
	{
		ABSORB, 
		ATTACK, 
		EXPLODE,
		DMG,	
		END	 
	}
	#endregion
}


/// <summary>
/// Start reads skillProp and takes targets either from prepare-time cfg values or from FindTarget
/// now. It schedules a return to Alert and fires the attack through AttackMgr. End reports whether
/// the skill was broken and whether it attacked.
/// </summary>
public class XSkillExecuteState : XBehaviorState
{
	
	private string m_executeActionID;

	private JsonTree m_skillProp;
	private string m_skillName;
	private string m_skillID;

	
	/// <summary>
	/// Set to true just before DoAttack; it stays false when Start returns early.
	/// </summary>
	private bool m_isAttacked;

	private SkillFindTargetsResult m_skillFindTargetResult;

	#region 构造

	public XSkillExecuteState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}
	#endregion
	/// <summary>
	/// A single static query object shared by all FindTarget calls; each use calls Reset before
	/// filling it.
	/// </summary>
	private static FindParam s_findParam = new FindParam();

	public string skillID {
		get {
			return m_skillID;
		}
	}

	public override void End()
	{
		base.End();

		m_animCtrl.ClearAnimationEvent();
		// The skill counts as broken unless the next state is one of these four.
		if (m_behaviorCtrl.nextStateName != "Alert" &&
		    m_behaviorCtrl.nextStateName != "Charge" &&
		    m_behaviorCtrl.nextStateName != "TongXinYiTi" &&
		    m_behaviorCtrl.nextStateName != "JingShiYiBang") {
			m_eventCtrl.FireEvent("skill_broken." + m_skillID,
				JsonTree.Create("skill_id", m_skillID));
		}

		m_eventCtrl.FireEvent("skill_exe_state_end",
			JsonTree.Create("skill_id", m_skillID,
				"is_attack", m_isAttacked));
	}

	#region 初始化
	
	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);

		m_skillProp = cfg.GetSubJsonTree("skillProp");
		var skillProp = m_skillProp;
		m_skillID = skillProp.GetString("skill_id");
		m_skillName = skillProp.GetString("name");
		m_isAttacked = false;

		TARGET_TYPE target_type = (TARGET_TYPE)skillProp.GetInt("target_type");

		m_executeActionID = skillProp.GetString("execute_action_id");



		List<GameObject> targets;
		List<Vector3> spots;
		SkillFindTargetsResult findTargetResult;
		// In "prepare" mode, the targets, spots and result were computed earlier and passed in
		// through cfg.
		if (skillProp.GetString("select_target_time") == "prepare") 
		{
			targets = cfg.GetObject("targets") as List<GameObject>;
			spots = cfg.GetObject("spots") as List<Vector3>;
			findTargetResult = (SkillFindTargetsResult)cfg.GetObject("findTargetResult");
		} 
		else 
		{
			
			if (m_behaviorCtrl.refTarget == null) 
			{
				m_behaviorCtrl.Alert();
				return;
			}

			// refPos is the reference point stored in cfg, and newRefPos is the target's current
			// position. WrapRefPos may revert newRefPos or shrink skillRange.
			Vector3 refPos = (Vector3)cfg.GetObject("refPos");
			Vector3 newRefPos = gameObject.GetPosition(m_behaviorCtrl.refTarget);
			int skillRange = skillProp.GetInt("skill_range");


			
			WrapRefPos(gameObject.GetPosition(), m_propCtrl.GetInt("formation_row"),
				refPos, ref newRefPos, ref skillRange);

			findTargetResult = FindTarget(gameObject, newRefPos, skillProp, skillRange, out targets, out spots);
		}

		// When target finding fails, the unit returns to Alert without attacking.
		if (findTargetResult.error) {
			m_behaviorCtrl.Alert();
			return;
		}

		m_skillFindTargetResult = findTargetResult;

		// Once the animation reaches time 1.0 the unit returns to Alert, unless it has died by
		// then.
		m_animCtrl.AddAnimationEvent(1.0f, delegate {
			if (gameObject.IsDead())
				return;

			m_behaviorCtrl.Alert();
		});

		
		
		bool isTargetOverlay = skillProp.GetBool("target_overlay");
		int targetCount = skillProp.GetInt("target_count");
		int len = targets.Count;

		// Repeats targets in a cycle to fill target_count. For example, 2 targets with a count of
		// 5 become A, B, A, B, A.
		if (isTargetOverlay && len > 0 && len < targetCount) {
			int idx = 0;
			for (int i = len; i<targetCount; ++i) {
				targets.Add(targets[idx]);
				idx++;
				if (idx >= len)
					idx = 0;
			}
		}

		
		
		
		m_isAttacked = true;
		// All attacker data is read from the prop controller at this moment.
		AttackContext ctx = new AttackContext();
		ctx.attackerUID = m_propCtrl.GetString("uid");
		ctx.attackerID = m_propCtrl.GetString("id");
		ctx.attacker = gameObject;
		ctx.attackerNakedNcp = gameObject.GetCombatController().GetNakedCp();
		ctx.effectEcp = m_propCtrl.GetSubJsonTree("e_cp");
		ctx.effectEcpPercent = m_propCtrl.GetSubJsonTree("e_cp_p");
		ctx.targets = targets;
		ctx.skillProp = skillProp;
		ctx.damageType = skillProp.GetEnum<DAMAGE_TYPE>("damage_type");
		ctx.areaFront = findTargetResult.areaFront;
		ctx.areaCenter = findTargetResult.areaCenter;
		ctx.areaFar = findTargetResult.areaFar;
		ctx.camp = m_propCtrl.GetString("camp");
		ctx.spots = spots;
		ctx.attackerLevel = m_propCtrl.GetInt("level");
		AttackMgr.instance.DoAttack(ctx);

	}

	public static SkillFindTargetsResult FindTarget(GameObject gameObject, Vector3 refPos, JsonTree skillProp, out List<GameObject> targets, out List<Vector3> spots)
	{
		return FindTarget(gameObject, refPos, skillProp, -1, out targets, out spots);
	}

	
	/// <summary>
	/// Builds a near/far band from skill_range, replaced by newSkillRange when that is positive,
	/// and from target_range. For a non-fixed range starting beyond 1, it first moves refPos using
	/// the farthest unit in range. Then it selects targets or spots by target_type.
	/// </summary>
	public static SkillFindTargetsResult FindTarget(GameObject gameObject, Vector3 refPos, JsonTree skillProp, int newSkillRange, out List<GameObject> targets, out List<Vector3> spots)
	{
		targets = new List<GameObject>();
		spots = new List<Vector3>();

		GridManager gridMgr = GridManager.instance;

		SkillFindTargetsResult retval = new SkillFindTargetsResult();
		retval.areaCenter = Vector3.zero;
		retval.areaFar = Vector3.zero;
		retval.areaFront = Vector3.zero;

		TARGET_TYPE target_type = skillProp.GetEnum<TARGET_TYPE>("target_type");
		int skillRange = skillProp.GetInt("skill_range");
		if (newSkillRange > 0)
		{
			skillRange = newSkillRange;
		}

		List<int> target_range = skillProp.GetIntList("target_range");
		bool isFixedRange = skillProp.GetBool("is_fixed_range");
		bool isIncludeSelf = skillProp.GetBool("is_include_self");
		List<int> formationRows = skillProp.GetIntList("formation_row");
		TARGET_CAMP targetCamp = skillProp.GetEnum<TARGET_CAMP>("target_camp");
		TARGET_FILTER_TYPE targetFilter = skillProp.GetEnum<TARGET_FILTER_TYPE>("target_filter_type");
		int targetCount = skillProp.GetInt("target_count");
		List<int> smallTargetRange = skillProp.GetIntList("small_target_range");

		string attackerCamp = gameObject.GetCombatController().camp;
		Vector3 attackerPos = gameObject.GetPosition();
		int min = 1;
		int max = skillRange;
		// For example, skill_range 5 with target_range [2,7] gives max 5 and min 2. Without
		// exactly two entries the band is 1..skillRange.
		if (target_range.Count == 2) {
			max = Mathf.Min(target_range[1], skillRange);
			min = Mathf.Min(target_range[0], max);
		}

		
		if (!isFixedRange && min > 1f) {
			s_findParam.Reset();
			s_findParam.attackerCamp = attackerCamp;
			s_findParam.attackerPos = attackerPos;
			s_findParam.refPos = refPos;
			s_findParam.num = 1;
			s_findParam.self = gameObject;
			s_findParam.targetCamp = targetCamp;
			s_findParam.near = 1;
			s_findParam.far = skillRange;
			s_findParam.filter = TARGET_FILTER_TYPE.FARTHEST;
			// Finds the single farthest unit of the target camp within 1..skillRange of refPos.
			List<GameObject> tempTargets = GlobalManager.instance.FindXObjects(s_findParam);
			if (tempTargets.Count > 0) {
				

				Vector3 dir = GlobalManager.GetAttackDirection(attackerPos, refPos, attackerCamp);

				Vector3 tmpRefPos = gameObject.GetPosition(tempTargets[0]);
				Vector3 midLineOrigin = GlobalManager.instance.GetMidLineOrigin();

				Vector3 restPos = tmpRefPos - midLineOrigin;
				float dotDis = Vector3.Dot(restPos, dir);
				// Projects that unit onto the attack direction from the midline origin, then steps
				// back (skillRange − 1) cells to get the new reference point.
				float gridDis = dotDis - (skillRange - 1) * GridManager.cellSize;
				Vector3 dirSigned = dir * gridDis;

				tmpRefPos = midLineOrigin + dirSigned;
				tmpRefPos.y = refPos.y;

				int xIndex;
				int zIndex;
				gridMgr.GetGridXZ(refPos, out xIndex, out zIndex);
				int fmTmpXIndex;
				int fmTmpZIndex;
				gridMgr.GetGridXZ(tmpRefPos, out fmTmpXIndex, out fmTmpZIndex);
				int fmXIndex;
				int fmZIndex;
				gridMgr.GetGridXZ(attackerPos, out fmXIndex, out fmZIndex);
				int deltaZ = zIndex - fmZIndex;
				int deltaTmpZ = fmTmpZIndex - fmZIndex;

				// When the new point lies on the opposite Z side of the attacker from refPos, or
				// refPos is in the attacker's own row, the attacker becomes the reference. The
				// band then shrinks: for example, deltaTmpZ −2, skillRange 5, min 3, max 5 gives
				// skillRange 3, min 1, max 3.
				if ( ( deltaZ * deltaTmpZ< 0 ) || deltaZ == 0 )
				{
					tmpRefPos = attackerPos;

					int deltaRadius = Mathf.Abs(deltaTmpZ);
					skillRange -= deltaRadius;
					int deltaCount = max - min;
					min = Mathf.Max(1, min - deltaRadius);
					max = Mathf.Min(skillRange, min + deltaCount);
					GlobalManager.Assert(skillRange > 0);
				}
				refPos = tmpRefPos;
			} 
			else {
				// With no unit in range, the search reports an error with empty lists.
				retval.error = true;
				return retval;
			}
		}

		switch (target_type) {
		case TARGET_TYPE.RANGE_BASE_ON_TARGET:
		case TARGET_TYPE.RANGE_BASE_ON_MYSELF:
			s_findParam.Reset();
			s_findParam.attackerCamp = attackerCamp;
			s_findParam.attackerPos = attackerPos;
			s_findParam.self = gameObject;
			// Myself-based ranges are centered on the attacker, target-based ranges on refPos.
			if (target_type == TARGET_TYPE.RANGE_BASE_ON_MYSELF) {
				s_findParam.refPos = attackerPos;
			} else {
				s_findParam.refPos = refPos;
			}
			s_findParam.num = targetCount;
			s_findParam.targetCamp = targetCamp;
			s_findParam.formationTypes = formationRows;
			s_findParam.near = min;
			s_findParam.far = max;
			s_findParam.filter = targetFilter;

			
			Vector3 atkDir = GlobalManager.GetAttackDirection(attackerPos, refPos, attackerCamp);
			retval.areaFront = GlobalManager.instance.GetAreaFrontPoint(atkDir, s_findParam.refPos, s_findParam.near, s_findParam.far);
			retval.areaCenter = GlobalManager.instance.GetAreaCenterPoint(atkDir, s_findParam.refPos, s_findParam.near, s_findParam.far);
			retval.areaFar = GlobalManager.instance.GetAreaFarPoint(atkDir, s_findParam.refPos, s_findParam.near, s_findParam.far);

			targets = GlobalManager.instance.FindXObjects(s_findParam);
			break;

		case TARGET_TYPE.MYSELF:
			targets.Add(gameObject);
			break;

		case TARGET_TYPE.MY_TREAM:
			
			s_findParam.Reset();
			s_findParam.attackerPos = attackerPos;
			s_findParam.refPos = attackerPos;
			s_findParam.self = gameObject;
			s_findParam.attackerCamp = attackerCamp;
			s_findParam.targetCamp = TARGET_CAMP.MY_TREAM;
			s_findParam.formationTypes = formationRows;
			s_findParam.includeSelf = isIncludeSelf;
			s_findParam.num = targetCount;
			s_findParam.filter = targetFilter;
			targets = GlobalManager.instance.FindXObjects(s_findParam);

			break;

		case TARGET_TYPE.ALL_ENEMY:
			s_findParam.Reset();
			s_findParam.attackerPos = attackerPos;
			s_findParam.refPos = attackerPos;
			s_findParam.attackerCamp = attackerCamp;
			s_findParam.self = gameObject;
			s_findParam.targetCamp = TARGET_CAMP.ENEMY;
			s_findParam.formationTypes = formationRows;
			s_findParam.includeSelf = isIncludeSelf;
			s_findParam.num = targetCount;
			s_findParam.filter = targetFilter;
			targets = GlobalManager.instance.FindXObjects(s_findParam);

			
			break;

		case TARGET_TYPE.RANDOM_SPOT_AROUND_MYSELF: 
			
			// −1 means no empty grid cell was found near the unit.
			int idx = GridManager.instance.FindEmptyGridNearby(gameObject);
			if (idx == -1) {
				retval.error = true;
				return retval;
			}
			spots.Add(GridManager.instance.GetGridCenter(idx));

			break;

		case TARGET_TYPE.RANGE_SPOTS:
			
			
			Vector3 dir = GlobalManager.GetAttackDirection(attackerPos, refPos, attackerCamp);
			int spotCountCopy = targetCount;
			int nearCopy = min;
			int farCopy = max;
			retval.areaFront = GlobalManager.instance.GetAreaFrontPoint(dir, refPos, nearCopy, farCopy);
			retval.areaCenter = GlobalManager.instance.GetAreaCenterPoint(dir, refPos, nearCopy, farCopy);
			retval.areaFar = GlobalManager.instance.GetAreaFarPoint(dir, refPos, nearCopy, farCopy);

			SPOT_FILTER_TYPE spotFilter = skillProp.GetEnum<SPOT_FILTER_TYPE>("spot_filter_type");
			switch (spotFilter) {
			case SPOT_FILTER_TYPE.FRONT:
			case SPOT_FILTER_TYPE.BACK:
			case SPOT_FILTER_TYPE.CENTER:
				Vector3 point = Vector3.zero;
				if (spotFilter == SPOT_FILTER_TYPE.FRONT) {
					point = retval.areaFront;
				} else if (spotFilter == SPOT_FILTER_TYPE.CENTER) {
					point = retval.areaCenter;
				} else {
					point = retval.areaFar;
				}
				spots.Add(point);
				break;
			case SPOT_FILTER_TYPE.RANDOM:
				// Random points are spread from the area's front point across the field width,
				// with a depth of far − near.
				spots = GridManager.instance.GetRandomPoints(retval.areaFront,
					GlobalManager.IsPositiveAttackDirection(gameObject),
					gridMgr.fieldWidth,
					farCopy - nearCopy, spotCountCopy);
				break;
			default:
				// An unknown spot filter only logs; the method still returns success with no
				// spots.
				Debug.LogError("target type is found spot, target filter config error, filterType:"
				+ spotFilter + " skill id:" + skillProp.GetString("id"));
				break;
			}

			break;

		default:
			Debug.LogError("unknow target_type:" + target_type + " skillID:" + skillProp.GetString("id"));
			retval.error = true;
			return retval;

		}

		retval.error = false;
		return retval;
	}

	
	/// <summary>
	/// Keeps newRefPos if it is unchanged or in the same Z row. It reverts to oldRefPos when
	/// newRefPos crosses to the attacker's other side or is farther than formationRow + skillRange.
	/// A farther point beyond formationRow shrinks skillRange so the total reach stays the same:
	/// formationRow 2, skillRange 3, old delta 1, new delta 4 gives skillRange 1, while delta 6
	/// reverts.
	/// </summary>
	public static void WrapRefPos(Vector3 attackerPos, int formationRow, Vector3 oldRefPos, ref Vector3 newRefPos, ref int skillRange)
	{
		
		if (oldRefPos == newRefPos)
			return;

		
		int oldXIndex;
		int oldZIndex;
		GridManager.instance.GetGridXZ(oldRefPos, out oldXIndex, out oldZIndex);

		
		int newXIndex;
		int newZIndex;
		GridManager.instance.GetGridXZ(newRefPos, out newXIndex, out newZIndex);

		
		
		if (newZIndex == oldZIndex)
			return;

		int xIndex;
		int zIndex;
		GridManager.instance.GetGridXZ(attackerPos, out xIndex, out zIndex);

		int oldDelta = oldZIndex - zIndex;
		int newDelta = newZIndex - zIndex;

		
		
		// A negative product means the two rows lie on opposite sides of the attacker; a zero
		// delta does not count as crossing.
		if (oldDelta * newDelta < 0) {
			newRefPos = oldRefPos;
			return;
		}

		
		oldDelta = Mathf.Abs(oldDelta);
		newDelta = Mathf.Abs(newDelta);
		if (oldDelta >= newDelta)
			return;

		
		
		int maxDelta = formationRow + skillRange;
		if (newDelta > maxDelta) {
			newRefPos = oldRefPos;
		} else if (formationRow < newDelta && newDelta <= maxDelta) {
			skillRange = maxDelta - newDelta;
		} else
			return;
	}

	/// <summary>
	/// True when either list has exactly two entries.
	/// </summary>
	public static bool IsSkillFindSpot(JsonTree skillProp)
	{
		return skillProp.GetIntList("small_target_range").Count == 2 ||
		       skillProp.GetIntList("landmine_range").Count == 2;
	}

	
	public static List<GameObject> FindTargetInSmallRange(JsonTree skillProp, string attackCamp, Vector3 spot)
	{
		List<int> smallRange = skillProp.GetIntList("small_target_range");
		int smallCount = skillProp.GetInt("small_target_range_count");
		bool isBackTargets = skillProp.GetBool("mall_target_range_count");
		TARGET_CAMP smallTargetCamp = skillProp.GetEnum<TARGET_CAMP>("small_target_range_camp");
		string attackType = skillProp.GetString("attack_type");

		// Without a configured small range, [1,1] is used.
		if (smallRange.Count == 0) {
			smallRange = new List<int> {
				   1,
				   1
			   };
		}

		GlobalManager.Assert(smallTargetCamp != TARGET_CAMP.CORPSE);


		return GlobalManager.instance.FindXObjectsByLineMode(attackCamp, smallTargetCamp,
			spot, smallRange[0], smallRange[1], s_aliveFilter, smallCount, null);
	}

	/// <summary>
	/// Passed to the line search so that dead objects are skipped.
	/// </summary>
	static System.Predicate<GameObject> s_aliveFilter = delegate(GameObject o) {
		if (o.IsDead())
			return false;

		return true;
	};
	#endregion
}

/// <summary>
/// A default-constructed value has all three points at zero and error set to false.
/// </summary>
public struct SkillFindTargetsResult
{
	public Vector3 areaFront;
	public Vector3 areaCenter;
	public Vector3 areaFar;

	public bool error;

	public SkillFindTargetsResult(Vector3 areaFront, Vector3 areaCenter, Vector3 areaFar, bool error)
	{
		this.areaFront = areaFront;
		this.areaCenter = areaCenter;
		this.areaFar = areaFar;
		this.error = error;
	}
}
