/*
 * Handles a unit's death. Start fires "die" with the killer, clears effects and FX, plays the
 * Death animation and frees the unit's stand position. After the animation's length, Update either
 * requests a relive or fades the unit for two seconds and then destroys it, leaving a corpse
 * unless is_not_create_corpse is set. Only Relive can leave this state.
 */
using System.Text;
using UnityEngine;


public class XDeathState : XBehaviorState {

    enum STATE {
        DEATH,
        FADE_OUT,
        DESTROY
    }

	private float m_deathOverTime;
	private float m_fadeOutOverTime;
	private STATE m_state;
	
	public XDeathState(string name, BehaviorController ctrl) : base(name, ctrl) {
	}
	
	public override bool CanTransferTo(string next_state, JsonTree ps)
	{
		if("Relive" == next_state){ //只有复活状态可以改变死亡状态
			return true;	
		}
		return false;
	}

    public override void Start(JsonTree cfg)
    {
        base.Start(cfg);
		
		m_state = STATE.DEATH;
		m_propCtrl.SetInt("rage",0);
		m_propCtrl.SetBool("show_blood_bar",false);
		// The deadline is the current time plus the length of the Death animation.
		m_deathOverTime = GetTime()+m_animCtrl.GetAnimationLength("Death");

        XEvent he = XEvent.Create("die", new object[] { "gameObject", gameObject, "killer", cfg.GetObject("killer") });
        gameObject.GetEventController().FireEvent(he);

        gameObject.GetEffectController().RemoveAllEffect();
        gameObject.GetAvatarController().RemoveAllFX();

        // The death sound path is res_path with "_s_death" appended.
        m_animCtrl.Play("Death", JsonTree.Create(new object[] { 
			"sound", m_propCtrl.GetString("res_path") + "_s_death"}));
			
		if(m_propCtrl.GetString("monster_type") != "boss" && !gameObject.IsTower())
        {
			DieFlyEffect_1 ();
        }
		
		GridManager.instance.ClearStandPos(gameObject);
    }

    public override void End()
    {
        base.End();
    }
	
	private void DieFlyEffect_1()
	{
	}
	
	#region intergace
	public override void Update ()
	{
        if (m_state == STATE.DEATH) {
            if (GetTime() > this.m_deathOverTime) {
                // The state stays DEATH here, so request_relive is fired on every Update after the
                // deadline until the unit leaves for Relive.
                if (m_propCtrl.GetBool("can_relive"))
                {
					//进入复活状态判断
					GlobalManager.instance.eventService.FireEvent(XEvent.Create("request_relive",new object[]{"gameObject",gameObject}));
                }
                else
                {
                    //如果不可复活的话，间隔两秒销毁对象
					m_state = STATE.FADE_OUT;
					m_fadeOutOverTime = GetTime() + 2.0f;
					m_avatarCtrl.FadeOut(2);
                }
            }
        }
        else if (m_state == STATE.FADE_OUT) {
            if (GetTime() > m_fadeOutOverTime) {
				// DESTROY matches no branch, so no later Update repeats the destroy.
				m_state = STATE.DESTROY;
                if(!m_propCtrl.GetBool("is_not_create_corpse"))
                {
                    GlobalManager.instance.currentBattleState.CreateCorpse(gameObject.GetPosition());
                }
            
				ObjectBuilder.instance.DestroyXObject(gameObject);
			}
        }
	}

	public override bool IsTrackable ()
	{
		return false;
	}

	public override bool IsCanUseActivateSkill ()
	{
        return false;
	}
	#endregion
}
