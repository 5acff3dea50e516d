using UnityEngine;

/// <summary>
/// An fx object. Nothing is drawn: it stands at its "src_pos" (or on its "src_object"); one with
/// a "target_object" flies there (at 10 a second) and calls its "on_hit" on arrival; it goes
/// after a second or on arrival, whichever is later.
/// </summary>
public class FxEffect : MonoBehaviour
{
	const float speed = 10;

	GameObject m_target;
	XEventHandler m_onHit;
	float m_endTime;

	public void Init(JsonTree fxProp)
	{
		GameObject src = fxProp.GetObject("src_object") as GameObject;
		object pos = fxProp.GetObject("src_pos");
		if (pos is Vector3) transform.position = (Vector3)pos;
		else if (src != null) transform.position = src.transform.position;
		m_target = fxProp.GetObject("target_object") as GameObject;
		m_onHit = fxProp.GetObject("on_hit") as XEventHandler;
		m_endTime = Time.time + 1;
	}

	void Update()
	{
		if (m_target != null)
		{
			transform.position = Vector3.MoveTowards(transform.position, m_target.transform.position, speed * Time.deltaTime);
			if (transform.position != m_target.transform.position) return;
			m_target = null;
		}
		if (m_onHit != null)
		{
			XEventHandler onHit = m_onHit;
			m_onHit = null;
			onHit(XEvent.Create("on_hit", "fx", gameObject));
		}
		if (Time.time >= m_endTime) Destroy(gameObject);
	}
}
