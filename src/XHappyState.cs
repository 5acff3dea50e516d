/*
 * Victory state. It clears effects, FX and the blood bar, then plays the first animation found
 * among Win, Jump and Attack2 with its matching sound, and faces the camp's attack direction. It
 * moves to CombatOver once that animation's length has passed, or at once when none exists.
 */
using System;
using System.Text;
using UnityEngine;
using System.IO;

//胜利之后的待机状态
public class XHappyState : XBehaviorState
{
	private float m_overTime = 0.0f;
	
    public XHappyState(string name, BehaviorController ctrl) : base(name, ctrl) {
    }
	
	public override void Start(JsonTree cfg)
	{
		gameObject.GetEffectController().RemoveAllEffect();
		gameObject.GetAvatarController().RemoveAllFX();
		gameObject.GetAvatarController().HiddenCombatBloodBar();

        base.Start(cfg);
		
		string animName = string.Empty;
		if(m_animCtrl.HaveState("Win")){
			animName = "Win";
		}
		else if(m_animCtrl.HaveState("Jump")){
			animName = "Jump";
		}
		else if(m_animCtrl.HaveState("Attack2")){
			animName = "Attack2";
		}
		
		if(animName != string.Empty)
		{
			// For example, a res_path of "hero" and Win give the sound "hero_s_win".
			string soundPath = m_propCtrl.GetString("res_path") + "_s_" + animName.ToLower();
			m_overTime = GetTime() + m_animCtrl.GetAnimationLength(animName);
			m_animCtrl.Play(animName, true, JsonTree.Create(new object[]{ "sound", soundPath}));
		}
		else
		{
			OnHiddenComplete();
		}
		
		//朝向敌方
		gameObject.transform.forward = GlobalManager.GetCampAttackDirection(gameObject);
	}
	
	public override void Update()
	{
		// With a 1.5 second Win animation started at time 10, CombatOver is requested on the first
		// Update after time 11.5.
		if(GetTime() > m_overTime){
			OnHiddenComplete();
		}
	}
	
	public void OnHiddenComplete()
	{
		m_behaviorCtrl.GotoState("CombatOver");
	}
	#region interface
	public override bool IsCanUseActivateSkill ()
	{
		return false;
	}
	
	public override bool IsTrackable ()
	{
		return false;
	}
	#endregion
}
