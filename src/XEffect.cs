/*
 * Base for timed client effects. It reads the sender, skill id, effect id and effect type from
 * prop, takes a local uid and moves through IDLE, STARTED, PAUSE and STOPPED. Start sets the end
 * time from keep_time. Update stops the effect after that time, except when keep_time is 0, which
 * keeps it until stopped explicitly.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

/*!--
	\~chinese
	客户端效果
	\~english
	XEffect.
	
	--!*/
public class XEffect : XPauseable
{
    public enum STATE
    {
        IDLE = 0,
        PAUSE = 1,
        STARTED = 2,
        STOPPED = 3
    };

	public XEffect (JsonTree prop)
	{
		m_prop = prop;
		m_attacker = m_prop.GetObject ("sender") as GameObject;
        m_belongSkillID = m_prop.GetString("belong_skill_id");
        m_effectID = m_prop.GetString("effect_id");
        m_effectType = m_prop.GetString("effect_type");

		// Level defaults to 1 when absent, so this warns only when level is given as 0.
		if(effect_level == 0)
		{
			Debug.LogWarning("effect skill level == 0");
		}

        uid = LocalUIDGenerator.NextUID();
		state = STATE.IDLE;
	}

    private string m_effectID;

    private string m_effectType;

    public GameObject sender
    {
        get
        {
            return m_attacker;
        }
    }

    public string effectID
    {
        get
        {
            return m_effectID;
        }
    }

    public string effectType
    {
        get
        {
            return m_effectType;
        }
    }

	public STATE state { get; private set;}

	public virtual bool Start()
	{
		Init();
		// Init runs first; e.g. GetTime 10 and keep_time 5 give m_overTime 15, and the first
		// Update with time above 15 stops the effect.
		m_overTime = GetTime() + keep_time;
		// Starting an effect that is already started trips the assert.
		GlobalManager.Assert(state != STATE.STARTED);
		state = STATE.STARTED;
		return true;
	}

	public virtual void Stop()
	{
		state = STATE.STOPPED;
	}

	public virtual void Update()
	{
		// Callers must stop calling Update once the effect is stopped.
		GlobalManager.Assert(state != STATE.STOPPED);

		// Paused and idle effects skip the timeout check, but m_overTime is not pushed back, so a
		// long pause can end the effect on the first Update after Resume.
		if(state != STATE.STARTED) return;
		float time = GetTime();

		if(IsNeedSelfDestroy () && time > m_overTime)
		{
			Stop();
			return;
		}
	}

	public override bool IsPause()
	{
		return state == STATE.PAUSE;
	}

	public override void Pause()
	{
		// The effect pauses only when the freeze controller says to, for this sender and skill. Only
		// a started effect pauses.
		if (state != STATE.STARTED || !IsShouldBePause()) return;
		
		base.Pause();
		
		state = STATE.PAUSE;
	}

	public override void Resume()
	{
		if (!IsPause()) return;
		
		base.Resume();
		
		state = STATE.STARTED;
	}

	public int effect_level
	{
		get
		{
			return m_prop.GetInt("level", 1);
		}
	}

	public float keep_time
	{
		get
		{
			return m_prop.GetFloat("keep_time");
		}
	}

	public bool IsNeedSelfDestroy()
	{
		return keep_time != 0;
	}

	public bool IsShouldBePause()
	{
		// A stopped effect never pauses.
		if(state == STATE.STOPPED) return false;
		return CombatFreezeController.IsShouldBeFreeze(m_attacker, m_belongSkillID);
	}

    public bool mustBeHit
    {
        get
        {
            return m_prop.GetBool("must_be_hit");
        }
    }

	protected GameObject m_attacker;

	protected string m_belongSkillID;

	protected JsonTree m_prop;

	protected float m_overTime;

    public string uid;

}
