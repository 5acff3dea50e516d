/*
 * Scales the owning object's avatar to a multiple of its x scale, read at construction. On Stop it
 * cancels that scaling and animates back to the base scale.
 */
using UnityEngine;

public class ScaleEffect : XObjectEffect {
    private float m_baseScale = 0;
    private float m_targetScale = 0;
    private float m_speed = 0;
    private string m_uid;

    public ScaleEffect(JsonTree prop) : base(prop) {
        m_baseScale = m_gameObject.transform.localScale.x;
        // A scale of 1.5 on a base of 2 targets 3; speed defaults to 1.
        m_targetScale = m_prop.GetFloat("scale") * m_baseScale;
        m_speed = m_prop.GetFloat("scale_speed", 1);
    }

    public override bool Start() {
        base.Start();
        // The returned id lets Stop cancel this particular scaling.
        m_uid = m_gameObject.GetAvatarController().Scale(m_targetScale, m_speed);
        return true;
    }

    public override void Stop() {
        base.Stop();
        m_gameObject.GetAvatarController().CancelScale(m_uid);
        m_gameObject.GetAvatarController().Scale(m_baseScale, m_speed);
    }
}
