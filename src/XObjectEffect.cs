/*
 * Base for effects attached to a master object. The constructor stores the master and the sender's
 * uid, id, naked ncp, ecp, level, skill prop and camp so subclasses can pass them to the damage
 * and effect builders. Start attaches fx_id to the master's avatar for keep_time and shows a
 * localized floating tip. Stop removes that fx before base Stop runs.
 */
using UnityEngine;

  /*!--
    \~chinese
    客户端对象效果
    \~english
    XObjectEffect
    
    --!*/
public abstract class XObjectEffect : XEffect
{
    public XObjectEffect (JsonTree prop) : base(prop)
	{
		gameObject = prop.GetObject("master") as GameObject;
        m_attackerUID = prop.GetString("attacker_uid");
        m_attackerID = prop.GetString("attacker_id");
        m_attackerNakedNcp = prop.GetSubJsonTree("attacker_naked_ncp");
        m_attackerEcp = prop.GetSubJsonTree("effect_ecp");
        m_attackerEcpPercent = prop.GetSubJsonTree("effect_ecp_p");
        m_attackerLevel = prop.GetInt("attacker_level");
        m_skillProp = prop.GetSubJsonTree("skill_prop");
        m_camp = prop.GetString("camp");
    }

	public override bool Start()
	{ 
		// XEffect.Start as shown always returns true, so this branch only matters if that changes.
		if(!base.Start()) return false;

		AddFx();

		FlowTip ();
		
		return true;
	}

	protected virtual void AddFx()
	{
		string fxID = m_prop.GetString ("fx_id");
		if (!string.IsNullOrEmpty (fxID) && !gameObject.IsNullOrDead())
		{
			// The returned uid is kept so RemoveFx removes exactly this fx; it stays empty when
			// nothing was added.
			m_fxUID = gameObject.GetAvatarController ().AddFX (m_attacker, null, fxID, m_belongSkillID, keep_time);
		}
	}

	protected void RemoveFx()
	{
		if (!string.IsNullOrEmpty (m_fxUID) && !gameObject.IsNullOrDead())
		{
			gameObject.GetAvatarController ().RemoveFX (m_fxUID);
		}
	}

	public override void Stop()
	{
		RemoveFx ();
		base.Stop ();
	}

	protected virtual void FlowTip()
	{
		// not_flow_tip set to true suppresses the tip even when flow_tip is given.
		bool noFlowTip = m_prop.GetBool ("not_flow_tip");

		if(!noFlowTip)
		{
			string flowTip = m_prop.GetString ("flow_tip");

			if(!string.IsNullOrEmpty (flowTip) && !gameObject.IsNullOrDead())
			{
				string flowColor = m_prop.GetString ("flow_color");

				// flow_tip is a localization key, and the text is shown with the flow_buf style
				// and flow_color.
				gameObject.GetAvatarController ().FlowText (Localization.Get(flowTip), "flow_buf", flowColor);
			}
		}
	}

	protected string m_attackerUID;
	
	protected string m_attackerID;

	private string m_fxUID = string.Empty;

	protected GameObject gameObject;

	/// <summary>
	/// m_gameObject, m_obj and target all return the same master object as gameObject.
	/// </summary>
	protected GameObject m_gameObject { get { return gameObject; } }

	protected GameObject m_obj { get { return gameObject; } }

	protected GameObject target { get { return gameObject; } }

    protected JsonTree m_attackerNakedNcp;

    protected JsonTree m_attackerEcp;

    protected JsonTree m_attackerEcpPercent;

    protected int m_attackerLevel;

    protected JsonTree m_skillProp;

    protected string m_camp;
}
