/*
 * Plays a start fx on the sender, and when it hits, plays fx_id from the sender to the master and
 * attaches attach_effect_id effects to the master. It lasts while the grid Z distance between
 * sender and master does not grow. It stops when that distance grows or either one dies, and Stop
 * destroys active fx and removes the attached effects.
 */
using UnityEngine;
using System.Collections.Generic;


/*!--
	\~chinese
	追洛夹所
	@see XEffect
	\~english
	ZhuiLuoJiaSuoEffect.
	
	--!*/
public class ZhuiLuoJiaSuoEffect : XEffect
{
	public ZhuiLuoJiaSuoEffect(JsonTree prop) : base(prop)
	{
		m_master = prop.GetObject("master") as GameObject;
        m_startFxID = prop.GetString("start_fx_id");
		m_fxID = prop.GetString("fx_id");
        m_effectID = prop.GetString("attach_effect_id");
        m_effectUIDs.Clear();

        // Infinity makes the first distance check always record the current distance.
        m_dist = Mathf.Infinity;
	}

	public override bool Start()
	{
        // A dead or missing master stops the effect before base Start, so it goes straight to
        // STOPPED.
        if (m_master.IsNullOrDead())
        {

            Stop();
			return false;
		}
        // Without start_fx_id, OnStartFXEnd never runs, and no fx or effects are attached; only
        // the distance tracking remains.
        if (!string.IsNullOrEmpty(m_startFxID)) 
        {
            JsonTree data = new JsonTree();
            data.SetString("fx_id", m_startFxID);
            data.SetObject("sender", m_attacker);
            data.SetObject("src_object", m_attacker);
            data.SetObject("target_object", m_attacker);
            data.SetEventCallback("on_hit", this.OnStartFXEnd);
            m_fxObjs.Add(ObjectBuilder.CreateFxEffect(data));
        }
        base.Start();
        return true;
	}

	public override void Update()
	{
        // This guard keeps base Update, which asserts the effect is not stopped, from running
        // after Stop.
        if (state != STATE.STARTED) return;

        base.Update();
        CheckDist();
    }

    private void CheckDist()
    {
        if (m_master == null || m_master.IsDead() || m_attacker == null || m_attacker.IsDead())
        {
            Stop();
            return;
        }

        GridManager gm = GridManager.instance;
        int attackerGridX, attackerGridZ;
        gm.GetGridXZ(m_attacker, out attackerGridX, out attackerGridZ);

        int targetGridX, targetGridZ;
        gm.GetGridXZ(m_master, out targetGridX, out targetGridZ);
        // Only the Z axis counts; e.g. attacker Z 2 and master Z 6 give 4. A later 5 stops the
        // effect, while a later 3 lowers m_dist to 3.
        int dist = Mathf.Abs(targetGridZ - attackerGridZ);
        if (m_dist < dist)
        {
            Stop();
        }
        else
        {
            m_dist = dist;
        }
    }

	public override void Stop()
	{
        foreach (GameObject fx in m_fxObjs)
        {
            if (fx != null && fx.activeSelf)
            {
                ObjectBuilder.DestroyFxEffect(fx.GetComponent<FxEffect>());
            }
        }

        // Attached effects are removed only while the master is alive, and neither list is cleared
        // here.
        if (m_master != null && !m_master.IsDead())
        {
            foreach (string uid in m_effectUIDs)
            {
                m_master.GetEffectController().RemoveEffect(uid);
            }
        }
		base.Stop();
	}
	
	public override  void Resume ()
	{
		base.Resume();
	}

    private void OnStartFXEnd(XEvent e)
    {
        // When the start fx lands with no fx_id or with the master gone, the effect stops instead.
        if (!string.IsNullOrEmpty(m_fxID) && !m_master.IsNullOrDead())
        {
            JsonTree data = JsonTree.AllocateJsonTree();
            data.SetString("fx_id", m_fxID);
            data.SetObject("sender", m_attacker);
            data.SetObject("src_object", m_attacker);
            data.SetObject("target_object", m_master);
            m_fxObjs.Add(ObjectBuilder.CreateFxEffect(data));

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
            // Each attached effect's uid is stored so Stop can remove it from the master.
            List<string> idLst = m_prop.GetStringList("attach_effect_id");
            if (idLst != null)
            {
                foreach (string id in idLst)
                {
                    string uid = EffectBuilder.AddXObjectEffect(m_attacker, m_master, id, skillProp, camp, attackerID, attackerUID,
                         attackerNakedNcp, attackerEcp, attackerEcpPercent, attackerLevel);
                    m_effectUIDs.Add(uid);
                }
            }
        }
        else
        {
            Stop();
        }
    }

	GameObject m_master;

	string m_startFxID;

	string m_fxID;

    string m_effectID;

    float m_dist;

    List<GameObject> m_fxObjs = new List<GameObject>();

    List<string> m_effectUIDs = new List<string>();
}
