/*
 * A curse that ends as soon as the owner receives a damage_modify event. Start registers the
 * listener after the base start, and Stop removes it before the base stop.
 */
using UnityEngine;

public class NightmareEffect : CurseEffect {

    public NightmareEffect(JsonTree prop) : base(prop) {
    }

    public override bool Start() {
        base.Start();
        m_gameObject.GetEventController().SetEventListener("damage_modify", null, Broken);
        return true;
    }

    private void Broken(XEvent e) {
        Stop();
    }

    public override void Stop() {
        m_gameObject.GetEventController().RemoveEventListener("damage_modify", null, Broken);
        base.Stop();
    }
}
