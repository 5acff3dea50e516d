/*
 * Changes thorn retaliation so that, instead of damaging the attacker at once, it launches an fx
 * from the owner toward the attacker. The base thorn damage is applied only when that fx reports a
 * hit.
 */
using UnityEngine;

public class MoNengYongDongEffect : ThornEffect {

    public MoNengYongDongEffect(JsonTree prop) : base(prop) {
    }

    protected override void DoDamage(XEvent e) {
        GameObject attacker = e.ps.GetObject("attacker") as GameObject;
        DamageCalContext ctx = e.ps.GetObject("damage_result") as DamageCalContext;
        if (attacker != null && !attacker.IsDead()) {
            string fx_id = m_prop.GetString("hit_fx_id");
            PropController prop = m_gameObject.GetPropController();

            JsonTree fxProp = JsonTree.AllocateJsonTree();
            fxProp.SetString("fx_id", fx_id);
            fxProp.SetObject("sender", m_gameObject);
            fxProp.SetObject("src_object", m_gameObject);
            fxProp.SetObject("target_object", attacker);
            // On hit, a new be_damage event is built that carries the captured damage result and
            // attacker, and it goes through the base thorn damage.
            fxProp.SetEventCallback("on_hit", (XEvent xe) => {
                BaseDoDamage(XEvent.Create("be_damage", "damage_result", ctx, "attacker", attacker));
            });
            ObjectBuilder.CreateFxEffect(fxProp);
        }
    }

    /// <summary>
    /// Gives the lambda a way to reach the base implementation.
    /// </summary>
    private void BaseDoDamage(XEvent e) {
        base.DoDamage(e);
    }
}
