/// <summary>
/// Flag effect that adds no behavior of its own to XObjectEffect.
/// </summary>
public class FlagEffect: XObjectEffect {
	public FlagEffect(JsonTree prop) : base(prop) {
	}

	public override bool Start() {
		return base.Start ();
	}

	public override void Stop() {
		base.Stop ();
	}
}
