/// <summary>
/// Sets the owner's no-move flag for the effect's duration; Stop clears it after the base teardown.
/// </summary>
public class NoMoveEffect : XObjectEffect {
    public NoMoveEffect(JsonTree prop) : base(prop) {}

    public override bool Start() {
        base.Start();
        m_gameObject.GetBehaviorController().SetNoMove(true);
        return true;
    }

    public override void Stop() {
        base.Stop();
        m_gameObject.GetBehaviorController().SetNoMove(false);
    }
}
