/// <summary>
/// A state of an FSM. Its clock (GetTime) starts again at each Start and stops while the state
/// is paused. state_ps holds the parameters it was started with.
/// </summary>
public abstract class IState : XPauseable
{
	public enum STATE
	{
	}

	public string name;

	protected JsonTree state_ps;

	public virtual void Start(JsonTree cfg)
	{
		Init();
		state_ps = cfg ?? new JsonTree();
	}

	/// <summary>
	/// Going to the current state again leaves it running as it is, unless the state says
	/// otherwise.
	/// </summary>
	public virtual void Restart(JsonTree cfg)
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnFrameUpdate()
	{
	}

	public virtual void End()
	{
	}

	public virtual void OnEvent(JsonTree e)
	{
	}

	public virtual bool CanTransferTo(string next_state, JsonTree ps)
	{
		return true;
	}

	public virtual void OnDrawGizmos()
	{
	}
}
