using UnityEngine;

/// <summary>
/// A progress bar (the UIProgressBar on its object) that slides to the value it is given, by
/// speed (the whole bar) a second.
/// </summary>
public class XSmoothSlideBar : MonoBehaviour
{
	public float speed = 1f;
	float m_target;

	UIProgressBar bar
	{
		get { return GetComponent<UIProgressBar>(); }
	}

	/// <summary>
	/// Shows the value at once.
	/// </summary>
	public void SetTargetValue(float value)
	{
		SetTargetValue(value, false);
	}

	public void SetTargetValue(float value, bool animate)
	{
		m_target = value;
		if (!animate)
			bar.value = value;
	}

	void Update()
	{
		bar.value = Mathf.MoveTowards(bar.value, m_target, speed * Time.deltaTime);
	}
}
