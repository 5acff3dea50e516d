/*
 * Base class for every behavior state. The constructor caches the owning BehaviorController, its
 * GameObject and that object's controllers, so subclasses use the m_ fields directly. Because the
 * lookups run at construction, the components must already exist when BehaviorController.OnStart
 * builds its states. The three virtual queries default to true. BehaviorController asks its
 * current state through them, and subclasses override them to block tracking, active skills or
 * animation pausing.
 */
using UnityEngine;

public class XBehaviorState : IState
{
    protected BehaviorController    m_behaviorCtrl  = null;
    protected MoveController        m_movCtrl       = null;
    protected AnimationController   m_animCtrl      = null;
    protected CombatController      m_combatCtrl    = null;
	protected AvatarController      m_avatarCtrl 	= null;
	protected EffectController      m_effectCtrl 	= null;
	protected PropController        m_propCtrl      = null;
	protected EventController       m_eventCtrl     = null;
	
	protected GameObject            gameObject      = null;

    public XBehaviorState(string name, BehaviorController ctrl)
    {
        this.name = name;
        m_behaviorCtrl = ctrl;
        gameObject = ctrl.gameObject;
        m_movCtrl = gameObject.GetMoveController();
        m_animCtrl = gameObject.GetComponent<AnimationController>();
        m_combatCtrl = gameObject.GetComponent<CombatController>();
		m_propCtrl = gameObject.GetPropController();
		m_avatarCtrl = gameObject.GetAvatarController();
		m_effectCtrl = gameObject.GetComponent<EffectController>();
		m_eventCtrl = gameObject.GetComponent<EventController>();
    }

    public override void Start(JsonTree cfg) {
        base.Start(cfg);
    }
	
	/// <summary>
	/// BehaviorController.IsTrackable returns this for the current state.
	/// </summary>
	public virtual bool IsTrackable(){
		return true;
	}
	
	/// <summary>
	/// BehaviorController.IsCanUseActivateSkill returns this for the current state.
	/// </summary>
	public virtual bool IsCanUseActivateSkill(){
		return true;
	}
	
	/*
	希望能够通过这个方法，知道是否当前动画可以任意状态转换
	如果当前不能结束动画状态，那么即便战斗被恢复，也不能进入下个状态
	*/
	public virtual bool IsCanPauseAnimation(){
		return true;
	}
}
