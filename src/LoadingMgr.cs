using System.Collections;

/// <summary>
/// Loads a scene behind the loading screen (SceneLoadingUI): the loading work is a coroutine of
/// a known number of steps (its yields), and the progress is the share of them done.
/// </summary>
public class LoadingMgr
{
	static LoadingMgr s_instance = new LoadingMgr();

	int m_steps;
	int m_done;

	public static LoadingMgr instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// From 0 to 1; 1 when nothing is loading.
	/// </summary>
	public float GetLoadProgress()
	{
		return m_steps > 0 && m_done < m_steps ? (float)m_done / m_steps : 1f;
	}

	/// <summary>
	/// Shows the loading screen, runs the work and closes the screen once the work is over.
	/// </summary>
	public IEnumerator Load(IEnumerator work, int steps)
	{
		m_steps = steps;
		m_done = 0;
		UIMgr.instance.ShowUI("SceneLoadingUI", null, false);
		while (work.MoveNext())
		{
			yield return work.Current;
			m_done++;
		}
		m_done = m_steps;
		UIMgr.instance.CloseUI("SceneLoadingUI");
	}
}
