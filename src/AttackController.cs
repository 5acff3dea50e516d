using UnityEngine;

/// <summary>
/// An attack that works over time on its own object (a land mine, a summon). It lasts as long
/// as its skill keeps it (the mine's "landmine_keep_time", the summon's "summon_delay"), then
/// ends and removes its object. One that can be broken ends as soon as its skill is broken.
/// </summary>
public class AttackController : XObjectBehaviour
{
	public enum STATE
	{
		IDLE,
		ATTACK,
		END,
	}

	AttackContext m_attackCxt;
	float m_startTime;
	protected bool m_isCanBroken;
	protected STATE m_state = STATE.IDLE;

	public AttackContext attackCxt
	{
		get { return m_attackCxt; }
		set
		{
			m_attackCxt = value;
			m_startTime = Time.time;
		}
	}

	public virtual void StartAttack()
	{
		m_state = STATE.ATTACK;
		if (m_isCanBroken)
		{
			attackCxt.attacker.GetEventController().SetEventListener("skill_broken." + attackCxt.skillProp.GetString("skill_id"), this, e => AttackEnd());
		}
		StartSmartUpdate();
	}

	protected override void SmartUpdate()
	{
		float keepTime = Mathf.Max(attackCxt.skillProp.GetFloat("landmine_keep_time"), attackCxt.skillProp.GetFloat("summon_delay"));
		if (m_state != STATE.END && Time.time - m_startTime >= keepTime + m_waitInterval) AttackEnd();
	}

	protected virtual void AttackEnd()
	{
		m_state = STATE.END;
		if (attackCxt.attacker != null) attackCxt.attacker.GetEventController().RemoveEventListener(this);
		Destroy(gameObject);
	}

	public bool IsAttackerDead()
	{
		return attackCxt.attacker.IsNullOrDead();
	}
}
