/*
 * Consumes corpses near a master object to strengthen it. Start finds corpses around the master
 * and plays a start fx at each one. It then launches a second fx toward the sender, and when that
 * fx hits it attaches an effect to the master and records the effect's uid. The effect ends when
 * the master finishes an attack with the configured skill id. Stop destroys the active fx, unhooks
 * the listener and removes the recorded effects.
 */
using UnityEngine;
using System.Collections.Generic;

/*!--
	\~chinese
	夺魂效果
	@see XEffect
	\~english
	TakeSoulEffect.
	
	--!*/
public class TakeSoulEffect : XEffect
{
	/// <summary>
	/// m_master may come out null here; Start checks for that before doing anything.
	/// </summary>
	public TakeSoulEffect(JsonTree prop) : base(prop)
	{
		m_master = prop.GetObject("master") as GameObject;
		m_skillID = prop.GetString("skill_id");
	}

	public override bool Start()
	{
		base.Start();

		// The fx list must be empty at this point.
		GlobalManager.Assert(m_fxObjs.Count == 0);
		if (m_master == null || m_master.IsDead())
		{
			Stop();
			return false;
		}

        AddEffect();

        // The listener is registered after the corpses are consumed, so UseSkill ends the effect
        // only on a later attack_end whose skill_id equals m_skillID.
        m_master.GetEventController().SetEventListener("attack_end", null, this.UseSkill);

		return true;
	}

    private void UseSkill(XEvent e)
    {
        string skillID = e.ps.GetString("skill_id");
        if(skillID == m_skillID)
        {
            Stop();
        }
    }

    private void AddEffect()
    {
        // Only the first id is used; an empty list attaches nothing and consumes no corpse.
        List<string> idLst = m_prop.GetStringList("attach_effect_id");
        if(idLst.Count == 0)
        {
            return;
        }

        string effectID = idLst[0];

        int effectCountLimit= m_prop.GetInt("effect_count_limit");

        // Existing copies on the master count against the limit, e.g. a limit of 3 with 2 already
        // present lets only one corpse be consumed.
        int effectCount = m_master.GetEffectController().GetEffectCount(effectID);
        if (effectCount >= effectCountLimit)
        {
            return;
        }

        string fxID = m_prop.GetString("fx_id");
        // radius[0] and radius[1] are both read, so the list needs at least two entries; onceLimit
        // is passed to the search as its count cap.
        List<int> radius = m_prop.GetIntList("radius");
        int onceLimit = m_prop.GetInt("effect_once_limit");
        List<GameObject> corpses = GlobalManager.instance.FindXObjectsByLineMode(m_master.GetCombatController().camp,
            TARGET_CAMP.CORPSE, m_master.GetPosition(), radius[0], radius[1], null, onceLimit);
        foreach (GameObject corpse in corpses)
        {
            // effectCount rises per launched fx at the end of the loop, not per landed hit, so the
            // limit counts fx in flight.
            if (effectCount >= effectCountLimit)
            {
                return;
            }

            JsonTree data = JsonTree.AllocateJsonTree();
            data.SetString("fx_id", m_prop.GetString("start_fx_id"));
            data.SetObject("src_pos", corpse.GetPosition());
            data.SetObject("sender", m_attacker);
            ObjectBuilder.CreateFxEffect(data);

            data = JsonTree.AllocateJsonTree();
            data.SetString("fx_id", fxID);
            data.SetObject("sender", m_attacker);
            data.SetObject("src_pos", corpse.GetPosition());
            data.SetObject("target_object", m_attacker);
            // The callback runs later on hit, so the master is checked again; the uid is stored so
            // Stop can remove the attached effect.
            data.SetEventCallback("on_hit", (XEvent e) =>
            {
                if (m_master != null && !m_master.IsDead())
                {
                    string attackerID = m_prop.GetString("attacker_id");
                    string attackerUID = m_prop.GetString("attacker_uid");
                    GameObject sender = m_prop.GetObject("sender") as GameObject;
                    JsonTree attackerNakedNcp = m_prop.GetSubJsonTree("attacker_naked_ncp");
                    string camp = m_prop.GetString("camp");
                    int attackerLevel = m_prop.GetInt("attacker_level");
                    JsonTree skillProp = m_prop.GetSubJsonTree("skill_prop");
                    JsonTree attackerNakedNcpPercent = m_prop.GetSubJsonTree("attacker_naked_ncp");
                    JsonTree attackerEcp = m_prop.GetSubJsonTree("effect_ecp");
                    JsonTree attackerEcpPercent = m_prop.GetSubJsonTree("effect_ecp_p");
                    string objUid = EffectBuilder.AddXObjectEffect(m_attacker, m_master, effectID, skillProp, camp, attackerID, attackerUID,
                        attackerNakedNcp, attackerEcp, attackerEcpPercent, attackerLevel);
                    m_effectUIDs.Add(objUid);
                }
            });
            // Keeps the fx object so Stop can destroy it if it is still active.
            this.m_fxObjs.Add(ObjectBuilder.CreateFxEffect(data));

            // The corpse is destroyed as soon as the fx is launched, whether or not it later hits.
            GlobalManager.instance.currentBattleState.DestroyCorpse(corpse);
            ++effectCount;
        }
    }

	public override void Stop()
	{
		base.Stop();
		foreach(var fx in m_fxObjs)
		{
			if(fx != null && fx.activeSelf)
			{
				ObjectBuilder.DestroyFxEffect(fx.GetComponent<FxEffect>());
			}
		}
        m_fxObjs.Clear();

        // If the master is null or dead, listener and effect removal are skipped and m_effectUIDs
        // keeps its entries.
        if (!m_master.IsNullOrDead())
        {
            m_master.GetEventController().RemoveEventListener("attack_end", null, this.UseSkill);

            foreach (string uid in m_effectUIDs)
            {
                m_master.GetEffectController().RemoveEffect(uid);
            }
            m_effectUIDs.Clear();
        }
    }
	
	GameObject m_master;

	string m_skillID;

	List<GameObject> m_fxObjs = new List<GameObject>();

    List<string> m_effectUIDs = new List<string>();
}
