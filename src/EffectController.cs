/*
 * Holds the effects attached to one game object and advances them on each smart update. AddEffect
 * runs hit-chance, Bati and Wudi checks, then only queues an accepted effect in m_addEffects.
 * __UpdateStateImmediately later moves queued effects into m_effects, starts them, updates live
 * ones and drops those whose state is STOPPED. A combat freeze listener pauses or resumes the
 * controller and each active effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectController : XObjectBehaviour {
	/// <summary>
	/// Active effects, keyed by uid. An effect appears here, and in GetEffect and GetEffectCount,
	/// only after the next update has started it.
	/// </summary>
	Dictionary<string, XEffect> m_effects = new Dictionary<string, XEffect> ();
	/// <summary>
	/// Accepted effects waiting to be started; emptied on each update.
	/// </summary>
	List<XEffect> m_addEffects = new List<XEffect> ();

	public EffectController () {
	}

	protected override void OnStart() {
		base.OnStart();

		// Registered once at start. On each freeze event, the controller and every active effect
		// are paused or resumed separately; queued effects are untouched until they start.
		CombatFreezeController.instance.SetListener(this, (XEvent xe) => {
			if (CombatFreezeController.IsShouldBeFreeze(gameObject)) {
				Pause();
			} else {
				Resume();
			}

			foreach (var de in m_effects) {
				XEffect effect = de.Value;
				if (effect.IsShouldBePause()) {
					effect.Pause();
				} else {
					effect.Resume();
				}
			}
		});

		StartSmartUpdate();
	}

	/// <summary>
	/// 此方法供GM调用
	/// </summary>
	/// <returns><c>true</c>, if trigger effect was caned, <c>false</c> otherwise.</returns>
	/// <param name="effect_id">Effect identifier.</param>
	/// <param name="source">Source.</param>
	/// <param name="target">Target.</param>
	public bool CanTriggerEffect(string effect_id, GameObject source, GameObject target) {
		return true;
	}

	/// <summary>
	/// 添加效果
	/// 此方法只针对据有CombatController Type的Object
	/// </summary>
	/// <returns>The character effect.</returns>
	/// <param name="source">Source.</param>
	/// <param name="effect_id">Effect identifier.</param>
	public string AddEffect(GameObject source, JsonTree skillProp, string effect_id) {
		return AddEffect (source, skillProp, JsonTree.Create("effect_id", effect_id));
	}


	/// <summary>
	/// effect_prop传入生成effectd需要的所有属性
	/// </summary>
	public string AddEffect(GameObject source,  JsonTree skillProp, JsonTree effect_prop) {
		GlobalManager.Assert(source != null);

		PropController source_pc = source.GetPropController ();
		CombatController source_cc = source.GetCombatController ();

		effect_prop.SetObject ("sender", source);
		effect_prop.SetString ("belong_skill_id", skillProp.GetString ("id"));
		effect_prop.SetInt ("level", skillProp.GetInt ("level"));
		effect_prop.SetObject ("master", gameObject);
		effect_prop.SetSubJsonTree ("skill_prop", skillProp);
		effect_prop.SetString ("camp", source_pc.GetString("camp"));
		effect_prop.SetSubJsonTree ("attacker_naked_ncp", source_cc.GetNakedCp ());
		effect_prop.SetInt ("attacker_level", source_pc.GetInt("level"));
		effect_prop.SetSubJsonTree ("effect_ecp", source_cc.GetEcp ());
		effect_prop.SetSubJsonTree ("effect_ecp_p", source_cc.GetEcpPercent ());
		
		XEffect effect = EffectBuilder.CreateEffect (effect_prop);
		return AddEffect (effect);
	}
		
	public string AddEffect(XEffect effect) {
		if (effect == null) {
			return string.Empty;
		}

		JsonTree formulaTable = ConfigManager.formula;

		// 由于只有新手关的技能效果可以被配置为effect_level <= avatar level
		// 因此以下条件只有新手关才会出现
		PropController avatar_pc = gameObject.GetPropController ();
		BehaviorController hostBC = gameObject.GetBehaviorController ();
		int lv = avatar_pc.GetInt ("level");
		float rateFactor = formulaTable.GetFloat ("effect_hit_rate_factor");
		// Hit chance is the effect level divided by this object's level, computed in float so that
		// 3 / 6 gives 0.5 rather than 0. It becomes 1 when the effect must hit, was sent by this
		// object itself, or this object's level is below effect_hit_rate_factor.
		float alpha = (float)effect.effect_level / (float)lv;
		if (effect.mustBeHit || effect.sender == gameObject || lv < rateFactor) {
			alpha = 1f;
		}

		// With alpha 0.5, a random value of 0.7 drops the effect and 0.3 lets it through. An alpha
		// of 0 is always dropped.
		if (alpha == 0 || alpha < GlobalManager.combatRandom.value)
			return string.Empty;

		if (hostBC.isBati && EffectBuilder.IsBatiImmunityEffect(effect.effectID)) {
			gameObject.GetAvatarController().FlowTextByID("flow_bati", string.Empty);
			return string.Empty;
		}

		if (hostBC.isWudi && !EffectBuilder.IsBufEffect(effect.effectID)) {
			gameObject.GetAvatarController().FlowTextByID("flow_wudi", string.Empty);
			return string.Empty;
		}

		// Queued rather than started here. The returned uid is real, but GetEffect(uid) returns
		// null until the next update.
		m_addEffects.Add(effect);

		return effect.uid;
	}

	/// <summary>
	/// 根据effect uid去掉效果
	/// GM指令会用到
	/// </summary>
	/// <param name="effect_uid">Effect uid.</param>
	public void RemoveEffect(string effect_uid) {
		if (string.IsNullOrEmpty (effect_uid)) {
			return;
		}

		XEffect e;
		// Only active effects are found, so a queued one is not stopped. Stop leaves the entry in
		// place; the next update drops it once its state is STOPPED.
		if (m_effects.TryGetValue (effect_uid, out e)) {
			e.Stop();
		}
	}

	/// <summary>
	/// 去掉所有效果
	/// </summary>
	public void RemoveAllEffect() {
		RemoveAllEffect (true);
	}

	public void RemoveAllEffect(bool includeAdding) {
		if (m_effects != null) {
			foreach (var de in m_effects) {
				XEffect e = de.Value;
				e.Stop ();
			}
		}

		// With includeAdding false, queued effects survive and start on the next update.
		if (includeAdding) {
			m_addEffects.Clear ();
		}
	}

	public IEnumerator<XEffect> GetEnumerator() {
		foreach (var de in m_effects) {
			yield return de.Value;
		}
	}

	public int GetEffectCount() {
		return m_effects.Count;
	}

	/// <summary>
	/// Counts active effects with this effect id; several uids can share one id.
	/// </summary>
	public int GetEffectCount(string effectid) {
		int count = 0;
		foreach (var de in m_effects) {
			if (effectid == de.Value.effectID ) {
				count += 1;
			}
		}
		return count;
	}

	public XEffect GetEffect(string uid) {
		XEffect e = null;
		if (m_effects.TryGetValue (uid, out e)) {
			return e;
		}
		return null;
	}

	protected override void SmartUpdate() {
		__UpdateStateImmediately ();
	}

	public void __UpdateStateImmediately() {
		// state不像Event和Skill可以保存起来由其他对象消化或执行
		// 因此在这里可以直接求值

		// Add new effect to updater list
		for (int i = m_addEffects.Count - 1; i >= 0; i--) {
			// Walks the queue from the end, so effects queued later start first. A uid that is
			// already active is logged and skipped, and the existing effect stays in place.
			XEffect effect = m_addEffects [i];
            if (m_effects.ContainsKey(effect.uid)) {
                GlobalManager.LogError("effect add multi :id" + effect.effectID);
                continue;
            }

			m_effects.Add (effect.uid, effect);
			effect.Start();
		}

		if (m_addEffects.Count > 0) {
			m_addEffects.Clear ();
		}

		// Stopped uids are collected and removed after the loop, since m_effects can't be changed
		// while it is being enumerated. Stopped effects get no further Update.
		List<string> stoppedEffectUid = null;
		foreach (var de in m_effects) {
			XEffect effect = de.Value;
			if (effect.state == XEffect.STATE.STOPPED) {
				if (stoppedEffectUid == null) {
					stoppedEffectUid = new List<string>();
				}
				stoppedEffectUid.Add(de.Key);
			}
			else {
				effect.Update();
			}
		}
		
		if (stoppedEffectUid != null) {
			foreach (var uid in stoppedEffectUid) {
				m_effects.Remove(uid);
			}
		}
	}

	public override void Pause () {
		// The guards make repeated freeze events harmless: Pause calls the base only when not yet
		// paused, and Resume only when paused.
		if (IsPaused()) {
			return;
		}
		base.Pause ();
	}

	public override void Resume () {
		if (!IsPaused()) {
			return;
		}
		base.Resume ();
	}
}
