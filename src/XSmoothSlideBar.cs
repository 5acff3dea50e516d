using UnityEngine;

/// <summary>
/// A progress bar that slides to its target value, the whole bar in one second.
/// </summary>
public class XSmoothSlideBar : MonoBehaviour
{
	float m_target;

	public void SetTargetValue(float value, bool animate)
	{
		m_target = value;
		if (!animate)
			GetComponent<UIProgressBar>().value = value;
	}

	void Update()
	{
		UIProgressBar bar = GetComponent<UIProgressBar>();
		bar.value = Mathf.MoveTowards(bar.value, m_target, Time.deltaTime);
	}
}
