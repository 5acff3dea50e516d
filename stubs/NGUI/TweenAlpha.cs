// Stand-in for TweenAlpha (NGUI 3.x): tweens the alpha of the object's UIRect (or the first one below it).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect mRect;

	public float value
	{
		get { return Rect() != null ? mRect.alpha : 1f; }
		set { if (Rect() != null) mRect.alpha = value; }
	}

	UIRect Rect()
	{
		if (mRect == null)
		{
			mRect = GetComponent<UIRect>();
			if (mRect == null) mRect = GetComponentInChildren<UIRect>();
		}
		return mRect;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from + (to - from) * factor;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.EndIfInstant();
		return comp;
	}
}
