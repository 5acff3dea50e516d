// Stand-in for UIRect (NGUI 3.x): the base of widgets and panels; keeps an alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	protected float mAlpha = 1f;

	public virtual float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value; }
	}
}
