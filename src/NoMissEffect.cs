/// <summary>
/// Sets the owner's no-miss flag while active and clears it when the effect stops.
/// </summary>
public class NoMissEffect : XObjectEffect {
    public NoMissEffect(JsonTree prop) : base(prop) {}

    public override bool Start() {
        base.Start();
        m_gameObject.GetBehaviorController().SetNoMiss(true);
        return true;
    }

    public override void Stop() {
        m_gameObject.GetBehaviorController().SetNoMiss(false);
        base.Stop();
    }
}
