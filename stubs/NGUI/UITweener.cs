// Stand-in for UITweener (NGUI 3.x): the base of the tweens; moves a factor 0..1 over frames by Time.deltaTime (linear), and when
// a one-time tween reaches its end it applies the final value, disables itself and runs onFinished once.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public static UITweener current;

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	float mDirection = 1f;
	float mDelayLeft = -1f;

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	protected void Update()
	{
		float dt = Time.deltaTime;
		if (mDelayLeft < 0f) mDelayLeft = delay;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			return;
		}
		mFactor += mDirection * (duration > 0f ? dt / duration : 1f);
		if (style == Style.Loop && mFactor > 1f)
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mDirection = -mDirection;
		}
		else if (style == Style.Once && (mDirection > 0f ? mFactor >= 0.9999f : mFactor <= 0.0001f))
		{
			mFactor = mDirection > 0f ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
			UITweener before = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = before;
			return;
		}
		Sample(mFactor, false);
	}

	/// <summary>
	/// Finds the object's tween of type T outside any group (or adds one) and restarts it forward from its beginning.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = null;
		foreach (T t in go.GetComponents<T>())
		{
			if (t.tweenGroup == 0)
			{
				comp = t;
				break;
			}
		}
		if (comp == null) comp = go.AddComponent<T>();
		comp.style = Style.Once;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.mDelayLeft = -1f;
		comp.enabled = true;
		return comp;
	}

	/// <summary>
	/// Called by the Begin methods once from and to are set: a tween without duration ends at once, with no onFinished call.
	/// </summary>
	protected void EndIfInstant()
	{
		if (duration > 0f) return;
		mFactor = 1f;
		Sample(1f, true);
		enabled = false;
	}
}
