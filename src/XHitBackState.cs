using UnityEngine;

/// <summary>
/// Knocked back: the unit slides "distance" away from its enemies over its time, then stands
/// where it stopped.
/// </summary>
public class XHitBackState : XCompatibleState
{
	Vector3 m_to;
	float m_speed;

	public XHitBackState(string name, BehaviorController ctrl) : base(name, ctrl)
	{
	}

	public override void Start(JsonTree cfg)
	{
		base.Start(cfg);
		Vector3 back = -GlobalManager.GetCampAttackDirection(gameObject) * state_ps.GetFloat("distance");
		m_to = GridManager.instance.ClampToField(gameObject.GetPosition() + back);
		m_speed = keepTime > 0 ? Vector3.Distance(gameObject.GetPosition(), m_to) / keepTime : 0;
	}

	public override void OnFrameUpdate()
	{
		gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, m_to, m_speed * Time.deltaTime);
	}

	public override void End()
	{
		GridManager.instance.SetStandPos(gameObject);
		base.End();
	}
}
