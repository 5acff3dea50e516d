/*
 * While active, listens for dmg_miss events on the master. When a miss passes the summon cap, a
 * random roll and a cooldown, it summons a monster onto an empty grid near the master and adds it
 * to the master player's formation. The count rises when a summon is requested and falls if
 * creation fails or the summon dies, so the cap covers summons that are alive or still being
 * created. Summon settings come from the skill config and the start fx comes from the effect
 * config.
 */
using UnityEngine;

public class QiShiErBianEffect : XObjectEffect {
    private GameObject m_master;
    private int m_summonCount;
    private int m_summonMaxCount;
    private float m_summonSuccessRate;
    private float m_nextSummonTime;
    private float m_cd;

    public QiShiErBianEffect(JsonTree prop) : base(prop) {
        // The master is taken from the effect config, not from the owning object.
        m_master = prop.GetObject("master") as GameObject;

        // The cap, rate and cooldown are read from the skill config once, at construction.
        m_summonMaxCount = m_skillProp.GetInt("summon_count");
        m_summonSuccessRate = m_skillProp.GetFloat("summon_success_rate");
        m_cd = m_skillProp.GetFloat("cd");
        m_nextSummonTime = 0;
    }

    public override bool Start() {
        base.Start();
        // The count resets on each start, and summons from an earlier run still decrement it when
        // they die.
        m_summonCount = 0;

        if (m_master == null || m_master.IsDead()) {
            Stop();
            return false;
        }

        m_master.GetEventController().SetEventListener("dmg_miss", null, Summon);
        return true;
    }

    private void Summon(XEvent e) {
        if (m_summonCount >= m_summonMaxCount) {
            return;
        }

        // With a rate of 0.3, only rolls below 0.3 pass. The roll is drawn before the cooldown
        // check, so misses during cooldown still consume a random value.
        if (GlobalManager.combatRandom.Range(0f, 1f) >= m_summonSuccessRate) {
            return;
        }

        if (GetTime() < m_nextSummonTime) {
            return;
        }

        if (m_master != null && !m_master.IsDead()) {
            int gridPos = GridManager.instance.FindEmptyGridNearby(m_master);
            Vector3 gridCenter = GridManager.instance.GetGridCenter(gridPos);

            GameObject master_player = GlobalManager.instance.currentBattleState.GetMasterPlayer(m_master);

            string summonMonsterID = m_skillProp.GetString("summon_monster_id");
            // The slot is counted and the cooldown set before creation completes, so further
            // misses cannot overshoot the cap while the callback is pending.
            m_summonCount++;
            m_nextSummonTime = GetTime() + m_cd;

            string start_effect_id = m_prop.GetString("start_fx_id");
            if (!string.IsNullOrEmpty(start_effect_id)) {
                m_master.GetAvatarController().AddFX(m_master, start_effect_id);
            }
                                                                                        
            SummonAttackController.CreateSummonMonster(m_master, m_skillProp, gridCenter, summonMonsterID, (GameObject go) => {
                // A failed creation gives the slot back.
                if (go == null) {
                    m_summonCount--;
                    return;
                }
                
                SummonMonsterController smc = go.CheckAddComponent<SummonMonsterController>();
                smc.Init(m_master, m_skillProp);
                go.GetBehaviorController().Alert();

                string summonUID = go.GetPropController().GetString("uid");

                CombatVerifyMgr.instance.PushCombatSummonSkill(m_master.GetPropController().GetString("uid"),
                           m_skillProp.GetString("id"), summonUID);

                master_player.GetFormationController().AddHero(go);
                // Each summon's death frees a slot and is also forwarded to the battle state's
                // death handling.
                go.GetEventController().SetEventListener("die", null, (XEvent xe) => {
                    --m_summonCount;
                    GlobalManager.instance.currentBattleState.OnDie(xe);
                });
            });
        }
    }

    public override void Stop() {
        // Unregisters only while the master is still alive.
        if (!m_master.IsNullOrDead()) {
            m_master.GetEventController().RemoveEventListener("dmg_miss", null, Summon);
        }
        base.Stop();
    }
}
