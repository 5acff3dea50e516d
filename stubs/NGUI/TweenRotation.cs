// Stand-in for TweenRotation (NGUI 3.x): tweens the local rotation of its object (spherical interpolation).
using UnityEngine;

public class TweenRotation : UITweener
{
	public Quaternion from = Quaternion.identity;
	public Quaternion to = Quaternion.identity;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Slerp(from, to, factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = comp.value;
		comp.to = rot;
		comp.EndIfInstant();
		return comp;
	}
}
