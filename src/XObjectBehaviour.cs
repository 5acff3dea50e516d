/// <summary>
/// The base of the components of a unit: OnFrameUpdate every frame until paused.
/// </summary>
public class XObjectBehaviour : XSmartBehaviour
{
	bool m_paused = false;

	void Update()
	{
		if (!m_paused) OnFrameUpdate();
	}

	protected virtual void OnFrameUpdate()
	{
	}

	public virtual void Pause()
	{
		m_paused = true;
	}

	public virtual void Resume()
	{
		m_paused = false;
	}

	public bool IsPaused()
	{
		return m_paused;
	}
}
